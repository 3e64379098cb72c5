using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using AlbeLix.Helper;
using AlbeLix.Models;
using DrabeRex;
using DrabeRex.Model.Helper;
using DrabeRex.Model.Telemetry;
using DrabeRex.Model.Telemetry.Enums;
using DrabeRex.Model.Telemetry.Local;
using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote;
using DrabeRex.Model.Telemetry.Remote.Enums;
using DrabeRex.Model.Telemetry.Remote.Models;
using PrinoTia.Model.Models;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration.Local;
using RestSharp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DrabeRexFacade is composed once a process, so every test of it runs in this one class.
    /// </summary>
    public class DrabeRexTests
    {
        private const string Company = "TelemetryCompany";
        private static readonly RecordingLog Log = new RecordingLog();
        private static readonly TelemetrySendStatus SentBeforeCompose;

        static DrabeRexTests()
        {
            SentBeforeCompose = DrabeRexFacade.SendEventTelemetry("early", "click");
            DrabeRexFacade.RemoteTelemetryHost = TestEnvironment.StandIn.Host;
            DrabeRexFacade.Compose(new AppInformation { AppId = 7, AppName = "Telemetry", CompanyName = Company, Version = 1 },
                CultureInfo.InvariantCulture, 100, Log);
        }

        private static string Folder => ApplicationPathHelper.GetCompanyLocalAppDataPath(Company);

        private static int Received(string category) => TestEnvironment.StandIn.Telemetry.Count(t => (string)t["event_category"] == category);

        [Fact]
        public void SendEventReachesTheServerAndABlankCategoryIsRefusedLocally()
        {
            Assert.Equal(TelemetrySendStatus.LocalException, SentBeforeCompose);
            Assert.True(DrabeRexFacade.IsComposed);
            Assert.Equal(TelemetrySendStatus.Ok, DrabeRexFacade.SendEventTelemetry("send-once", "click", "banner"));
            var sent = TestEnvironment.StandIn.Telemetry.Single(t => (string)t["event_category"] == "send-once");
            Assert.Equal("7", (string)sent["app_id"]);
            Assert.Equal("banner", (string)sent["event_label"]);

            var before = TestEnvironment.StandIn.Telemetry.Count;
            Assert.Equal(TelemetrySendStatus.LocalException, DrabeRexFacade.SendEventTelemetry(" ", "click"));
            Assert.Equal(before, TestEnvironment.StandIn.Telemetry.Count);
        }

        [Fact]
        public void AWrongTokenIsInvalidAccessAndAnAnswerThatIsNoJsonKeepsItsStatus()
        {
            var service = new RemoteTelemetryService(new RemoteTelemetryEndpoint(TestEnvironment.StandIn.Host, "wrong-token"), Log);
            var point = new TelemetryEventDataPoint(TelemetryType.Event, "wrong-token", "click", 7);

            Assert.Equal(TelemetrySendStatus.InvalidAccess, service.SendSingleTelemetry(point, Guid.NewGuid().ToString()).TelemetrySendStatus);
            Assert.Equal(0, Received("wrong-token"));

            var notFound = new RemoteTelemetryEndpoint(TestEnvironment.StandIn.Host, TestEnvironment.Token)
                .Request(new RemoteEndpointRequest("files/none", new Dictionary<string, string> { { "a", "1" } }), RemoteRequestType.Post);
            Assert.Equal(404, notFound.ResponseCode);
        }

        [Fact]
        public void TheUploadMutexIsTakenOnceAndReleasedOnce()
        {
            Assert.True(UploadMutex.Register());
            Assert.False(UploadMutex.Register());
            UploadMutex.Unregister();
            UploadMutex.Unregister();

            Assert.True(UploadMutex.Register());
            UploadMutex.Unregister();
        }

        [Fact]
        public void StoredEventsAreKeptInTheZipAndUploadedWhenForced()
        {
            DrabeRexFacade.ResetLocalTelemetry();
            Assert.Equal(TelemetrySendStatus.NoData, DrabeRexFacade.SendLocalTelemetry());

            Assert.Equal(0, DrabeRexFacade.GetTelemetryEntryCount());
            DrabeRexFacade.AddLocalEventTelemetry("stored", "first");
            DrabeRexFacade.AddLocalEventTelemetry("stored", "second");
            // Events of one app and user share one entry.
            Assert.Equal(1, DrabeRexFacade.GetTelemetryEntryCount());
            var reread = new LocalTelemetryService(new LocalTelemetryEndpoint(Folder), Log).GetTelemetryContainer();
            Assert.Equal(new[] { "first", "second" }, reread.LocalTelemetryEventData.SelectMany(d => d.Events).Select(e => e.Action));

            Assert.Equal(TelemetrySendStatus.BlockedByNextUploadDateTime, DrabeRexFacade.SendLocalTelemetry());
            Assert.Equal(TelemetrySendStatus.Ok, DrabeRexFacade.SendLocalTelemetry(force: true));
            Assert.Equal(0, DrabeRexFacade.GetTelemetryEntryCount());
            Assert.Contains(TestEnvironment.StandIn.Telemetry, t => t["events"]?.Any(e => (string)e["action"] == "second") == true);
        }

        [Fact]
        public void AFlowIdAboveTheThresholdBlocksSendingAndNoUserIsNeeded()
        {
            var folder = TestEnvironment.NewFolder();
            var manager = new TelemetryManager(
                new RemoteTelemetryService(new RemoteTelemetryEndpoint(TestEnvironment.StandIn.Host, TestEnvironment.Token), Log),
                new LocalTelemetryService(new LocalTelemetryEndpoint(folder), Log),
                new LocalRegistrationService(new LocalRegistrationEndpoint(folder), new RegistrationTimeProvider()), 0, Log);
            try
            {
                Assert.Equal(TelemetrySendStatus.BlockedByFlowId, manager.SendTelemetryDataPoint(new TelemetryEventDataPoint(TelemetryType.Event, "flow", "click", 7)));
                Assert.Equal(0, Received("flow"));

                // Nobody is registered in this folder: the event goes without a user id.
                manager.SetFlowIdThreshold(100);
                Assert.Equal(TelemetrySendStatus.Ok, manager.SendTelemetryDataPoint(new TelemetryEventDataPoint(TelemetryType.Event, "flow", "click", 7)));
                Assert.Null(TestEnvironment.StandIn.Telemetry.Single(t => (string)t["event_category"] == "flow")["u_id"]);
            }
            finally
            {
                // The threshold is static: give the composed facade its own back.
                manager.SetFlowIdThreshold(100);
            }
        }

        [Fact]
        public void CustomerIdReplacesTheUuidUntilRestored()
        {
            var registration = new LocalRegistrationService(new LocalRegistrationEndpoint(Folder), new RegistrationTimeProvider());

            DrabeRexFacade.SetCustomerId("C-42");
            Assert.Equal("C-42", registration.GetLocalUser().AbUserId);

            DrabeRexFacade.RestoreUuid();
            var uuid = new LocalTelemetryService(new LocalTelemetryEndpoint(Folder), Log).GetUuid();
            Assert.True(TelemetryHelper.IsUuid(uuid));
            Assert.Equal(uuid, registration.GetLocalUser().AbUserId);
        }

        [Fact]
        public void UserIdTypeFollowsTheIdAndTheEmail()
        {
            var uuid = Guid.NewGuid().ToString();
            Assert.Equal(UserIdType.Uuid, TelemetryHelper.GetUserIdType(new User { AbUserId = uuid }));
            Assert.Equal(UserIdType.CustomerId, TelemetryHelper.GetUserIdType(new User { AbUserId = "C-42", Email = "a@b.c" }));
            Assert.Equal(UserIdType.Email, TelemetryHelper.GetUserIdType(new User { AbUserId = uuid, Email = "a@b.c" }));
        }

        [Fact]
        public void RetryAfterIsReadAsSecondsOrAnHttpDate()
        {
            var seconds = TelemetryHelper.GetRetryAfterHeaderValue(new List<Parameter> { new Parameter("Retry-After", "120", ParameterType.HttpHeader) }, 1000, Log);
            Assert.InRange(seconds, DateTime.Now.AddSeconds(110), DateTime.Now.AddSeconds(121));

            var date = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var http = TelemetryHelper.GetRetryAfterHeaderValue(new List<Parameter> { new Parameter("Retry-After", date.ToString("R"), ParameterType.HttpHeader) }, 1000, Log);
            Assert.Equal(date.ToLocalTime(), http);

            var none = TelemetryHelper.GetRetryAfterHeaderValue(new List<Parameter>(), 60000, Log);
            Assert.InRange(none, DateTime.Now.AddSeconds(50), DateTime.Now.AddSeconds(61));
        }

        [Fact]
        public void EqualPointsAndRequestsHashAlike()
        {
            var release = new TelemetryEventDataPoint(TelemetryType.Event, "c", "a", 7, appPurpose: "Release");
            var beta = new TelemetryEventDataPoint(TelemetryType.Event, "c", "a", 7, appPurpose: "Beta");

            Assert.NotEqual(release, beta);
            Assert.Equal(release, new TelemetryEventDataPoint(TelemetryType.Event, "c", "a", 7, appPurpose: "Release"));

            // Values within 0.001 are equal, so they must share a hash code.
            var points = new HashSet<TelemetryEventDataPoint> { new TelemetryEventDataPoint(TelemetryType.Event, "c", "a", 7, eventValue: 1.0) };
            Assert.Contains(new TelemetryEventDataPoint(TelemetryType.Event, "c", "a", 7, eventValue: 1.0004), points);

            var requests = new HashSet<LocalEndpointRequest> { new LocalEndpointRequest("r", new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }, "t1") };
            Assert.Contains(new LocalEndpointRequest("r", new Dictionary<string, string> { { "b", "2" }, { "a", "1" } }, "t2"), requests);
        }
    }
}
