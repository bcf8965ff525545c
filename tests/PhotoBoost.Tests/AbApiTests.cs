using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AbApi.Helper;
using AbApi.Interfaces;
using AbApi.Models;
using Xunit;

namespace PhotoBoost.Tests
{
    /// <summary>
    /// Tests that set AbApiCall.EndpointEnvironmentVariable (a process-wide setting) share this
    /// collection, so that they never run at the same time.
    /// </summary>
    [CollectionDefinition("AbApiEndpoint", DisableParallelization = true)]
    public class AbApiEndpointCollection
    {
    }

    [Collection("AbApiEndpoint")]
    public class AbApiTests
    {
        private class RecordingHandler : AbApiEventHandler
        {
            public bool Valid = true;
            public bool Throws;
            public List<string> Executed = new List<string>();

            public override void Prepare() { }
            public override bool Validate() => Valid;
            public override void ExecuteInternal()
            {
                if (Throws) {
                    throw new InvalidOperationException("handler failed");
                }
                Executed.Add(Data.Event + ":" + (string)Data.Data["text"]);
            }
        }

        /// <summary>
        /// Runs one call against a listener that answers the first request with the given body.
        /// </summary>
        private static string RunCall(string replyBody, Dictionary<ApiEventHandler, IAbApiEventHandler> handlers, out bool finished)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string endpoint = "http://127.0.0.1:" + port + "/";
            using (var listener = new HttpListener()) {
                listener.Prefixes.Add(endpoint);
                listener.Start();
                var serve = new Thread(() =>
                {
                    try {
                        var context = listener.GetContext();
                        byte[] bytes = Encoding.UTF8.GetBytes(replyBody);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                    catch (Exception) {
                        // The listener was closed before a request came.
                    }
                }) { IsBackground = true };
                serve.Start();

                string old = Environment.GetEnvironmentVariable(AbApiCall.EndpointEnvironmentVariable);
                Environment.SetEnvironmentVariable(AbApiCall.EndpointEnvironmentVariable, endpoint);
                try {
                    var call = new AbApiCall(null, false)
                    {
                        Settings = new AbApiRequestSettings(new NameValueCollection { { "method", "productInfo" }, { "appName", "PhotoBoost" } }, null, null),
                        ResponseExecution = new AbApiResponseExecution(handlers)
                    };
                    bool raised = false;
                    call.ResponseExecution.ApiCallFinished += (sender, c) => raised = c == call;
                    Assert.True(call.Call().Wait(TimeSpan.FromSeconds(30)));
                    finished = raised;
                    return call.Problems;
                }
                finally {
                    Environment.SetEnvironmentVariable(AbApiCall.EndpointEnvironmentVariable, old);
                }
            }
        }

        [Theory]
        [InlineData("not json", "JsonReaderException")]
        [InlineData("{\"result\":1}", "no event list")]
        [InlineData("{\"events\":[{\"data\":{}}]}", "Event without a name")]
        [InlineData("{\"events\":[{\"event\":\"DisplayTextMessage\",\"data\":{\"text\":\"invalid\"}}]}", "data not valid")]
        [InlineData("{\"events\":[{\"event\":\"DisplayTextMessage\",\"data\":{\"text\":\"throws\"}}]}", "handler failed")]
        public void BadReplyOrFailingHandler_IsGatheredIntoProblems_AndTheCallStillFinishes(string reply, string expectedProblem)
        {
            var handler = new RecordingHandler { Valid = !reply.Contains("invalid"), Throws = reply.Contains("throws") };
            var handlers = new Dictionary<ApiEventHandler, IAbApiEventHandler> { { ApiEventHandler.DisplayTextMessage, handler } };

            string problems = RunCall(reply, handlers, out bool finished);

            Assert.True(finished);
            Assert.Contains(expectedProblem, problems);
            Assert.Empty(handler.Executed);
        }
    }
}
