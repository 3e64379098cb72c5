using DrabeRex.Model.Helper;
using DrabeRex.Model.Telemetry.Model;

using System;
using System.Collections.Generic;
using System.Linq;

namespace DrabeRex.Model.Telemetry.Local.Models {
    /// <summary>
    /// The stored state: event groups, flow id, uuid and the two upload time gates.
    /// </summary>
    public class LocalTelemetryContainer {
        private readonly object _lock = new object();

        public List<LocalTelemetryEventData> LocalTelemetryEventData { get; set; }
        public int FlowId { get; set; }
        public string Uuid { get; set; }
        public DateTime? RetryAfterDateTime { get; set; }
        public DateTime NextLocalUploadDateTime { get; set; }

        #region constructors

        public LocalTelemetryContainer() {
            LocalTelemetryEventData = new List<LocalTelemetryEventData>();
        }

        /// <summary>
        /// Only this constructor sets the upload date; the parameterless one, used when loading
        /// stored data, leaves it at DateTime.MinValue, which never blocks an upload.
        /// </summary>
        public LocalTelemetryContainer(int flowId) {
            LocalTelemetryEventData = new List<LocalTelemetryEventData>();
            FlowId = flowId;
            NextLocalUploadDateTime = DateTime.Now.AddDays(2);
        }

        #endregion constructors

        public void AddTelemetryDataPoint(TelemetryDataPointBase pointBase) {
            Guard.ThrowIfNull(pointBase, nameof(pointBase));

            lock (_lock) {
                // Only event data points are stored; other point types are ignored without an
                // error.
                switch (pointBase) {
                    case TelemetryEventDataPoint eventDataPoint:
                        // Events are grouped by app id, promo tag, version, purpose and user id;
                        // the first event for a new key creates its group.
                        var localEventData = GetExistingEventDataPoint(eventDataPoint.AppId, eventDataPoint.AppPromoTag, eventDataPoint.AppVersion, eventDataPoint.AppPurpose, eventDataPoint.UserId);

                        if (localEventData == null) {
                            localEventData = new LocalTelemetryEventData(eventDataPoint.AppId, eventDataPoint.AppPromoTag, eventDataPoint.AppVersion, eventDataPoint.AppPurpose, eventDataPoint.UserId);
                            localEventData.AddEvent(new LocalTelemetryEvent(eventDataPoint.EventCategory, eventDataPoint.EventAction, eventDataPoint.EventLabel, eventDataPoint.EventValue, eventDataPoint.EventDate, eventDataPoint.EventNonInteraction));

                            LocalTelemetryEventData.Add(localEventData);
                        } else {
                            localEventData.AddEvent(new LocalTelemetryEvent(eventDataPoint.EventCategory, eventDataPoint.EventAction, eventDataPoint.EventLabel, eventDataPoint.EventValue, eventDataPoint.EventDate, eventDataPoint.EventNonInteraction));
                        }
                        break;
                }
            }
        }

        #region remove data

        public void RemoveAllData() {
            lock (_lock) {
                LocalTelemetryEventData.Clear();
            }
        }

        public void RemoveData(TelemetryDataPointBase pointBase) {
            Guard.ThrowIfNull(pointBase, nameof(pointBase));

            lock (_lock) {
                switch (pointBase) {
                    case TelemetryEventDataPoint eventDataPoint:
                        var localEventData = GetExistingEventDataPoint(eventDataPoint.AppId, eventDataPoint.AppPromoTag, eventDataPoint.AppVersion, eventDataPoint.AppPurpose, eventDataPoint.UserId);

                        if (localEventData != null) {
                            LocalTelemetryEventData.Remove(localEventData);
                        }
                        break;
                }
            }
        }

        public void RemoveEvent(TelemetryEventDataPoint eventData, bool removeDataIfNoEvents = false) {
            Guard.ThrowIfNull(eventData, nameof(eventData));

            lock (_lock) {
                var localEventData = GetExistingEventDataPoint(eventData.AppId, eventData.AppPromoTag, eventData.AppVersion, eventData.AppPurpose, eventData.UserId);

                if (localEventData != null) {
                    localEventData.RemoveEvent(eventData.EventCategory, eventData.EventAction, eventData.EventLabel, eventData.EventValue, eventData.EventDate, eventData.EventNonInteraction);

                    // With the flag set, a group that has no events left is removed so that empty
                    // groups do not pile up.
                    if (removeDataIfNoEvents && localEventData.Events.Count == 0)
                        LocalTelemetryEventData.Remove(localEventData);
                }
            }
        }

        #endregion remove data

        #region get data

        /// <summary>
        /// Strings are compared with ==, so null and empty count as different keys.
        /// </summary>
        private LocalTelemetryEventData GetExistingEventDataPoint(int appId, string appPromoTag, string appVersion, string appPurpose, string userId) {
            return LocalTelemetryEventData.FirstOrDefault(x =>
                                                    x.AppId == appId &&
                                                    x.AppPromoTag == appPromoTag &&
                                                    x.AppVersion == appVersion &&
                                                    x.AppPurpose == appPurpose &&
                                                    x.UserId == userId);
        }

        #endregion get data

        public void SetNextLocalUploadDateTime(DateTime dateTime) {
            lock (_lock) {
                NextLocalUploadDateTime = dateTime;
            }
        }

        public void SetRetryAfter(DateTime dateTime) {
            lock (_lock) {
                RetryAfterDateTime = dateTime;
            }
        }
    }
}
