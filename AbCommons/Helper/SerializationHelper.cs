using System.IO;
using Newtonsoft.Json;

namespace AbCommons.Helper
{
    /// <summary>
    /// Reads and writes objects as JSON files (Newtonsoft.Json).
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        /// Writes the object's public properties to the file; creates the folder if needed.
        /// </summary>
        public static void JsonSerializeToFile(object value, string path)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder)) {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        public static T JsonDeserializeFromFile<T>(string path)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        }
    }
}
