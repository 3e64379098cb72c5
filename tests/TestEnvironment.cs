using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using StandIn;

namespace Tests
{
    /// <summary>
    /// Gives the test run its own local application data folder, and one stand-in server on
    /// 127.0.0.1 started with the code's own token and salt placeholders.
    /// </summary>
    public static class TestEnvironment
    {
        public const string Token = "YOUR_ACCESS_TOKEN";
        public const string Salt = "TELEMETRY_HASH_SALT_PLACEHOLDER";

        public static readonly string Root = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));

        private static readonly Lazy<StandInServer> Server = new Lazy<StandInServer>(() =>
        {
            var files = Directory.CreateDirectory(Path.Combine(Root, "files")).FullName;
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "files")))
            {
                File.Copy(file, Path.Combine(files, Path.GetFileName(file)));
            }

            return new StandInServer(FreePort(), Token, Salt, Path.Combine(AppContext.BaseDirectory, "catalogue.json"), files);
        });

        public static StandInServer StandIn => Server.Value;

        [ModuleInitializer]
        internal static void Initialize()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "local"));
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
