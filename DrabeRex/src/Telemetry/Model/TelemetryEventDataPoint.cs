using DrabeRex.Model.Helper;
using DrabeRex.Model.Telemetry.Enums;

using Newtonsoft.Json;

using System;

namespace DrabeRex.Model.Telemetry.Model {
    /// <summary>
    /// One usage event for one app and user.
    /// </summary>
    public class TelemetryEventDataPoint : TelemetryDataPointBase {
        #region Properties

        [JsonProperty(PropertyName = "eventCategory"), JsonRequired]
        public string EventCategory { get; set; }

        [JsonProperty(PropertyName = "eventAction"), JsonRequired]
        public string EventAction { get; set; }

        [JsonProperty(PropertyName = "appId"), JsonRequired]
        public int AppId { get; set; }

        [JsonProperty(PropertyName = "eventLabel")]
        public string EventLabel { get; set; }

        [JsonProperty(PropertyName = "eventValue")]
        public double EventValue { get; set; }

        [JsonProperty(PropertyName = "eventDate")]
        public string EventDate { get; set; }

        [JsonProperty(PropertyName = "appVersion")]
        public string AppVersion { get; set; }

        [JsonProperty(PropertyName = "appPromoTag")]
        public string AppPromoTag { get; set; }

        [JsonProperty(PropertyName = "appPurpose")]
        public string AppPurpose { get; set; }

        [JsonProperty(PropertyName = "eventNonInteraction")]
        public bool EventNonInteraction { get; set; }

        /// <summary>
        /// Has no JSON attribute, so it is serialized, but it can only be set from inside this
        /// assembly.
        /// </summary>
        public string UserEmail { get; internal set; }

        #endregion Properties

        #region Constructors

        public TelemetryEventDataPoint() {
            // EMPTY
        }

        public TelemetryEventDataPoint(TelemetryType telemetryType,
                                       string eventCategory, string eventAction, int appId,
                                       string eventLabel = null, double eventValue = 0, DateTime? eventDate = null,
                                       string appVersion = null, string appPromoTag = null, string appPurpose = null,
                                       string userId = null, bool eventNonInteraction = false) {
            TelemetryType = telemetryType;

            EventCategory = eventCategory;
            EventAction = eventAction;
            AppId = appId;
            EventLabel = eventLabel;
            EventValue = eventValue;

            // A missing date stays null rather than defaulting to now; otherwise it is stored as
            // local time with its offset, for example "2020-03-01T14:05:00+01:00".
            if (eventDate.HasValue) {
                EventDate = TelemetryHelper.ConvertDateTimeToIso8601String(eventDate);
            }

            AppVersion = appVersion;
            AppPromoTag = appPromoTag;
            AppPurpose = appPurpose;

            UserId = userId;

            EventNonInteraction = eventNonInteraction;
        }

        public override bool Equals(object obj) {
            var data = obj as TelemetryEventDataPoint;

            if (data == null)
                return false;

            // Values count as equal within 0.001, so the hash code leaves the value out.
            return TelemetryType == data.TelemetryType && string.Equals(EventCategory, data.EventCategory) && string.Equals(EventAction, data.EventAction) && AppId == data.AppId && string.Equals(EventLabel, data.EventLabel)
                    && Math.Abs(EventValue - data.EventValue) < 0.001 && string.Equals(EventDate, data.EventDate) && string.Equals(AppVersion, data.AppVersion) && string.Equals(AppPromoTag, data.AppPromoTag)
                    && string.Equals(AppPurpose, data.AppPurpose) && string.Equals(UserId, data.UserId) && EventNonInteraction == data.EventNonInteraction;
        }

        public override int GetHashCode() {
            unchecked {
                var hashCode = (int)TelemetryType;
                hashCode = (hashCode * 397) ^ (EventCategory != null ? EventCategory.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (EventAction != null ? EventAction.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ AppId;
                hashCode = (hashCode * 397) ^ (EventLabel != null ? EventLabel.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (EventDate != null ? EventDate.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (AppVersion != null ? AppVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (AppPromoTag != null ? AppPromoTag.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (AppPurpose != null ? AppPurpose.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (UserId != null ? UserId.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ EventNonInteraction.GetHashCode();
                return hashCode;
            }
        }

        #endregion Constructors
    }
}
