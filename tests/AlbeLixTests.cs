using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Extensions.System.Threading.Tasks;
using AlbeLix.Models;
using Xunit;

namespace Tests
{
    public class AlbeLixTests
    {
        private class MySettings : BaseSettings
        {
            public MySettings()
            {
            }

            public MySettings(string path) : base(path)
            {
            }

            public string Extra { get; set; }

            public string Path => SettingsPath;
        }

        [Fact]
        public void SettingsSaveThenLoadKeepSubclassValuesAndPath()
        {
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".json");
            new MySettings(path) { Extra = "x", Language = "de-DE", MainWindowWidth = 640 }.Save();

            var loaded = BaseSettings.Load<MySettings>(path);

            Assert.Equal("x", loaded.Extra);
            Assert.Equal("de-DE", loaded.Language);
            Assert.Equal(640, loaded.MainWindowWidth);
            Assert.Equal(path, loaded.Path);
            Assert.Null(BaseSettings.Load<MySettings>(path + ".missing"));
            File.Delete(path);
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
