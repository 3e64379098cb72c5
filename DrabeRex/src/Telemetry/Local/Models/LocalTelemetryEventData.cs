using DrabeRex.Model.Helper;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeRex.Model.Telemetry.Local.Models {
    /// <summary>
    /// Events for one app and user key, with JSON names matching the field names in the stored
    /// data.
    /// </summary>
    public class LocalTelemetryEventData {
        [JsonProperty(PropertyName = "events")]
        public List<LocalTelemetryEvent> Events { get; private set; }

        [JsonProperty(PropertyName = "appId")]
        public int AppId { get; private set; }

        [JsonProperty(PropertyName = "appPromoTag")]
        public string AppPromoTag { get; private set; }

        [JsonProperty(PropertyName = "appVersion")]
        public string AppVersion { get; private set; }

        [JsonProperty(PropertyName = "appPurpose")]
        public string AppPurpose { get; private set; }

        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; private set; }

        [JsonProperty(PropertyName = "userUuid")]
        public string UserUuid { get; set; }

        #region constructors

        /// <summary>
        /// Used when loading stored data; Events stays null if the stored data has no "events" key.
        /// </summary>
        public LocalTelemetryEventData() {
        }

        public LocalTelemetryEventData(int appId, string appPromoTag, string appVersion, string appPurpose, string userId, string userUuid = null) {
            Events = new List<LocalTelemetryEvent>();

            AppId = appId;
            AppPromoTag = appPromoTag;
            AppPurpose = appPurpose;
            AppVersion = appVersion;
            UserId = userId;
            UserUuid = userUuid;
        }

        #endregion constructors

        public void AddEvent(LocalTelemetryEvent telemetryEvent) {
            Guard.ThrowIfNull(telemetryEvent, nameof(telemetryEvent));

            Events.Add(telemetryEvent);
        }

        /// <summary>
        /// Value 0 and a null label, date and flag are the defaults used when an event is built.
        /// </summary>
        public void AddEvent(string category, string action, string label = null, double value = 0, string date = null, bool nonInteraction = false) {
            var eventData = new LocalTelemetryEvent(category, action, label, value, date, nonInteraction);
            Events.Add(eventData);
        }

        public void RemoveEvent(string category, string action, string label = null, double value = 0, string date = null, bool nonInteraction = false) {
            // Values count as equal within 0.001. Only the first match is removed; if nothing
            // matches, Remove(null) does nothing.
            var eventData = Events.FirstOrDefault(x => x.Category == category && x.Action == action && x.Label == label && Math.Abs(x.Value - value) < 0.001 && x.Date == date && x.NonInteraction == nonInteraction);
            Events.Remove(eventData);
        }
    }

    public class LocalTelemetryEvent {
        [JsonProperty(PropertyName = "category"), JsonRequired]
        public string Category { get; set; }

        [JsonProperty(PropertyName = "action"), JsonRequired]
        public string Action { get; set; }

        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        [JsonProperty(PropertyName = "value")]
        public double Value { get; set; }

        [JsonProperty(PropertyName = "date")]
        public string Date { get; set; }

        [JsonProperty(PropertyName = "nonInteraction")]
        public bool NonInteraction { get; set; }

        #region constructors

        public LocalTelemetryEvent() {
        }

        public LocalTelemetryEvent(string category, string action, string label = null, double value = 0, string date = null, bool nonInteraction = false) {
            Category = category;
            Action = action;

            Label = label;
            Value = value;
            Date = date;
            NonInteraction = nonInteraction;
        }

        #endregion constructors
    }
}
