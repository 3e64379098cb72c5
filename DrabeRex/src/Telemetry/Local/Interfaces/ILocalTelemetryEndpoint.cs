using DrabeRex.Model.Telemetry.Local.Models;

namespace DrabeRex.Model.Telemetry.Local.Interfaces {
    /// <summary>
    /// Read may return null when nothing is stored.
    /// </summary>
    public interface ILocalTelemetryEndpoint {
        LocalTelemetryContainer Read();

        void Write(LocalTelemetryContainer data);

        void Delete();
    }
}
