using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;

using System;

namespace DrabeRex.Model.Telemetry.Local.Interfaces {
    /// <summary>
    /// Every getter creates and stores a container when none exists.
    /// </summary>
    public interface ILocalTelemetryService {
        void AddTelemetryData(TelemetryDataPointBase telemetryDataPointBase);

        LocalTelemetryContainer GetTelemetryContainer();

        void ClearTelemetryContainerData();

        void ResetTelemetryContainer();

        void SetRetryAfterDateTime(DateTime dateTime);

        void SetNextLocalUploadDateTime(DateTime dateTime);

        bool TelemetryCallBlockedByRetryAfterHeader();

        bool TelemetryCallBlockedByNextUploadDateTime();

        /// <summary>
        /// Returns true when the stored flow id is greater than the threshold.
        /// </summary>
        bool TelemetryCallBlockedByFlowId(int threshold);

        void SetUuid(string uuid);

        string GetUuid();
    }
}
