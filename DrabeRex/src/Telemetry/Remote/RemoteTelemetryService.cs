/*
 * Posts telemetry to the /telemetries route and maps each reply to a TelemetrySendResponse. A
 * single event point is validated, flattened by BuildEventParameters into form fields and sent. A
 * list of stored local events is stamped with the caller's uuid and sent as a JSON payload. Every
 * reply goes through ParseTelemetryStatus, which maps the HTTP code to a status and reads any
 * Retry-After header using the endpoint's Delay. Each sync method matches its async twin step for
 * step, so a change to one belongs in both.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using CytaLin.Commons.Interfaces;
using DrabeRex.Model.Helper;
using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote.Enums;
using DrabeRex.Model.Telemetry.Remote.Interfaces;
using DrabeRex.Model.Telemetry.Remote.Models;

namespace DrabeRex.Model.Telemetry.Remote
{
    public class RemoteTelemetryService : IRemoteTelemetryService
    {
        private readonly IRemoteTelemetryEndpoint _remoteTelemetryEndpoint;
        /// <summary>
        /// The logger is used only when reading a Retry-After header.
        /// </summary>
        private readonly ICytaLin _logger;
        
        private readonly string _routeTelemetry = "/telemetries";

        public RemoteTelemetryService(IRemoteTelemetryEndpoint remoteTelemetryEndpoint, ICytaLin logger)
        {
            _remoteTelemetryEndpoint = remoteTelemetryEndpoint;
            _logger = logger;
        }

        public async Task<TelemetrySendResponse> SendSingleTelemetryAsync(TelemetryDataPointBase pointBase, string uuid, CancellationToken cancellationToken)
        {
            // A null point throws. A non-null point of any other class returns
            // UnknownDataPointClass without sending a request.
            Guard.ThrowIfNull(pointBase, nameof(pointBase));
            
            switch (pointBase)
            {
                case TelemetryEventDataPoint point:
                {
                    // Category and action must be non-blank and AppId must be positive, because
                    // these fields are always sent.
                    Guard.ThrowIfNullOrWhitespace(point.EventCategory, nameof(point.EventCategory));
                    Guard.ThrowIfNullOrWhitespace(point.EventAction, nameof(point.EventAction));
                    Guard.ThrowIfZeroOrLess(point.AppId, nameof(point.AppId));

                    var parameters = BuildEventParameters(point, uuid);
                    var request = new RemoteEndpointRequest(_routeTelemetry, parameters);
                    var response = await _remoteTelemetryEndpoint.RequestAsync(request, RemoteRequestType.Post, cancellationToken);
                    
                    return ParseTelemetryStatus(response);
                }
                default:
                    return new TelemetrySendResponse(TelemetrySendStatus.UnknownDataPointClass);
            }
        }
        
        /// <summary>
        /// Same steps as SendSingleTelemetryAsync, but it blocks on Request and takes no
        /// cancellation token.
        /// </summary>
        public TelemetrySendResponse SendSingleTelemetry(TelemetryDataPointBase pointBase, string uuid)
        {
            Guard.ThrowIfNull(pointBase, nameof(pointBase));

            switch (pointBase)
            {
                case TelemetryEventDataPoint point:
                {
                    Guard.ThrowIfNullOrWhitespace(point.EventCategory, nameof(point.EventCategory));
                    Guard.ThrowIfNullOrWhitespace(point.EventAction, nameof(point.EventAction));
                    Guard.ThrowIfZeroOrLess(point.AppId, nameof(point.AppId));

                    var parameters = BuildEventParameters(point, uuid);
                    var request = new RemoteEndpointRequest(_routeTelemetry, parameters);
                    var response = _remoteTelemetryEndpoint.Request(request, RemoteRequestType.Post);
                    
                    return ParseTelemetryStatus(response);
                }
                default:
                    return new TelemetrySendResponse(TelemetrySendStatus.UnknownDataPointClass);
            }
        }
        
        /// <summary>
        /// The keys added here become both the form fields and the hashed text. telemetry_type,
        /// event_category, event_action, app_id and event_non_interaction are always present, and
        /// each other key is added only when its value is non-null.
        /// </summary>
        private static Dictionary<string, string> BuildEventParameters(TelemetryEventDataPoint point, string uuid)
        {
            var parameters = new Dictionary<string, string>();
            parameters.Add("telemetry_type", point.TelemetryType.ToString());
            parameters.Add("event_category", point.EventCategory);
            parameters.Add("event_action", point.EventAction);
            parameters.Add("app_id", point.AppId.ToString());
            if (point.EventLabel != null)
                parameters.Add("event_label", point.EventLabel);
            // Values whose magnitude is 0.01 or less are left out. For example, 0.005 is omitted,
            // while 0.02 and -0.5 are sent with an invariant-culture "." decimal point.
            if (System.Math.Abs(point.EventValue) > 0.01)
                parameters.Add("event_value", point.EventValue.ToString(CultureInfo.InvariantCulture));
            if (point.EventDate != null)
                parameters.Add("event_date", point.EventDate);
            if (point.AppVersion != null)
                parameters.Add("app_version", point.AppVersion);
            if (point.AppPromoTag != null)
                parameters.Add("app_promo_tag", point.AppPromoTag);
            if (point.AppPurpose != null)
                parameters.Add("app_purpose", point.AppPurpose);
            if (point.UserId != null)
                parameters.Add("u_id", point.UserId);
            if (uuid != null)
                parameters.Add("u_uuid", uuid);
            // bool.ToString gives "True" or "False", with a capital first letter.
            parameters.Add("event_non_interaction", point.EventNonInteraction.ToString());
            
            return parameters;
        }
        
        private TelemetrySendResponse ParseTelemetryStatus(RemoteEndpointResponse response)
        {
            DateTime? retryAfterDateTime = null;
            if (TelemetryHelper.RetryAfterHeaderExists(response.Headers))
            {
                // This requires the injected endpoint to be a RemoteTelemetryEndpoint. Any other
                // implementation throws InvalidCastException here, but only when a Retry-After
                // header is present.
                retryAfterDateTime = TelemetryHelper.GetRetryAfterHeaderValue(response.Headers, ((RemoteTelemetryEndpoint)_remoteTelemetryEndpoint).Delay, _logger);
            }

            TelemetrySendStatus status;
            // Only 201 counts as Ok. For example, 200 or 204 fall to the default case, and the
            // Retry-After time is kept whatever the status is.
            switch (response.ResponseCode)
            {
                // Success Flow
                case 201:
                {
                    status = TelemetrySendStatus.Ok;
                    break;
                }
                case 400:
                {
                    status = TelemetrySendStatus.InvalidInformation;
                    break;
                }
                case 403:
                {
                    status = TelemetrySendStatus.InvalidAccess;
                    break;
                }
                case 429:
                {
                    // 429 is returned if client sends too many requests in small amount of time
                    status = TelemetrySendStatus.TooManyRequests;
                    break;
                }
                case 500:
                {
                    // 500 error returned if internal server error occurs
                    status = TelemetrySendStatus.InternalServerError;
                    break;
                }
                // 503 error usually being returned if server maintenance is active
                case 503:
                {
                    status = TelemetrySendStatus.ServerMaintenance;
                    break;
                }
                default:
                    status = TelemetrySendStatus.GeneralServerError;
                    break;
            }
            return new TelemetrySendResponse(status, retryAfterDateTime);
        }

        /// <summary>
        /// Overwrites UserUuid on the caller's own items, even when uuid is null. An empty list is
        /// still posted as an empty JSON array.
        /// </summary>
        public TelemetrySendResponse SendLocalTelemetryData(List<LocalTelemetryEventData> localTelemetryEventData, string uuid)
        {
            Guard.ThrowIfNull(localTelemetryEventData, nameof(localTelemetryEventData));

            foreach (var telemetryEventData in localTelemetryEventData)
            {
                telemetryEventData.UserUuid = uuid;
            }

            // Values is null, so the endpoint sends and hashes the list as a JSON body.
            var request = new RemoteEndpointRequest(_routeTelemetry, null, localTelemetryEventData);
            var response = _remoteTelemetryEndpoint.Request(request, RemoteRequestType.Post);
            return ParseTelemetryStatus(response);
        }

        public async Task<TelemetrySendResponse> SendLocalTelemetryDataAsync(List<LocalTelemetryEventData> localTelemetryEventData, string uuid, CancellationToken cancellationToken)
        {
            Guard.ThrowIfNull(localTelemetryEventData, nameof(localTelemetryEventData));
            foreach (var telemetryEventData in localTelemetryEventData)
            {
                telemetryEventData.UserUuid = uuid;
            }

            var request = new RemoteEndpointRequest(_routeTelemetry, null, localTelemetryEventData);
            // Same steps as SendLocalTelemetryData, awaited and cancellable.
            var response = await _remoteTelemetryEndpoint.RequestAsync(request, RemoteRequestType.Post, cancellationToken);
            return ParseTelemetryStatus(response);
        }
    }
}
