/*
 * Writes the orders as a JSON object with a single orders property to a temporary file. It then
 * runs ShopStandIn.exe under mono, passing the port, both credentials, that file's path and the
 * calls-per-second value as arguments. Dispose kills the process, waits for it to end, then
 * deletes the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;

namespace ShopifyConnector.Tests
{
    /// <summary>
    /// Starts stubs/ShopStandIn as a user does, on a free port of 127.0.0.1, with the given orders,
    /// and ends it on Dispose.
    /// </summary>
    public sealed class ShopStandIn : IDisposable
    {
        public const string ClientId = "client-id";
        public const string ClientSecret = "client-secret";

        private readonly Process prozess;
        private readonly string datei = Path.GetTempFileName();

        public string Url { get; }

        public ShopStandIn(object orders, int aufrufeJeSekunde = 0)
        {
            File.WriteAllText(datei, JsonConvert.SerializeObject(new { orders }));
            int port = FreierPort();
            Url = "http://127.0.0.1:" + port;
            string exe = Path.Combine(Path.GetDirectoryName(typeof(ShopStandIn).Assembly.Location), "ShopStandIn.exe");
            prozess = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {port} {ClientId} {ClientSecret} \"{datei}\" {aufrufeJeSekunde}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            prozess.StandardOutput.ReadLine();
        }

        public static int FreierPort()
        {
            // Port 0 lets the OS pick an unused port; the listener is stopped again so the caller
            // can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            prozess.Kill();
            prozess.WaitForExit();
            File.Delete(datei);
        }
    }
}
