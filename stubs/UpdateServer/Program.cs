// STAND-IN: console start of the update-server stand-in (see ProductInfoServer.cs).
// UpdateServer.exe --port 8731 --newest 2.1 --url https://example.com/download
using System;
using System.Globalization;
using System.Threading;

namespace UpdateServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string port = null, newest = null, url = null;
            for (int i = 0; i + 1 < args.Length; i += 2) {
                switch (args[i]) {
                    case "--port": port = args[i + 1]; break;
                    case "--newest": newest = args[i + 1]; break;
                    case "--url": url = args[i + 1]; break;
                }
            }
            if (!int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out int portNumber)
                || !double.TryParse(newest, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
                || string.IsNullOrWhiteSpace(url)) {
                Console.Error.WriteLine("usage: UpdateServer --port <port> --newest <version, e.g. 2.1> --url <download url>");
                return 2;
            }
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (var server = new ProductInfoServer(portNumber, newest, url)) {
                server.Start();
                Console.WriteLine("Update server stand-in at " + server.Endpoint + " (newest " + newest + "); Ctrl+C stops it.");
                stop.WaitOne();
            }
            return 0;
        }
    }
}
