using DrabeRex.Model.Telemetry.Enums;

using Newtonsoft.Json;

namespace DrabeRex.Model.Telemetry.Model {
    /// <summary>
    /// Fields shared by all data points; the telemetry type must be present when JSON is loaded.
    /// </summary>
    public abstract class TelemetryDataPointBase {
        [JsonProperty(PropertyName = "telemetryType"), JsonRequired]
        public TelemetryType TelemetryType { get; set; }

        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }
    }
}
