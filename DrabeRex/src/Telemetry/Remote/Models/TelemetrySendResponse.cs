/*
 * Result of a telemetry send: the status mapped from the HTTP code, plus the retry time taken from
 * a Retry-After header when the reply had one.
 */
using System;
using DrabeRex.Model.Telemetry.Remote.Enums;

namespace DrabeRex.Model.Telemetry.Remote.Models
{
    public class TelemetrySendResponse
    {
        public TelemetrySendStatus TelemetrySendStatus { get; private set; }
        /// <summary>
        /// Unlike the status, the retry time has a public setter and can be changed after
        /// construction.
        /// </summary>
        public DateTime? RetryAfterDateTime { get; set; }

        public TelemetrySendResponse(TelemetrySendStatus status, DateTime? retryAfterDateTime = null)
        {
            TelemetrySendStatus = status;
            RetryAfterDateTime = retryAfterDateTime;
        }
    }
}
