using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using AlbeLix.Models;
using EltaNo;
using EltaNo.Model;
using EltaNo.Model.Enums;
using EltaNo.Model.Models;
using EltaNo.Model.Remote;
using EltaNo.Model.Remote.Interfaces;
using EltaNo.Model.Remote.Models;
using Xunit;

namespace Tests
{
    public class EltaNoTests
    {
        private static EltaNoManager Manager(string downloadDirectory)
        {
            EltaNoFacade.RemoteUpdateHost = TestEnvironment.StandIn.Host;
            var log = new RecordingLog();
            return new EltaNoManager(log, new RemoteUpdateService(log, new RemoteUpdateEndpoint(log, EltaNoFacade.RemoteUpdateHost, EltaNoFacade.UpdateToken), downloadDirectory));
        }

        private static Task<UpdateCheckResult> Check(int appId, double version)
        {
            return Manager(TestEnvironment.NewFolder()).CheckForUpdateAsync(new AppInformation { AppId = appId, Version = version, PromoTag = "p" }, new CultureInfo("de-DE"), false);
        }

        private static async Task<UpdateDownloadEventData> Retrieve(int appId, string downloadDirectory)
        {
            var end = new TaskCompletionSource<UpdateDownloadEventData>();
            await Manager(downloadDirectory).RetrieveUpdateAsync(new AppInformation { AppId = appId, Version = 1, PromoTag = "p" }, CultureInfo.InvariantCulture, false, data =>
            {
                if (data.UpdateDownloadState != UpdateDownloadState.Downloading)
                {
                    end.TrySetResult(data);
                }
            });
            return await end.Task.WaitAsync(TimeSpan.FromSeconds(30));
        }

        [Fact]
        public async Task CheckFindsTheNewerCatalogueVersionAndItsType()
        {
            var direct = await Check(1, 1.0);
            Assert.True(direct.IsUpdateAvailable);
            Assert.Equal(2.0, direct.UpdateVersion);
            Assert.Equal(UpdateType.DirectDownload, direct.UpdateType);
            Assert.Equal(TestEnvironment.StandIn.Host + "/files/update.zip", direct.UpdateUri.ToString());

            var manual = await Check(2, 1.0);
            Assert.True(manual.IsUpdateAvailable);
            Assert.Equal(UpdateType.Redirect, manual.UpdateType);

            Assert.False((await Check(1, 2.0)).IsUpdateAvailable);
            Assert.False((await Check(99, 1.0)).IsUpdateAvailable);
            Assert.False((await Check(3, 1.0)).IsUpdateAvailable);
        }

        [Fact]
        public async Task DownloadUnpacksTheZipAndRemovesIt()
        {
            var folder = Path.Combine(TestEnvironment.NewFolder(), "Download");

            var end = await Retrieve(1, folder);

            Assert.Equal(UpdateDownloadState.Finished, end.UpdateDownloadState);
            Assert.True(File.Exists(Path.Combine(folder, "readme.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "lib", "app.dll")));
            Assert.False(File.Exists(end.FileDestination));
        }

        [Fact]
        public async Task AMissingFileIsNotFoundAndNoUpdateOrAnAnswerThatIsNoJsonIsAnError()
        {
            Assert.Equal(UpdateDownloadState.NotFound, (await Retrieve(4, TestEnvironment.NewFolder())).UpdateDownloadState);
            Assert.Equal(UpdateDownloadState.Error, (await Retrieve(99, TestEnvironment.NewFolder())).UpdateDownloadState);

            var notFound = new RemoteUpdateEndpoint(new RecordingLog(), TestEnvironment.StandIn.Host, EltaNoFacade.UpdateToken).Request(new RemoteEndpointRequest("files/none", null));
            Assert.Equal(404, notFound.ResponseCode);
        }

        /// <summary>
        /// Hands the manager a finished download of the given archive.
        /// </summary>
        private class FinishedDownload : IRemoteUpdateService
        {
            private readonly string _archive;

            public FinishedDownload(string archive) => _archive = archive;

            public UpdateCheckResult CheckForUpdate(AppInformation appInformation, CultureInfo cultureInfo, bool debug) => null;

            public void DownloadUpdate(AppInformation appInformation, CultureInfo cultureInfo, bool debug, Action<UpdateDownloadEventData> downloadCallback) =>
                downloadCallback(new UpdateDownloadEventData { FileName = Path.GetFileName(_archive), FileDirectory = Path.GetDirectoryName(_archive), FileDestination = _archive, UpdateDownloadState = UpdateDownloadState.Finished });
        }

        [Fact]
        public async Task ALockedArchiveStillEndsFinishedAndStays()
        {
            var archive = Path.Combine(TestEnvironment.NewFolder(), "setup.zip");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "files", "update.zip"), archive);
            UpdateDownloadEventData end = null;

            using (File.Open(archive, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                await new EltaNoManager(new RecordingLog(), new FinishedDownload(archive)).RetrieveUpdateAsync(new AppInformation(), CultureInfo.InvariantCulture, false, data => end = data);
            }

            Assert.Equal(UpdateDownloadState.Finished, end?.UpdateDownloadState);
            Assert.True(File.Exists(archive));
        }

        [Fact]
        public async Task AnEntryClimbingOutIsNotWrittenAndTheArchiveStays()
        {
            var climb = Path.Combine(TestEnvironment.Root, "files", "climb.zip");
            using (var zip = ZipFile.Open(climb, ZipArchiveMode.Create))
            {
                zip.CreateEntry("inside.txt");
                zip.CreateEntry("../climbed.txt");
            }

            var parent = TestEnvironment.NewFolder();
            var folder = Path.Combine(parent, "Download");

            var end = await Retrieve(5, folder);

            Assert.Equal(UpdateDownloadState.Finished, end.UpdateDownloadState);
            Assert.False(File.Exists(Path.Combine(parent, "climbed.txt")));
            Assert.True(File.Exists(end.FileDestination));
        }
    }
}
