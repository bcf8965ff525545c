using System.Globalization;
using System.IO;
using AbCommons.Helper;
using AbRegistration.Helper;
using AbRegistration.Model.Models;

namespace AbRegistration.Model.Registration.Local
{
    /// <summary>
    /// File store of the local registration records: one JSON file per AppId and version in the
    /// folder "Registrations" below the given folder (the company's local app data).
    /// </summary>
    public class LocalRegistrationEndpoint
    {
        private readonly string _folder;

        public LocalRegistrationEndpoint(string folder)
        {
            Guard.ThrowIfNullOrWhitespace(folder, nameof(folder));
            _folder = Path.Combine(folder, "Registrations");
        }

        /// <summary>
        /// Reads the record of the given app and version; null if there is none.
        /// </summary>
        public ProgramRegistration Read(int appId, double version)
        {
            string path = GetPath(appId, version);
            return File.Exists(path) ? SerializationHelper.JsonDeserializeFromFile<ProgramRegistration>(path) : null;
        }

        /// <summary>
        /// Writes the record, replacing a stored one of the same app and version.
        /// </summary>
        public void Write(ProgramRegistration registration)
        {
            SerializationHelper.JsonSerializeToFile(registration, GetPath(registration.AppId, registration.Version));
        }

        private string GetPath(int appId, double version)
        {
            return Path.Combine(_folder, appId.ToString(CultureInfo.InvariantCulture) + "_" + version.ToString("G17", CultureInfo.InvariantCulture) + ".json");
        }
    }
}
