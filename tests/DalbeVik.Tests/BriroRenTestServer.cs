using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BriroRenServer;

namespace DalbeVik
{
    /// <summary>
    /// Runs the replacement BriroRen server in the test process on a free loopback port and points
    /// DALBEVIK_BRIROREN_URL at it. A fixture that needs the orders as shipped calls StartFresh in
    /// its one-time setup.
    /// </summary>
    public static class BriroRenTestServer
    {
        private static Server _server;

        public static string Url { get; private set; }

        /// <summary>
        /// Where the server keeps what it was sent: briroren-data.json, log-messages.txt, support/.
        /// </summary>
        public static string DataFolder => _server.DataFolder;

        /// <summary>
        /// Replaces the running server with one on a new copy of the data file.
        /// </summary>
        public static void StartFresh()
        {
            _server?.Stop();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new Server(Path.Combine(TestDataFolder.Root, "briroren-" + port));
            _server.Start(port);
            Url = "http://127.0.0.1:" + port;
            Environment.SetEnvironmentVariable("DALBEVIK_BRIROREN_URL", Url);
        }
    }
}
