using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Helper;
using AlbeLix.Models;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Providers;
using PrinoTia.Model.Registration.Local;
using DrabeRex.Model.Helper;
using DrabeRex.Model.Telemetry;
using DrabeRex.Model.Telemetry.Enums;
using DrabeRex.Model.Telemetry.Interfaces;
using DrabeRex.Model.Telemetry.Local;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote;
using DrabeRex.Model.Telemetry.Remote.Enums;
using Guard = DrabeRex.Model.Helper.Guard;

namespace DrabeRex
{
    /// <summary>
    /// Telemetry wraps methods that are used to manipulate the current telemetry container. It also provides methods to access the remote telemetry service.
    /// </summary>
    public static class DrabeRexFacade
    {
        #region Fields

        /// <summary>
        /// Locking object for the compose method.
        /// </summary>
        private static readonly object _lockObject = new object();

        /// <summary>
        /// Application access token. Allows the usage of the remote telemetry service.
        /// </summary>
        private static readonly string _accessToken = "YOUR_ACCESS_TOKEN";

        /// <summary>
        /// Remote telemetry service host; read by Compose.
        /// </summary>
        public static string RemoteTelemetryHost = "https://telemetry.example/v1";

        /// <summary>
        /// Determines whether the compose method has been called.
        /// </summary>
        private static bool _isComposed;

        /// <summary>
        /// Provides the instance of the global logging interface.
        /// </summary>
        private static ICytaLin _logger;

        /// <summary>
        /// Provides the app information.
        /// </summary>
        private static AppInformation _appInformation;

        /// <summary>
        /// Provides the appointed flow id threshold value.
        /// </summary>
        private static int _flowIdThreshold;

        /// <summary>
        /// Provides localization depending on the ui language of the application.
        /// </summary>
        private static CultureInfo _cultureInfo;

        /// <summary>
        /// Provides the local telemetry service to communicate with the local telemetry storage.
        /// </summary>
        private static LocalTelemetryService _localTelemetryService;

        /// <summary>
        /// Provides the remote telemetry service to communicate with the remote telemetry endpoint.
        /// </summary>
        private static RemoteTelemetryService _remoteTelemetryService;

        /// <summary>
        /// Provides the local registration service to communicate with the local registration storage.
        /// </summary>
        private static LocalRegistrationService _localRegistrationService;

        /// <summary>
        /// Provides the telemetry manager.
        /// </summary>
        private static ITelemetryManager _telemetryManager;

        /// <summary>
        /// The cancellation token.
        /// </summary>
        private static CancellationToken _cancellationToken;

        /// <summary>
        /// The cancellation token source.
        /// </summary>
        private static CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Path to the company local app data.
        /// </summary>
        private static string _localAppDataPath;

        /// <summary>
        /// Used for sending local information to the remote telemetry service.
        /// </summary>
        private static System.Timers.Timer _timer;

        /// <summary>
        /// Debug Mode
        /// </summary>
        private static bool _debugMode;

        /// <summary>
        /// The locking object of this class.
        /// </summary>
        private static object Obj
        {
            get
            {
                return _lockObject;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Provides the state of the instantiation.
        /// </summary>
        public static bool IsComposed => _isComposed;

        #endregion

        #region Public Methods

        /// <summary>
        /// Composes  Telemetry. Must be called once for this class to become operational.
        /// </summary>
        /// <param name="appInformation">App Information object.</param>
        /// <param name="cultureInfo">Culture info object.</param>
        /// <param name="flowIdThreshold">Flow id threshold (Percentage(0 -100).</param>
        /// <param name="logger">Global logger.</param>
        public static void Compose(AppInformation appInformation, CultureInfo cultureInfo, int flowIdThreshold, ICytaLin logger)
        {
            // Every failure here, including the argument checks, is caught and logged through the
            // logger argument, so Compose never throws to its caller. A failed call leaves
            // IsComposed false.
            try
            {
                lock (Obj)
                {
                    // Later calls return at once, so the arguments of a second Compose call are
                    // ignored even when they differ.
                    if (_isComposed)
                        return;

                    Guard.ThrowIfNull(appInformation, nameof(appInformation));
                    Guard.ThrowIfNull(cultureInfo, nameof(cultureInfo));
                    Guard.ThrowIfNegative(flowIdThreshold, nameof(flowIdThreshold));
                    Guard.ThrowIfNull(logger, nameof(logger));

                    _logger = logger;
                    _appInformation = appInformation;
                    _flowIdThreshold = flowIdThreshold;
                    _cultureInfo = cultureInfo;

                    // Local telemetry and local registration share one folder derived from
                    // CompanyName.
                    _localAppDataPath = ApplicationPathHelper.GetCompanyLocalAppDataPath(appInformation.CompanyName);

                    _localTelemetryService = new LocalTelemetryService(new LocalTelemetryEndpoint(_localAppDataPath), _logger);
                    _remoteTelemetryService = new RemoteTelemetryService(new RemoteTelemetryEndpoint(RemoteTelemetryHost, _accessToken, -1), _logger);
                    _localRegistrationService = new LocalRegistrationService(new LocalRegistrationEndpoint(_localAppDataPath), new RegistrationTimeProvider());

                    // The manager's constructor makes sure a uuid exists, reading and possibly
                    // writing the local user record, so that work also runs inside this lock.
                    _telemetryManager = new TelemetryManager(_remoteTelemetryService, _localTelemetryService, _localRegistrationService, _flowIdThreshold, _logger, _appInformation.DebugMode);

                    // System.Timers.Timer repeats by default and raises Elapsed on a thread-pool
                    // thread, not on the UI thread.
                    _timer = new System.Timers.Timer
                    {
                        Interval = 900000 //15 minutes timer
                    };

                    _timer.Elapsed += TimerOnElapsed;

                    // In debug mode the timer is created but never started, so no periodic uploads
                    // happen.
                    if(!_appInformation.DebugMode)
                        _timer.Start();

                    _cancellationTokenSource = new CancellationTokenSource();
                    _cancellationToken = _cancellationTokenSource.Token;

                    // This flag is set last. If any step above throws, it stays false and a later
                    // Compose call runs the whole setup again.
                    _isComposed = true;
                }
            }
            catch (Exception ex)
            {
                logger?.Error(ex);
            }
        }

        /// <summary>
        /// Periodic upload of the locally stored events. It runs only when UploadMutex.Register
        /// returns true, and Unregister is called after the result is logged. Both calls below
        /// catch manager exceptions and report them as -1 or LocalException.
        /// </summary>
        private static void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            if (UploadMutex.Register())
            {

                // The count is read before sending because a successful upload clears the local
                // container. The Ok log then shows how many entries went out, for example 12
                // rather than 0.
                var telemetryEntryCount = GetTelemetryEntryCount();

                // force is false here, so a pending next-upload date set by an earlier response
                // makes this return BlockedByNextUploadDateTime.
                var sendLocalTelemetry = SendLocalTelemetry();

                // Statuses map to log levels. Server and data errors are logged as Error,
                // throttling and sampling as Warning, and nothing to send as Debug. A status not
                // listed here is not logged.
                switch (sendLocalTelemetry)
                {
                    case TelemetrySendStatus.InvalidInformation:
                    case TelemetrySendStatus.InvalidAccess:
                    case TelemetrySendStatus.LocalException:
                    case TelemetrySendStatus.InternalServerError:
                    case TelemetrySendStatus.GeneralServerError:
                    case TelemetrySendStatus.UnknownDataPointClass:
                        _logger?.Error($"#1 - ({sendLocalTelemetry.ToString()})");
                        break;
                    case TelemetrySendStatus.TooManyRequests:
                    case TelemetrySendStatus.ServerMaintenance:
                    case TelemetrySendStatus.BlockedByFlowId:
                        _logger?.Warn($"#2 - ({sendLocalTelemetry.ToString()})");
                        break;
                    case TelemetrySendStatus.NoData:
                        _logger?.Debug($"#3 - ({sendLocalTelemetry.ToString()})");
                        break;
                    case TelemetrySendStatus.Ok:
                        _logger?.Debug($"#4 - ({telemetryEntryCount.ToString()})");
                        break;
                    // This is expected on most ticks after an upload, because every upload
                    // response pushes the next upload date back, by two days when the server gives
                    // no retry time.
                    case TelemetrySendStatus.BlockedByNextUploadDateTime:
                        _logger?.Info($"#5 - ({sendLocalTelemetry.ToString()})");
                        break;
                }

                UploadMutex.Unregister();
            }
            else
            {
                _logger?.Info($"#5 - Transfer of telemetry data not allowed.");
            }
           
        }

        /// <summary>
        /// Sends event telemetry information asynchronously.
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <param name="eventLabel">The event label.</param>
        /// <param name="eventValue">The event value.</param>
        /// <param name="eventDate">The event date.</param>
        /// <param name="eventNonInteraction">True if no interaction by the user, otherwise false.</param>
        /// <returns>Returns the result of the telemetry request.</returns>
        public static async Task<TelemetrySendStatus> SendEventTelemetryAsync(
            string eventCategory,
            string eventAction,
            string eventLabel = null,
            double eventValue = 0.0,
            DateTime? eventDate = null,
            bool eventNonInteraction = false)
        {
            // CheckComposed throws only when _debugMode is set; otherwise it logs and execution
            // continues here, and without AppInformation the send below fails as LocalException.
            CheckComposed();

            // In debug mode nothing is sent and Ok is reported, so the SendOrAdd methods also skip
            // local storage.
            if (_appInformation?.DebugMode == true)
                return TelemetrySendStatus.Ok;

            try
            {
                var dateTime = TelemetryHelper.GetDateTime(eventDate);
                // App id, version, promo tag and purpose come from the AppInformation given to
                // Compose. The user id is left null so that the manager fills it from the
                // registered user.
                var telemetryEventDataPoint = new TelemetryEventDataPoint(TelemetryType.Event, eventCategory, eventAction, _appInformation.AppId, eventLabel, eventValue, dateTime, _appInformation.VersionString, _appInformation.PromoTag, _appInformation.Purpose.ToString(), null, eventNonInteraction);
                // Validation errors in the manager, such as a blank category or action, surface as
                // exceptions and are reported as LocalException.
                return await _telemetryManager.SendTelemetryDataPointAsync(telemetryEventDataPoint, _cancellationToken);
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                return TelemetrySendStatus.LocalException;
            }
            
        }
        /// <summary>
        /// Sends event telemetry information asynchronously.
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <param name="eventNonInteraction">True if no interaction by the user, otherwise false.</param>
        /// <returns>Returns the result of the telemetry request.</returns>
        public static async Task<TelemetrySendStatus> SendEventTelemetryAsync(
            string eventCategory,
            string eventAction,
            bool eventNonInteraction)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return TelemetrySendStatus.Ok;

            // This overload covers the common case without label, value or date. The full overload
            // repeats the debug check.
            return await SendEventTelemetryAsync(eventCategory, eventAction, null, 0.0, null, eventNonInteraction);
        }

        /// <summary>
        /// Sends event telemetry information.
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <param name="eventLabel">The event label.</param>
        /// <param name="eventValue">The event value.</param>
        /// <param name="eventDate">The event date.</param>
        /// <param name="eventNonInteraction">True if no interaction by the user, otherwise false.</param>
        /// <returns>Returns the result of the telemetry request.</returns>
        public static TelemetrySendStatus SendEventTelemetry(
            string eventCategory,
            string eventAction,
            string eventLabel = null,
            double eventValue = 0.0,
            DateTime? eventDate = null,
            bool eventNonInteraction = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return TelemetrySendStatus.Ok;

            try
            {
                var dateTime = TelemetryHelper.GetDateTime(eventDate);
                var telemetryEventDataPoint = new TelemetryEventDataPoint(TelemetryType.Event, eventCategory, eventAction, _appInformation.AppId, eventLabel, eventValue, dateTime, _appInformation.VersionString, _appInformation.PromoTag, _appInformation.Purpose.ToString(), null, eventNonInteraction);

                return _telemetryManager.SendTelemetryDataPoint(telemetryEventDataPoint);
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                return TelemetrySendStatus.LocalException;
            }
        }
        /// <summary>
        /// Sends event telemetry information.
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <param name="eventNonInteraction">True if no interaction by the user, otherwise false.</param>
        /// <returns>Returns the result of the telemetry request.</returns>
        public static TelemetrySendStatus SendEventTelemetry(
            string eventCategory,
            string eventAction,
            bool eventNonInteraction)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return TelemetrySendStatus.Ok;

            return SendEventTelemetry(eventCategory, eventAction, null, 0.0, null, eventNonInteraction);
        }

        /// <summary>
        /// Adds event telemetry information locally for later transfer.
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <param name="eventLabel">The event label.</param>
        /// <param name="eventValue">The event value.</param>
        /// <param name="eventDate">The event date.</param>
        /// <param name="eventNonInteraction">True if no interaction by the user, otherwise false.</param>
        public static void AddLocalEventTelemetry(
            string eventCategory,
            string eventAction,
            string eventLabel = null,
            double eventValue = 0.0,
            DateTime? eventDate = null,
            bool eventNonInteraction = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return;

            try
            {
                var dateTime = TelemetryHelper.GetDateTime(eventDate);
                var telemetryEventDataPoint = new TelemetryEventDataPoint(TelemetryType.Event, eventCategory, eventAction, _appInformation.AppId, eventLabel, eventValue, dateTime, _appInformation.VersionString, _appInformation.PromoTag, _appInformation.Purpose.ToString(), null, eventNonInteraction);
                // The event is stored for the 15-minute timer upload. Flow-id and retry-after
                // checks are not applied when adding.
                _telemetryManager.AddLocalTelemetryDataPoint(telemetryEventDataPoint);
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
            }
        }
        /// <summary>
        /// Adds event telemetry information locally for later transfer.
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <param name="eventNonInteraction">True if no interaction by the user, otherwise false.</param>
        public static void AddLocalEventTelemetry(
            string eventCategory,
            string eventAction,
            bool eventNonInteraction)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return;

            AddLocalEventTelemetry(eventCategory, eventAction, null, 0.0, null, eventNonInteraction);
        }

        /// <summary>
        /// Sends local telemetry information asynchronously.
        /// </summary>
        /// <returns>Returns the result of the telemetry request.</returns>
        private static async Task<TelemetrySendStatus> SendLocalTelemetryAsync()
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return TelemetrySendStatus.Ok;

            try
            {
                return await _telemetryManager.SendLocalTelemetryAsync(_cancellationToken);
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                return TelemetrySendStatus.LocalException;
            }
        }

        /// <summary>
        /// Sends local telemetry information.
        /// </summary>
        /// <returns>Returns the result of the telemetry request.</returns>
        public static TelemetrySendStatus SendLocalTelemetry(bool force = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return TelemetrySendStatus.Ok;

            try
            {
                // force overrides only BlockedByNextUploadDateTime. An empty container or a
                // flow-id block is still returned as is.
                return _telemetryManager.SendLocalTelemetry(force);
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                return TelemetrySendStatus.LocalException;
            }
        }

        /// <summary>
        /// Sends event telemetry information asynchronously. If transfer fails, telemetry information is added locally for later transfer.
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <param name="eventLabel">The event label.</param>
        /// <param name="eventValue">The event value.</param>
        /// <param name="eventDate">The event date.</param>
        /// <param name="eventNonInteraction">True if no interaction by the user, otherwise false.</param>
        public static async Task SendOrAddEventTelemetryAsync(
            string eventCategory,
            string eventAction,
            string eventLabel = null,
            double eventValue = 0.0,
            DateTime? eventDate = null,
            bool eventNonInteraction = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return;

            try
            {
                // Any status other than Ok, including BlockedByFlowId and TooManyRequests, stores
                // the event locally, so a throttled event is kept for the timer upload.
                var status = await SendEventTelemetryAsync(eventCategory, eventAction, eventLabel, eventValue, eventDate, eventNonInteraction);
                if (status != TelemetrySendStatus.Ok)
                {
                    AddLocalEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate, eventNonInteraction);
                }
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                // When the send path throws, the local add is still attempted. A second failure is
                // only logged.
                try
                {
                    AddLocalEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate, eventNonInteraction);
                }
                catch (Exception exc)
                {
                    _logger?.Error("#2", exc);
                }
            }
        }

        /// <summary>
        /// Sends an event telemetry object synchronously. If transfer fails, telemetry information is added locally for later transfer.
        /// </summary>
        /// <param name="eventCategory">The event category.</param>
        /// <param name="eventAction">The event action.</param>
        /// <param name="eventLabel">The event label.</param>
        /// <param name="eventValue">The event value.</param>
        /// <param name="eventDate">The event date.</param>
        /// <param name="eventNonInteraction">True if no interaction by the user, otherwise false.</param>
        public static void SendOrAddEventTelemetry(
            string eventCategory,
            string eventAction,
            string eventLabel = null,
            double eventValue = 0.0,
            DateTime? eventDate = null,
            bool eventNonInteraction = false)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return;

            try
            {
                // This is the same fallback as the async version, but the remote call runs on the
                // calling thread.
                if (SendEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate, eventNonInteraction) != TelemetrySendStatus.Ok)
                {
                    AddLocalEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate, eventNonInteraction);
                }
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                try
                {
                    AddLocalEventTelemetry(eventCategory, eventAction, eventLabel, eventValue, eventDate, eventNonInteraction);
                }
                catch (Exception e)
                {
                    _logger?.Error("#2", e);
                }
            }
        }

        /// <summary>
        /// Sets the customer id.
        /// </summary>
        /// <param name="id">The id to be set.</param>
        public static void SetCustomerId(string id)
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return;

            try
            {
                // The id is written into the registered user's AbUserId, replacing a uuid stored
                // there. A blank id throws in the manager and is only logged here.
                _telemetryManager.SetUserId(id, UserIdType.CustomerId);
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
            }
        }

        /// <summary>
        /// Copies the telemetry uuid back into the registered user's AbUserId, which undoes
        /// SetCustomerId.
        /// </summary>
        public static void RestoreUuid()
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return;

            try
            {
                _telemetryManager.RestoreUuid();
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
            }
        }

        /// <summary>
        /// Resets the telemetry container.
        /// </summary>
        public static void ResetLocalTelemetry()
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return;

            try
            {
                // Clears the local container. The manager creates a new uuid if none is left
                // afterwards.
                _telemetryManager.ResetLocalTelemetry();
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
            }
        }

        /// <summary>
        /// Returns -1 in debug mode or on failure, so callers can tell those cases apart from an
        /// empty store (0).
        /// </summary>
        public static int GetTelemetryEntryCount()
        {
            CheckComposed();

            if (_appInformation?.DebugMode == true)
                return -1;

            try
            {
                return _telemetryManager.GetTelemetryEntryCount();
            }
            catch (Exception ex)
            {
                _logger?.Error("#1", ex);
                return -1;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks if the compose method was called.
        /// </summary>
        /// <param name="caller">The caller member name.</param>
        private static void CheckComposed([CallerMemberName] string caller = null)
        {
            // This throws only when _debugMode is true; otherwise the problem is logged and the
            // caller continues. caller is filled by CallerMemberName, so a blank value occurs only
            // when it is passed explicitly.
            if (!_isComposed)
            {
                if (string.IsNullOrWhiteSpace(caller))
                {
                    _logger?.Error("Telemetry compose check failed at an unknown method.");
                    return;
                }

                if (_debugMode==true)
                    throw new InvalidOperationException("Call Compose() before " + caller);
                
                _logger?.Error("Telemetry error: Call Compose() before " + caller);
            }
        }

        #endregion

        }
}
