/*
 * A static entry point that holds the app's context and analytics manager for the whole process.
 * Compose must run first: under a lock it validates and stores the logger, language, app
 * information and user details, and builds the chain from analytics manager to remote service.
 * Identify logs the email and forwards it down that chain. TrackPromoTag hands the stored email,
 * app information and selected culture to the promo tag tracker. The two host fields give the base
 * addresses the remote classes build their requests from.
 */
using System;
using System.Threading.Tasks;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;
using LordaNia;
using SollaVan.Model.Analytics;
using SollaVan.Model.Analytics.Interfaces;
using SollaVan.Model.Analytics.Remote;

namespace SollaVan
{
    public static class SollaVanFacade
    {
        private static string _userId;
        private static ICytaLin _logger;
        private static string _userEmail;
        private static Language _language;
        private static AppInformation _appInformation;
        private static object Obj
        {
            get
            {
                return LockObject;
            }
        }
        private static readonly object LockObject = new object();
        public static bool IsComposed { get; private set; } = false;

        /// <summary>
        /// Licensing server host that the promo tag tracker asks.
        /// </summary>
        public static string LicensingHost = "https://key.licensing.example";

        /// <summary>
        /// Analytics server host that Identify tells who the user is.
        /// </summary>
        public static string AnalyticsHost = "https://api.analytics.example";

        private static IAnalyticsManager _analyticsManager;

        public static void Compose(AppInformation appInformation, string userEmail, string userId,
                                   Language language, ICytaLin logger)

        {
            lock (Obj)
            {
                // Composition happens once per process. A later call returns silently, even with
                // different arguments, and the first values stay in use.
                if (IsComposed)
                {
                    return;
                }

                if (logger == null)
                {
                    throw new ArgumentNullException(nameof(logger));
                }
                // The logger is stored before the remaining checks. If a later check throws,
                // IsComposed stays false and Compose can be called again.
                _logger = logger;

                if (language == null)
                {
                    throw new ArgumentNullException(nameof(language));
                }

                _language = language;

                if (appInformation == null)
                {
                    throw new ArgumentNullException(nameof(appInformation));
                }

                _appInformation = appInformation;

                if (string.IsNullOrEmpty(userEmail))
                {
                    throw new ArgumentNullException(nameof(userEmail));
                }

                _userEmail = userEmail;
                _userId = userId;

                _analyticsManager = new AnalyticsManager(new RemoteAnalyticsService());

                IsComposed = true;
            }
        }

        /// <summary>
        /// Needs Compose first, because before it _logger is null and this line throws
        /// NullReferenceException. The call blocks until the identify request finishes, since the
        /// endpoint waits on it.
        /// </summary>
        public static void Identify(string userEmail)
        {
            _logger.Info(AnalyticsFormatter(userEmail));
            _analyticsManager.Identify(userEmail);
        }

        public static string AnalyticsFormatter(string message)
        {
            return string.Format("Analytics: {0}", message);
        }

        public static async Task TrackPromoTag()
        {
            if (!IsComposed)
            {
                throw new ApplicationException("You have to call Compose before you use TrackPromoTag");
            }

            // A missing language selection or culture passes null, and the tracker then leaves out
            // the language parameter.
            await ImprovisatedPromoTagTracker.TrackPromoTag(_userEmail,
               _appInformation,
               _language?.SelectedLanguage?.CultureInfo);
        }
    }
}
