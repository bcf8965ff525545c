using Newtonsoft.Json.Linq;

namespace AbApi.Models
{
    /// <summary>
    /// One event of an API reply, as handed to its handler.
    /// </summary>
    public class AbApiEventData
    {
        public ApiEventHandler Event { get; set; }

        /// <summary>
        /// The "appName" the call sent.
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// The event's "data" object (an empty object when the reply has none).
        /// </summary>
        public JToken Data { get; set; }
    }
}
