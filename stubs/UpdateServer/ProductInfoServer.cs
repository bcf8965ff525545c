// STAND-IN: the maker's update server cannot be had. This is a small HTTP server on 127.0.0.1 that
// answers AbApi's product-info call (AbApi.Models.AbApiCall) from its own settings: the newest
// version and the URL where it can be had.
//
// Wire format (the same as AbApiCall's):
// - request: POST, body application/x-www-form-urlencoded: method=productInfo, appVersion=<number
//   as the program sends it, e.g. 2 or 2.0012>, and the other parameters (ignored here);
// - reply 200, JSON: {"events":[{"event":"NewUpdateFound","data":{"url":"<url>","version":"<newest>"}}]}
//   when appVersion is lower than the newest version (compared as numbers), else {"events":[]};
// - reply 400 with a plain text reason for another method or a missing/unreadable appVersion.
//
// Console: UpdateServer.exe --port 8731 --newest 2.1 --url https://example.com/download
// then point the program at it: set ABAPI_ENDPOINT=http://127.0.0.1:8731/
//
// In-process (tests):
//   using (var server = ProductInfoServer.StartOnFreePort("2.1", "https://example.com/download"))
//   {
//       Environment.SetEnvironmentVariable(AbApiCall.EndpointEnvironmentVariable, server.Endpoint);
//       ...call...; server.RequestCount tells how many requests arrived
//   }
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace UpdateServer
{
    public sealed class ProductInfoServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly double _newestVersion;
        private readonly string _newestVersionText;
        private readonly string _url;
        private Thread _thread;
        private int _requestCount;

        public int Port { get; }

        /// <summary>
        /// The address to give AbApiCall, e.g. http://127.0.0.1:8731/.
        /// </summary>
        public string Endpoint => "http://127.0.0.1:" + Port.ToString(CultureInfo.InvariantCulture) + "/";

        public int RequestCount => _requestCount;

        /// <param name="newestVersion">A number in the program's version form, e.g. "2.1".</param>
        public ProductInfoServer(int port, string newestVersion, string url)
        {
            Port = port;
            _newestVersionText = newestVersion;
            _newestVersion = double.Parse(newestVersion, NumberStyles.Float, CultureInfo.InvariantCulture);
            _url = url;
            _listener.Prefixes.Add(Endpoint);
        }

        public static ProductInfoServer StartOnFreePort(string newestVersion, string url)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new ProductInfoServer(port, newestVersion, url);
            server.Start();
            return server;
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "UpdateServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening) {
                _listener.Stop();
            }
            _listener.Close();
        }

        public void Dispose() => Stop();

        private void Serve()
        {
            while (true) {
                HttpListenerContext context;
                try {
                    context = _listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) {
                    return;
                }
                Interlocked.Increment(ref _requestCount);
                try {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
                        body = reader.ReadToEnd();
                    }
                    int status = Answer(ParseForm(body), out string reply, out string contentType);
                    byte[] bytes = Encoding.UTF8.GetBytes(reply);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = contentType;
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException) {
                    // The client went away; serve the next one.
                }
            }
        }

        private int Answer(NameValueCollection form, out string reply, out string contentType)
        {
            contentType = "text/plain; charset=utf-8";
            if (form["method"] != "productInfo") {
                reply = "unknown method";
                return 400;
            }
            if (!double.TryParse(form["appVersion"], NumberStyles.Float, CultureInfo.InvariantCulture, out double appVersion)) {
                reply = "appVersion missing or not a number";
                return 400;
            }
            var events = new JArray();
            if (appVersion < _newestVersion) {
                events.Add(new JObject
                {
                    ["event"] = "NewUpdateFound",
                    ["data"] = new JObject { ["url"] = _url, ["version"] = _newestVersionText }
                });
            }
            contentType = "application/json; charset=utf-8";
            reply = new JObject { ["events"] = events }.ToString(Newtonsoft.Json.Formatting.None);
            return 200;
        }

        private static NameValueCollection ParseForm(string body)
        {
            var form = new NameValueCollection();
            foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)) {
                int equals = pair.IndexOf('=');
                string name = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? "" : pair.Substring(equals + 1);
                form.Add(WebUtility.UrlDecode(name), WebUtility.UrlDecode(value));
            }
            return form;
        }
    }
}
