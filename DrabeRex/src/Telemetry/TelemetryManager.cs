using System;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix.Helper;
using CytaLin.Commons.Interfaces;
using PrinoTia.Model.Registration.Local.Interfaces;
using DrabeRex.Model.Helper;
using DrabeRex.Model.Telemetry.Enums;
using DrabeRex.Model.Telemetry.Interfaces;
using DrabeRex.Model.Telemetry.Local;
using DrabeRex.Model.Telemetry.Local.Interfaces;
using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote.Enums;
using DrabeRex.Model.Telemetry.Remote.Interfaces;
using DrabeRex.Model.Telemetry.Remote.Models;

namespace DrabeRex.Model.Telemetry
{
    /// <summary>
    /// Manages availability and provisioning of remote and local telemetry services.
    /// </summary>
    public class TelemetryManager : ITelemetryManager
    {
        #region Fields

        /// <summary>
        /// Determines if the application runs in debug mode.
        /// </summary>
        private readonly bool _isDebug;

        /// <summary>
        /// Provides the instance of the global logging interface.
        /// </summary>
        private readonly ICytaLin _logger;

        /// <summary>
        /// Provides the local telemetry service.
        /// </summary>
        private readonly ILocalTelemetryService _localTelemetryService;

        /// <summary>
        /// Provides the remote telemetry service.
        /// </summary>
        private readonly IRemoteTelemetryService _remoteTelemetryService;

        /// <summary>
        /// Provides the local registration service.
        /// </summary>
        private readonly ILocalRegistrationService _localRegistrationService;

        /// <summary>
        /// Gets/sets the flow id threshold.
        /// </summary>
        private static int _flowIdThreshold;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes an instance of the Telemetry Manager.
        /// </summary>
        /// <param name="remoteTelemetryService">The remote telemetry service.</param>
        /// <param name="localTelemetryService">The local telemetry service.</param>
        /// <param name="localRegistrationService">The local registration service.</param>
        /// <param name="flowIdThreshold">The flow id threshold.</param>
        /// <param name="logger">The global logger.</param>
        /// <param name="isDebug">Determines if this class used to be in debug mode.</param>
        public TelemetryManager(
            IRemoteTelemetryService remoteTelemetryService,
            ILocalTelemetryService localTelemetryService,
            ILocalRegistrationService localRegistrationService,
            int flowIdThreshold,
            ICytaLin logger,
            bool isDebug = false)
        {
            Guard.ThrowIfNull(localTelemetryService, nameof(localTelemetryService));
            Guard.ThrowIfNull(remoteTelemetryService, nameof(remoteTelemetryService));
            Guard.ThrowIfNull(localRegistrationService, nameof(localRegistrationService));
            Guard.ThrowIfNegative(flowIdThreshold, nameof(flowIdThreshold));

            _localTelemetryService = localTelemetryService;
            _remoteTelemetryService = remoteTelemetryService;
            _localRegistrationService = localRegistrationService;
            // _flowIdThreshold is static, so this assignment changes the threshold for every
            // TelemetryManager instance, not only this one.
            _flowIdThreshold = flowIdThreshold;

            _logger = logger;
            _isDebug = isDebug;

            // A uuid is ensured once at construction. The user's AbUserId is reused when it is
            // already a uuid; otherwise a new Guid is created and written to the registered user.
            // With no registered user, the new Guid is kept only in local telemetry.
            if (string.IsNullOrWhiteSpace(_localTelemetryService.GetUuid()))
            {
                var user = _localRegistrationService.GetLocalUser();
                _localTelemetryService.SetUuid(TelemetryHelper.IsUuid(user?.AbUserId)
                    ? user?.AbUserId
                    : SaveToRegistry(user, Guid.NewGuid()).ToString());
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Sends a TelemetryDataPointBase object.
        /// </summary>
        /// <param name="pointBase">The telemetry data point base to send.</param>
        /// <returns>Provides the result of the send operation.</returns>
        public async Task<TelemetrySendStatus> SendTelemetryDataPointAsync(TelemetryDataPointBase pointBase, CancellationToken cancellationToken)
        {
            Guard.ThrowIfNull(pointBase, nameof(pointBase));
            ValidateTelemetryDataPoint(pointBase, "Could not send data point. Wrong base class.");

            // Flow id is checked before retry-after, so a sampled-out install reports
            // BlockedByFlowId even during a retry window.
            if (_localTelemetryService.TelemetryCallBlockedByFlowId(_flowIdThreshold))
                return TelemetrySendStatus.BlockedByFlowId;

            if (_localTelemetryService.TelemetryCallBlockedByRetryAfterHeader())
                return TelemetrySendStatus.TooManyRequests;

            // A UserId set by the caller is kept. Otherwise the Base64-encoded email is preferred,
            // and GetUserId is used only when that result is blank.
            if (string.IsNullOrWhiteSpace(pointBase.UserId))
            {
                pointBase.UserId = GetUserEmail();
            }
            if (string.IsNullOrWhiteSpace(pointBase.UserId))
            {
                pointBase.UserId = GetUserId();
            }

            var response = await _remoteTelemetryService.SendSingleTelemetryAsync(pointBase, _localTelemetryService.GetUuid(), cancellationToken);

            // The server's retry time is stored so that later sends can be held back by the
            // retry-after check above.
            if (response.RetryAfterDateTime != null)
                _localTelemetryService.SetRetryAfterDateTime(response.RetryAfterDateTime.Value);
            
            return response.TelemetrySendStatus;
        }
        /// <summary>
        /// Sends a TelemetryDataPointBase object.
        /// </summary>
        /// <param name="pointBase">The telemetry data point base to send.</param>
        /// <returns>Provides the result of the send operation.</returns>
        public TelemetrySendStatus SendTelemetryDataPoint(TelemetryDataPointBase pointBase)
        {
            Guard.ThrowIfNull(pointBase, nameof(pointBase));
            ValidateTelemetryDataPoint(pointBase, "Could not send data point. Wrong base class.");

            // Same order of checks and same user id rules as the async overload.
            if (_localTelemetryService.TelemetryCallBlockedByFlowId(_flowIdThreshold))
                return TelemetrySendStatus.BlockedByFlowId;

            if (_localTelemetryService.TelemetryCallBlockedByRetryAfterHeader())
                return TelemetrySendStatus.TooManyRequests;

            if (string.IsNullOrWhiteSpace(pointBase.UserId))
            {
                pointBase.UserId = GetUserEmail();
            }
            if (string.IsNullOrWhiteSpace(pointBase.UserId))
            {
                pointBase.UserId = GetUserId();
            }

            var response = _remoteTelemetryService.SendSingleTelemetry(pointBase, _localTelemetryService.GetUuid());

            if(response.RetryAfterDateTime!=null)
                _localTelemetryService.SetRetryAfterDateTime(response.RetryAfterDateTime.Value);
            
            return response.TelemetrySendStatus;
        }

        /// <summary>
        /// Adds data points locally.
        /// </summary>
        /// <param name="pointBase">The telemetry data point base to add.</param>
        public void AddLocalTelemetryDataPoint(TelemetryDataPointBase pointBase)
        {
            Guard.ThrowIfNull(pointBase, nameof(pointBase));
            ValidateTelemetryDataPoint(pointBase, "Could not add data point to local container. Wrong base class.");

            // The user id is filled the same way as for direct sends, so stored events already
            // carry it when they are uploaded later.
            if (string.IsNullOrWhiteSpace(pointBase.UserId))
            {
                pointBase.UserId = GetUserEmail();
            }
            if (string.IsNullOrWhiteSpace(pointBase.UserId))
            {
                pointBase.UserId = GetUserId();
            }

            _localTelemetryService.AddTelemetryData(pointBase);
        }

        /// <summary>
        /// Sends local data points.
        /// </summary>
        /// <returns>Provides the result of the send operation.</returns>
        public async Task<TelemetrySendStatus> SendLocalTelemetryAsync(CancellationToken cancellationToken)
        {
            var telemetryContainer = _localTelemetryService.GetTelemetryContainer();

            var checkTelemetryResult = CheckLocalTelemetryRequest(telemetryContainer);
            if (checkTelemetryResult != TelemetrySendStatus.Ok)
                return checkTelemetryResult;

            var response = await _remoteTelemetryService.SendLocalTelemetryDataAsync(telemetryContainer.LocalTelemetryEventData, telemetryContainer.Uuid, cancellationToken);

            return PostProcessingResponse(response);
        }
        /// <summary>
        /// Sends local data points.
        /// </summary>
       /// <returns>Provides the result of the send operation.</returns>
        public TelemetrySendStatus SendLocalTelemetry(bool force = false)
        {
            var telemetryContainer = _localTelemetryService.GetTelemetryContainer();

            var checkTelemetryResult = CheckLocalTelemetryRequest(telemetryContainer);
            if (checkTelemetryResult != TelemetrySendStatus.Ok)
            {
                // force skips only the next-upload-date block; NoData and BlockedByFlowId are
                // returned as usual.
                if(!force || checkTelemetryResult!= TelemetrySendStatus.BlockedByNextUploadDateTime)
                    return checkTelemetryResult;
            }

            var response = _remoteTelemetryService.SendLocalTelemetryData(telemetryContainer.LocalTelemetryEventData, telemetryContainer.Uuid);

            return PostProcessingResponse(response);
        }

        private TelemetrySendStatus CheckLocalTelemetryRequest(LocalTelemetryContainer telemetryContainer)
        {

            // This is checked first, so an empty store reports NoData even when blocked by flow
            // id. A null list is not caught here, since null?.Count == 0 evaluates to false.
            if (telemetryContainer.LocalTelemetryEventData?.Count == 0)
                return TelemetrySendStatus.NoData;

            if (_localTelemetryService.TelemetryCallBlockedByFlowId(_flowIdThreshold))
                return TelemetrySendStatus.BlockedByFlowId;

            if (_localTelemetryService.TelemetryCallBlockedByNextUploadDateTime())
                return TelemetrySendStatus.BlockedByNextUploadDateTime;

            return TelemetrySendStatus.Ok;
        }

        private TelemetrySendStatus PostProcessingResponse(TelemetrySendResponse response)
        {
            // The stored batch is dropped on Ok and also on InternalServerError. Every other
            // status keeps it for the next attempt.
            if (response.TelemetrySendStatus == TelemetrySendStatus.InternalServerError || response.TelemetrySendStatus == TelemetrySendStatus.Ok)
                _localTelemetryService.ClearTelemetryContainerData();
            
            // Every response moves the next upload date, to the server's retry time if given and
            // otherwise two days ahead. For example, a reply at 10:00 Monday without a retry time
            // holds timer uploads until 10:00 Wednesday, about 192 ticks of the 15-minute timer.
            _localTelemetryService.SetNextLocalUploadDateTime(response.RetryAfterDateTime ?? DateTime.Now.AddDays(2));

            return response.TelemetrySendStatus;
        }

        /// <summary>
        /// Resets the telemetry container.
        /// </summary>
        public void ResetLocalTelemetry()
        {
            // After a reset the uuid may be gone, so it is recreated with the same rules as in the
            // constructor.
            _localTelemetryService.ResetTelemetryContainer();
            if (string.IsNullOrWhiteSpace(_localTelemetryService.GetUuid()))
            {
                var user = _localRegistrationService.GetLocalUser();
                _localTelemetryService.SetUuid(TelemetryHelper.IsUuid(user?.AbUserId)
                    ? user?.AbUserId
                    : SaveToRegistry(user, Guid.NewGuid()).ToString());
            }
        }

        /// <summary>
        /// Attempts to save the provided user id to the registration.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="guid"></param>
        private Guid SaveToRegistry(PrinoTia.Model.Models.User user, Guid guid)
        {
            // The registration is updated only when a user exists. The guid is returned either way
            // so the caller can still store it in local telemetry.
            if (user != null)
            {
                user.AbUserId = guid.ToString();
                _localRegistrationService?.SetLocalUser(user);
            }

            return guid;
        }

        public int GetTelemetryEntryCount()
        {
            var telemetryContainer = _localTelemetryService.GetTelemetryContainer();
            // A missing list counts as zero entries.
            if(telemetryContainer.LocalTelemetryEventData!=null)
                return telemetryContainer.LocalTelemetryEventData.Count;

            return 0;
        }

        /// <summary>
        /// Gets the user object.
        /// </summary>
        /// <returns></returns>
        public PrinoTia.Model.Models.User GetUser()
        {
            return _localRegistrationService.GetLocalUser();
        }

        /// <summary>
        /// Gets the user id.
        /// </summary>
        /// <returns></returns>
        public string GetUserId()
        {
            var user = GetUser();

            // A customer id or any other non-uuid value is sent Base64-encoded; a uuid is sent
            // unchanged. With nobody registered there is no id (null).
            if (!TelemetryHelper.IsUuid(user?.AbUserId))
                return StringHelper.Base64Encode(user?.AbUserId);

            return user.AbUserId;
        }

        public string GetUserEmail()
        {
            return StringHelper.Base64Encode(GetUser()?.Email);
        }
        /// <summary>
        /// Sets the given Id into the User object
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        public void SetUserId(string id, UserIdType type)
        {
            Guard.ThrowIfNullOrWhitespace(id, nameof(id));

            var user = GetUser();
            // Without a registered user, a new User is created and saved below, so this call can
            // create the registration record.
            if (user == null)
            {
                _logger.Error("User object is null.");
                user = new PrinoTia.Model.Models.User();
            }

            var currentIdType = TelemetryHelper.GetUserIdType(user);
            switch (type)
            {
                case UserIdType.Uuid:
                    // A uuid is written only when the current id is already a uuid. Otherwise this
                    // case changes nothing, though the user is still saved below. An invalid uuid
                    // throws only in the first situation.
                    if (currentIdType != UserIdType.Uuid)
                        break;
                    if (!TelemetryHelper.IsUuid(id))
                        throw new ArgumentException("Provided user id must be of type '" + type + "'");

                    user.AbUserId = id;
                    break;
                case UserIdType.Email:
                    user.Email = id;
                    break;
                // Overwrites AbUserId without a format check; RestoreUuid reverses this.
                case UserIdType.CustomerId:
                    user.AbUserId = id;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            _localRegistrationService.SetLocalUser(user);
        }

        /// <summary>
        /// Copies the uuid held by local telemetry into the registered user's AbUserId; with nobody
        /// registered a new user record is made, as SetUserId does.
        /// </summary>
        public void RestoreUuid()
        {
            var uuid = _localTelemetryService.GetUuid();
            var user = GetUser() ?? new PrinoTia.Model.Models.User();
            user.AbUserId = uuid;

            _localRegistrationService.SetLocalUser(user);
        }


        /// <summary>
        /// Sets the flow id threshold.
        /// </summary>
        /// <param name="threshold">The threshold to be set.</param>
        public void SetFlowIdThreshold(int threshold)
        {
            // Accepts 0 to 100. Because the field is static, the new value applies to all
            // instances.
            Guard.ThrowIfOutOfBounds(threshold, 0, 100, nameof(threshold));
            _flowIdThreshold = threshold;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Validates a data point base object.
        /// </summary>
        /// <param name="pointBase"></param>
        /// <param name="errorMessage"></param>
        private void ValidateTelemetryDataPoint(
            TelemetryDataPointBase pointBase,
            string errorMessage = "Could not send data point. Wrong base class.")
        {
            // Only event data points get field checks: category and action must not be blank. Any
            // other type is logged with errorMessage.
            if (pointBase is TelemetryEventDataPoint telemetryEventDataPoint)
            {
                Guard.ThrowIfNullOrWhitespace(telemetryEventDataPoint.EventCategory, nameof(telemetryEventDataPoint.EventCategory));
                Guard.ThrowIfNullOrWhitespace(telemetryEventDataPoint.EventAction, nameof(telemetryEventDataPoint.EventAction));
                Guard.ThrowIfZeroOrLess(telemetryEventDataPoint.AppId, nameof(telemetryEventDataPoint.AppId));
            }
            else
            {
                _logger.Error(errorMessage);
                Guard.ThrowIfNull(pointBase, nameof(pointBase));
            }
        }

        #endregion
    }
}
