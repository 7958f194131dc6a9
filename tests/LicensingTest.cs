/*
 * Base class for the licensing tests. xUnit creates a new instance for each test, so the
 * constructor resets the static Globals before every test. Dispose deletes the temporary license
 * file and its entropy file and clears LICENSE_SERVER. Parallel runs are disabled because Globals
 * and the environment variable are shared by the whole process.
 */
using Bunifu.Framework;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WindowsFormsControlLibrary1.Tests
{
    /// <summary>
    /// Resets the static Globals, points Globals.PATH at a temporary file and LICENSE_SERVER at
    /// the licence-server stand-in, which runs in this process.
    /// </summary>
    public abstract class LicensingTest : IDisposable
    {
        private static readonly int ServerPort = StartServer();
        /// <summary>
        /// Each test instance gets its own unique temporary file name.
        /// </summary>
        protected readonly string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".blf");

        protected LicensingTest()
        {
            Globals.PATH = path;
            Globals.LAST_ERROR = null;
            Globals.RESPONSE = null;
            Globals.VERIFIED = Globals.SHOWN = Globals.SESSION = false;
            Environment.SetEnvironmentVariable("LICENSE_SERVER", "http://127.0.0.1:" + ServerPort + "/");
        }

        protected static int FreePort()
        {
            // Port 0 makes the system pick a free port, and the probe is stopped so the caller can
            // use that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static int StartServer()
        {
            int port = FreePort();
            LicensingServer.LicensingServer.Start(port);
            return port;
        }

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so a test that never created
            // either file still disposes cleanly.
            File.Delete(path);
            File.Delete(path + ".entropy");
            Environment.SetEnvironmentVariable("LICENSE_SERVER", null);
        }
    }
}
