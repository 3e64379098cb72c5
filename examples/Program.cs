using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using AlbeLix.Extensions.System.Threading.Tasks;
using AlbeLix.Models;
using CytaLin;
using DrabeRex;
using EltaNo;
using EltaNo.Model;
using EltaNo.Model.Enums;
using EltaNo.Model.Models;
using EltaNo.Model.Remote;

namespace Example
{
    /// <summary>
    /// A caller of the libraries, run against the stand-in server (see README).
    /// </summary>
    public static class Program
    {
        private static readonly FileLog Log = new FileLog(Path.Combine(Path.GetTempPath(), "example.log"));

        public static async Task<int> Main(string[] args)
        {
            switch (args.Length > 1 ? args[0] : null)
            {
                case "telemetry":
                    await Telemetry(args[1]);
                    return 0;
                case "update" when args.Length > 3:
                    await Update(args[1], int.Parse(args[2]), double.Parse(args[3], CultureInfo.InvariantCulture), args.Length > 4 ? args[4] : null);
                    return 0;
                default:
                    Console.WriteLine("usage: telemetry <host> | update <host> <appId> <version> [download folder]");
                    return 1;
            }
        }

        private static async Task Telemetry(string host)
        {
            DrabeRexFacade.RemoteTelemetryHost = host;
            DrabeRexFacade.Compose(new AppInformation { AppId = 1, AppName = "Example", CompanyName = "ExampleCompany", Version = 1.0 },
                CultureInfo.CurrentUICulture, 100, Log);

            var status = await DrabeRexFacade.SendEventTelemetryAsync("example", "start").LogExceptions(Log);
            Console.WriteLine($"sent one event: {status}");

            DrabeRexFacade.AddLocalEventTelemetry("example", "stored first");
            DrabeRexFacade.AddLocalEventTelemetry("example", "stored second");
            Console.WriteLine($"stored entries: {DrabeRexFacade.GetTelemetryEntryCount()}");
            Console.WriteLine($"upload: {DrabeRexFacade.SendLocalTelemetry(force: true)}");
            Console.WriteLine($"stored entries after upload: {DrabeRexFacade.GetTelemetryEntryCount()}");
        }

        private static async Task Update(string host, int appId, double version, string downloadDirectory)
        {
            var appInformation = new AppInformation { AppId = appId, AppName = "Example", CompanyName = "ExampleCompany", Version = version, PromoTag = "example" };
            downloadDirectory ??= EltaNoFacade.GetDownloadDirectory(appInformation);
            EltaNoFacade.RemoteUpdateHost = host;
            var manager = new EltaNoManager(Log, new RemoteUpdateService(Log, new RemoteUpdateEndpoint(Log, EltaNoFacade.RemoteUpdateHost, EltaNoFacade.UpdateToken), downloadDirectory));

            var check = await manager.CheckForUpdateAsync(appInformation, CultureInfo.CurrentUICulture, false).LogExceptions(Log);
            Console.WriteLine($"update available: {check.IsUpdateAvailable}, version {check.UpdateVersion}, {check.UpdateType}, {check.UpdateUri}");
            if (!check.IsUpdateAvailable)
            {
                return;
            }

            // The download goes on after RetrieveUpdateAsync returns; its last callback ends it.
            var end = new TaskCompletionSource<UpdateDownloadState>();
            await manager.RetrieveUpdateAsync(appInformation, CultureInfo.CurrentUICulture, false, data =>
            {
                Console.WriteLine($"{data.UpdateDownloadState}: {data.DownloadProgress}/{data.DownloadSize}");
                if (data.UpdateDownloadState != UpdateDownloadState.Downloading)
                {
                    end.TrySetResult(data.UpdateDownloadState);
                }
            }).LogExceptions(Log);
            Console.WriteLine($"final state: {await end.Task}");
            foreach (var file in Directory.GetFiles(downloadDirectory, "*", SearchOption.AllDirectories))
            {
                Console.WriteLine("  " + Path.GetRelativePath(downloadDirectory, file));
            }
        }
    }
}
