using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Extensions.System.Threading.Tasks;
using AlbeLix.Models;
using EasySkype.Model;
using Xunit;

namespace Tests
{
    public class AlbeLixTests
    {
        [Fact]
        public void SettingsSaveThenLoadKeepTheSubclassValuesAndThePath()
        {
            var path = Path.Combine(TestEnvironment.NewFolder(), "Settings.json");
            new AppSettings(path) { LastAdvertisement = 2, AdvertisementToShow = 1, Language = "de-DE" }.Save();

            var loaded = AppSettings.Load(path);

            Assert.Equal(2, loaded.LastAdvertisement);
            Assert.Equal(1, loaded.AdvertisementToShow);
            Assert.Equal("de-DE", loaded.Language);
            loaded.AdvertisementToShow = 2;
            loaded.Save();
            Assert.Equal(2, AppSettings.Load(path).AdvertisementToShow);
            Assert.Null(AppSettings.Load(path + ".missing"));
        }

        [Fact]
        public async Task LogExceptionsLogsEveryInnerExceptionOfAFaultedTask()
        {
            var log = new RecordingLog();
            var first = new InvalidOperationException("a");
            var second = new ArgumentException("b");
            var faulted = Task.FromException(new AggregateException(first, second));

            Assert.Same(faulted, faulted.LogExceptions(log));
            Assert.Same(faulted, faulted.LogExceptions(new CancellationTokenSource(), log));
            var ok = Task.FromResult(1);
            Assert.Same(ok, ok.LogExceptions(log));

            for (var i = 0; i < 100 && log.Exceptions.Count < 4; i++)
            {
                await Task.Delay(20);
            }

            await Task.Delay(100);
            Assert.Equal(4, log.Exceptions.Count);
            Assert.Equal(2, log.Exceptions.Count(e => e == first));
            Assert.Equal(2, log.Exceptions.Count(e => e == second));
        }

        [Fact]
        public void ClientOSToStringLabelsEachFieldByItsName()
        {
            var text = new ClientOS { Edition = "Pro", Details = "x64 build" }.ToString();

            Assert.Contains("Edition:Pro", text);
            Assert.Contains("Details:x64 build", text);
            Assert.DoesNotContain("Message:", text);
        }
    }
}
