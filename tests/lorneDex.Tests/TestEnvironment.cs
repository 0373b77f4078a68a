/*
 * Prepares, once per test process, a home folder the program reads its settings from. It first
 * checks that HOME lies under the system temp folder. It then finds the repository root by walking
 * up from the test binaries and copies the sample host database next to HOME. Next it writes
 * settings.xml pointing at that copy and starts an OnlineServiceStandIn on a free loopback port,
 * publishing its address in ONLINE_SERVICE_URL. Home is assigned last and doubles as the done
 * flag, so a throw part way leaves it null and the next Ensure call runs the whole setup again.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

using SettingsClass;
using Stubs;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace lorneDex.Tests
{
    /// <summary>
    /// The one program environment every test runs in: HOME (set by the test command to a new
    /// temporary folder) holds the settings pointing at a copy of the sample host database and at
    /// the online-service stand-in. Call Ensure() before touching any of the program's singletons.
    /// </summary>
    public static class TestEnvironment
    {
        /// <summary>
        /// Filled in by Ensure and meant to be read only after it has returned.
        /// </summary>
        public static string RepoRoot;
        public static string Home;
        public static string SettingsFolder;
        public static string TempFolder;
        public static string HostDatabasePath;
        public static OnlineServiceStandIn Online;

        /// <summary>
        /// Serialises Ensure so two callers cannot both run the setup.
        /// </summary>
        private static readonly object gate = new object();

        public static void Ensure()
        {
            lock (gate)
            {
                if (Home != null)
                {
                    return;
                }

                string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // Path.GetTempPath ends in a separator, so "/tmp/" is trimmed to "/tmp" and a HOME
                // of "/tmp/run1" passes; anything else is refused before settings or a database
                // copy are written into it.
                if (!home.StartsWith(Path.GetTempPath().TrimEnd('/')))
                {
                    throw new InvalidOperationException("Run the tests with HOME set to a new temporary folder (see README.md).");
                }

                RepoRoot = AppDomain.CurrentDomain.BaseDirectory;
                // Precondition: some ancestor of the binary folder holds "stubs", as the loop has
                // no other stop; the trim matters because GetDirectoryName of "a/b/" gives "a/b",
                // not "a".
                while (!Directory.Exists(Path.Combine(RepoRoot, "stubs")))
                {
                    RepoRoot = Path.GetDirectoryName(RepoRoot.TrimEnd('/'));
                }

                SettingsFolder = Path.Combine(home, "iSlips Sync", "Settings");
                TempFolder = Path.Combine(home, "iSlips Sync", "Temp");
                // Also creates the "iSlips Sync" parent; TempFolder is only named here, not
                // created.
                Directory.CreateDirectory(SettingsFolder);
                HostDatabasePath = Path.Combine(home, "host-database.json");
                // Overwrites, so the program always starts from the shipped sample.
                File.Copy(Path.Combine(RepoRoot, "stubs", "HostDatabase", "sample-database.json"), HostDatabasePath, true);

                Settings settings = new Settings();
                settings.databasePath = HostDatabasePath;
                settings.onlineDatabaseId = "db-1";
                settings.adminOnlineEmail = "admin@example.com";
                settings.adminOnlinePassword = "admin-password";
                settings.attachmentsPath = Path.Combine(home, "Attachments");
                settings.WriteSettingsXML(Path.Combine(SettingsFolder, "settings.xml"));

                Online = new OnlineServiceStandIn(FreePort(), Path.Combine(RepoRoot, "stubs", "Services", "online-seed.json"), home);
                Online.Start();
                Environment.SetEnvironmentVariable("ONLINE_SERVICE_URL", Online.Address);

                Home = home;
            }
        }

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port; the listener is stopped so the caller can
            // bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
