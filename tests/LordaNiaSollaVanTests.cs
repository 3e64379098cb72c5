using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using AlbeLix.Helper;
using AlbeLix.Models;
using LordaNia.IO;
using LordaNia.Model;
using SollaVan;
using SollaVan.Model.Analytics;
using SollaVan.Model.Analytics.Remote;
using Xunit;

namespace Tests
{
    public class LordaNiaSollaVanTests
    {
        [Fact]
        public void LanguageFileWriterWritesTheMetaAndEveryKeyEscaped()
        {
            var meta = new LanguageMeta
            {
                LanguageName = "de-DE", AssemblyName = "WellaNia", Translator = "Ann", Version = 2.5f,
                DateOfTranslation = new DateTime(2026, 12, 1, 8, 30, 0),
                FilePath = Path.Combine(TestEnvironment.NewFolder(), "WellaNia.de.lang")
            };

            var path = LanguageFileWriter.Save(meta, new Dictionary<string, string> { { "WellaNia.Status", "<a> & \"b\"" }, { "WellaNia.Save", " Speichern " } });

            Assert.Equal(meta.FilePath, path);
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var root = XDocument.Load(path).Root;
            Assert.Equal("ResourceDictionary", root.Name.LocalName);
            var written = root.Elements().Single(e => e.Name.LocalName == "LanguageMeta");
            Assert.Equal("WellaNia.LanguageMeta", (string)written.Attribute(x + "Key"));
            Assert.Equal("de-DE", (string)written.Attribute("LanguageName"));
            Assert.Equal("WellaNia", (string)written.Attribute("AssemblyName"));
            Assert.Equal("Ann", (string)written.Attribute("Translator"));
            Assert.Equal("2.5", (string)written.Attribute("Version"));
            Assert.Equal("2026-12-01T08:30:00", (string)written.Attribute("DateOfTranslation"));
            var strings = root.Elements().Where(e => e.Name.LocalName == "String").ToDictionary(e => (string)e.Attribute(x + "Key"), e => e.Value);
            Assert.Equal("<a> & \"b\"", strings["WellaNia.Status"]);
            Assert.Equal(" Speichern ", strings["WellaNia.Save"]);
        }

        [Fact]
        public void LanguageMetaIsEqualByCultureAndAssembly()
        {
            var german = new LanguageMeta { LanguageName = "de", AssemblyName = "A" };

            Assert.Equal(german, new LanguageMeta { LanguageName = "de", AssemblyName = "A" });
            Assert.NotEqual(german, new LanguageMeta { LanguageName = "de", AssemblyName = "B" });
            Assert.NotEqual(german, new LanguageMeta { LanguageName = "fr", AssemblyName = "A" });
            Assert.NotEqual(new LanguageMeta { LanguageName = "de" }, german);
            Assert.Equal(new CultureInfo("de").NativeName, german.ToString());
            Assert.Throws<ArgumentNullException>(() => new LanguageMeta { LanguageName = " " });
        }

        private static AppInformation TrackedApp(string appName) => new AppInformation
        {
            AppId = 12, AppName = appName, CompanyName = "TrackerCompany", Version = 3.5, PromoTag = "spring",
            Features = { Advertisements = true }
        };

        private static string InfoFile(AppInformation app) => Path.Combine(ApplicationPathHelper.GetApplicationLocalAppDataPath(app), "info.file");

        [Fact]
        public async Task PromoTagTrackerAsksTheLicensingServerWhichRefuses()
        {
            SollaVanFacade.LicensingHost = TestEnvironment.StandIn.Host;
            var app = TrackedApp("Refused");

            await ImprovisatedPromoTagTracker.TrackPromoTag("ann@example.org", app, new CultureInfo("de-DE"));

            var query = TestEnvironment.StandIn.LicensingQueries.Single(q => q["appName"] == "Refused");
            Assert.Equal("ann@example.org", query["email"]);
            Assert.Equal("12", query["appId"]);
            Assert.Equal("3.5", query["version"]);
            Assert.Equal("spring", query["affiliate"]);
            Assert.Equal("True", query["feat_adv"]);
            Assert.Equal("False", query["feat_exp"]);
            Assert.Equal("de-DE", query["lang"]);
            Assert.False(File.Exists(InfoFile(app)));
        }

        [Fact]
        public async Task PromoTagTrackerSendsNothingForATrackedTagOrMissingValues()
        {
            SollaVanFacade.LicensingHost = TestEnvironment.StandIn.Host;
            var app = TrackedApp("Tracked");
            File.WriteAllLines(InfoFile(app), new[] { "spring" });

            await ImprovisatedPromoTagTracker.TrackPromoTag("ann@example.org", app, null);
            await Assert.ThrowsAsync<ArgumentNullException>(() => ImprovisatedPromoTagTracker.TrackPromoTag(" ", TrackedApp("Tracked"), null));
            var noTag = TrackedApp("Tracked");
            noTag.PromoTag = "";
            await Assert.ThrowsAsync<ArgumentNullException>(() => ImprovisatedPromoTagTracker.TrackPromoTag("ann@example.org", noTag, null));
            var noId = TrackedApp("Tracked");
            noId.AppId = 0;
            await Assert.ThrowsAsync<ArgumentException>(() => ImprovisatedPromoTagTracker.TrackPromoTag("ann@example.org", noId, null));

            Assert.DoesNotContain(TestEnvironment.StandIn.LicensingQueries, q => q["appName"] == "Tracked");
        }

        [Fact]
        public void IdentifyTellsTheAnalyticsServerTheEmail()
        {
            SollaVanFacade.AnalyticsHost = TestEnvironment.StandIn.Host;

            new AnalyticsManager(new RemoteAnalyticsService()).Identify("a{b}@example.org");

            Assert.Contains(TestEnvironment.StandIn.IdentifyQueries, q => q["email"] == "a{b}@example.org");
            Assert.Equal("Analytics: a{b}@example.org", SollaVanFacade.AnalyticsFormatter("a{b}@example.org"));
        }
    }
}
