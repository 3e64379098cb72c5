/*
 * Reports an app's promo tag to the licensing server and records it in a plain text file in the
 * app's local data folder, one tag per line. The public TrackPromoTag validates its inputs and
 * returns early if the tag is already listed in that file. Otherwise it sends the email, app
 * identity, build details, feature values and language as query parameters. Only a reply of true
 * appends the tag, so an empty or false reply leaves it to be sent again on the next call. The
 * private helpers all derive the same file path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using AlbeLix.Helper;
using AlbeLix.Models;

namespace SollaVan.Model.Analytics.Remote
{
    /// <summary>
    /// A tracker that takes a promoTag and tracks the installation
    /// </summary>
    class ImprovisatedPromoTagTracker
    {
        private static string Api => SollaVanFacade.LicensingHost + "/index.php";
        private const string ParameterEmail = "email";
        private const string ParameterPromoTag = "affiliate";
        private const string ParameterAppName = "appName";
        private const string ParameterAppId = "appId";
        private const string ParameterVersion = "version";
        private const string ParameterLanguageCode = "lang";
        private const string ParameterMethod = "method";
        public const string ParameterBuildNumber = "buildNumber";
        public const string ParameterBuildId = "buildId";
        public const string ParameterFeatureAdvertisment = "feat_adv";
        public const string ParameterFeatureRegistration = "feat_reg";
        public const string ParameterFeatureTip = "feat_tip";
        public const string ParameterFeatureExpires = "feat_exp";


        /// <summary>
        /// Bad arguments throw before any file or network access: a blank email, null app
        /// information, an AppId of zero or less, or a blank promo tag.
        /// </summary>
        public static async Task TrackPromoTag(string email, AppInformation appInformation, CultureInfo cultureInfo)
        {
            if (string.IsNullOrWhiteSpace(email))
            {
                throw new ArgumentNullException(ParameterEmail);
            }

            if (appInformation == null)
            {
                throw new ArgumentNullException(nameof(appInformation));
            }


            if (appInformation.AppId <= 0)
            {
                throw new ArgumentException("AppInformation.AppId has to be greater then 0");
            }

            if (string.IsNullOrWhiteSpace(appInformation.PromoTag))
            {
                throw new ArgumentNullException("PromoTag");
            }

            if (IsPromoTagTracked(appInformation))
            {
                return;
            }

            // Required query fields. The optional build and name fields below are added only when
            // non-blank, so the server sees them absent rather than empty.
            var queryParams = new Dictionary<string, string>()
            {
                {ParameterMethod, "isEnabled"},
                {ParameterEmail, email},
                {ParameterAppId, appInformation.AppId.ToString()},
                {ParameterVersion, appInformation.Version.ToString(CultureInfo.InvariantCulture)},
                {ParameterPromoTag, appInformation.PromoTag}
            };

            if (!string.IsNullOrWhiteSpace(appInformation.BuildNumber))
            {
                queryParams.Add(ParameterBuildNumber, appInformation.BuildNumber);
            }

            if (!string.IsNullOrWhiteSpace(appInformation.BuildId))
            {
                queryParams.Add(ParameterBuildId, appInformation.BuildId);
            }

            if (!string.IsNullOrWhiteSpace(appInformation.AppName))
            {
                queryParams.Add(ParameterAppName, appInformation.AppName);
            }

            // Feature values are always sent, each as its ToString text.
            queryParams.Add(ParameterFeatureAdvertisment, appInformation.Features.Advertisements.ToString());
            queryParams.Add(ParameterFeatureExpires, appInformation.Features.Expires.ToString());
            queryParams.Add(ParameterFeatureRegistration, appInformation.Features.LiteRegistration.ToString());
            queryParams.Add(ParameterFeatureTip, appInformation.Features.TipScreen.ToString());

            if (cultureInfo != null)
            {
                queryParams.Add(ParameterLanguageCode, cultureInfo.Name);
            }

            // Waits up to 15 000 ms for the reply. A non-empty reply that is not a boolean word
            // such as True or false makes bool.Parse throw FormatException, which reaches the
            // caller.
            var isEnabled = await InternetHelper.GetRequest(Api, queryParams, 15 * 1000);
            if (!string.IsNullOrEmpty(isEnabled) && bool.Parse(isEnabled))
            {
                // Calls the private overload, which writes the tag synchronously, so the file is
                // updated before this task completes.
                TrackPromoTag(appInformation);
            }
        }

        /// <summary>
        /// Does an exact, case-sensitive match against each line of the track file. A missing file
        /// or an unknown folder gives false.
        /// </summary>
        private static bool IsPromoTagTracked(AppInformation appInformation)
        {
            var tracks = LoadTracks(appInformation);
            if (tracks.Count > 0)
            {
                if (tracks.Contains(appInformation.PromoTag))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks again before appending so the tag isn't written twice, and AppendAllLines creates
        /// the file if it is absent. With no folder nothing is stored, and the next call sends the
        /// request again.
        /// </summary>
        private static void TrackPromoTag(AppInformation appInformation)
        {
            if (!IsPromoTagTracked(appInformation))
            {
                var path = GetTrackFilePath(appInformation);
                if (!string.IsNullOrEmpty(path))
                {
                    File.AppendAllLines(path, new List<string>() { appInformation.PromoTag });
                }
            }
        }

        /// <summary>
        /// Returns an empty list, never null, when the path is empty or the file doesn't exist.
        /// </summary>
        private static List<string> LoadTracks(AppInformation appInformation)
        {
            var list = new List<string>();
            var path = GetTrackFilePath(appInformation);

            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                list = new List<string>(File.ReadAllLines(path));
            }
            return list;
        }


        /// <summary>
        /// The track file is named info.file inside the app's local data folder. An empty string
        /// means there is no usable location and makes callers skip file access.
        /// </summary>
        private static string GetTrackFilePath(AppInformation appInformation)
        {
            var folder = ApplicationPathHelper.GetApplicationLocalAppDataPath(appInformation);
            if (!string.IsNullOrEmpty(folder))
            {
                return Path.Combine(folder, "info.file");
            }

            return string.Empty;
        }
    }
}
