using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using AbApi.Helper;
using AbLog.Commons.Interfaces;
using Newtonsoft.Json.Linq;

namespace AbApi.Models
{
    /// <summary>
    /// One call of the maker's product-info API.
    ///
    /// Endpoint: the environment variable ABAPI_ENDPOINT (e.g. http://127.0.0.1:8731/ for
    /// stubs/UpdateServer). Without it, no request is sent and the call finishes with a problem.
    ///
    /// Wire format:
    /// - request: HTTP POST to the endpoint, body application/x-www-form-urlencoded (UTF-8) with
    ///   the parameters of Settings, plus "userId" and "email" when set;
    /// - reply: JSON <c>{"events":[{"event":"NewUpdateFound","data":{"url":"…","version":"2.1"}}]}</c>.
    ///   "event" is an <see cref="ApiEventHandler"/> name (other names count as UnknownMessage);
    ///   "data" is an object handed to the handler as Data.Data. No update: <c>{"events":[]}</c>.
    /// </summary>
    public class AbApiCall
    {
        public const string EndpointEnvironmentVariable = "ABAPI_ENDPOINT";

        private static readonly HashSet<ApiEventHandler> UpdateEvents = new HashSet<ApiEventHandler>
        {
            ApiEventHandler.NewUpdateFound, ApiEventHandler.DownloadUpdate,
            ApiEventHandler.DownloadUpdateAutomatically, ApiEventHandler.DownloadUpdateManually
        };

        private readonly bool _disableUpdateCheck;
        private readonly StringBuilder _problems = new StringBuilder();

        public AbApiRequestSettings Settings { get; set; }

        public AbApiResponseExecution ResponseExecution { get; set; }

        /// <summary>
        /// What went wrong in the last call, one line per problem; empty when nothing did.
        /// </summary>
        public string Problems => _problems.ToString();

        /// <param name="logger">May be null.</param>
        /// <param name="disableUpdateCheck">Update events of the reply are skipped.</param>
        public AbApiCall(IAbLog logger, bool disableUpdateCheck)
        {
            _disableUpdateCheck = disableUpdateCheck;
        }

        /// <summary>
        /// Sends the request on a background thread, runs the handlers of the reply's events there
        /// and then raises ResponseExecution.ApiCallFinished. The task never faults.
        /// </summary>
        public Task Call()
        {
            _problems.Clear();
            return Task.Run(() =>
            {
                try {
                    string endpoint = Environment.GetEnvironmentVariable(EndpointEnvironmentVariable);
                    if (string.IsNullOrWhiteSpace(endpoint)) {
                        AddProblem("No API endpoint set (" + EndpointEnvironmentVariable + ")");
                    } else if (Settings?.Parameters == null) {
                        AddProblem("No request settings");
                    } else {
                        HandleReply(Send(endpoint));
                    }
                }
                catch (Exception e) {
                    AddProblem(e.GetType().Name + ": " + e.Message);
                }
                finally {
                    ResponseExecution?.OnApiCallFinished(this);
                }
            });
        }

        private string Send(string endpoint)
        {
            var values = new NameValueCollection(Settings.Parameters);
            if (!string.IsNullOrEmpty(Settings.UserId)) {
                values.Add("userId", Settings.UserId);
            }
            if (!string.IsNullOrEmpty(Settings.UserEmail)) {
                values.Add("email", Settings.UserEmail);
            }
            using (var client = new WebClient()) {
                return Encoding.UTF8.GetString(client.UploadValues(endpoint, "POST", values));
            }
        }

        private void HandleReply(string reply)
        {
            if (!(JToken.Parse(reply) is JObject root) || !(root["events"] is JArray events)) {
                AddProblem("Reply holds no event list");
                return;
            }
            foreach (JToken item in events) {
                string name = (item as JObject)?.Value<string>("event");
                if (string.IsNullOrWhiteSpace(name)) {
                    AddProblem("Event without a name: " + item.ToString(Newtonsoft.Json.Formatting.None));
                    continue;
                }
                if (!Enum.TryParse(name, true, out ApiEventHandler apiEvent) || !Enum.IsDefined(typeof(ApiEventHandler), apiEvent)) {
                    apiEvent = ApiEventHandler.UnknownMessage;
                }
                if (_disableUpdateCheck && UpdateEvents.Contains(apiEvent)) {
                    continue;
                }
                var data = new AbApiEventData { Event = apiEvent, AppName = Settings.Parameters["appName"], Data = item["data"] ?? new JObject() };
                try {
                    if (ResponseExecution != null && ResponseExecution.Execute(data, out bool valid) && !valid) {
                        AddProblem("Event " + name + ": data not valid");
                    }
                }
                catch (Exception e) {
                    AddProblem("Event " + name + ": " + e.GetType().Name + ": " + e.Message);
                }
            }
        }

        private void AddProblem(string problem)
        {
            if (_problems.Length > 0) {
                _problems.AppendLine();
            }
            _problems.Append(problem);
        }
    }
}
