using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using AlbeLix.Extensions.System.Threading.Tasks;
using AlbeLix.Models;
using CytaLin;
using DrabeRex;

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
                default:
                    Console.WriteLine("usage: telemetry <host>");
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
    }
}
