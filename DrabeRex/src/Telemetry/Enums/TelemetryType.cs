namespace DrabeRex.Model.Telemetry.Enums {
    /// <summary>
    /// Event is currently the only data point type that is stored.
    /// </summary>
    public enum TelemetryType {
        Event
    }
}
