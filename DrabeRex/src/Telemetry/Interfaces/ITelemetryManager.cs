using PrinoTia.Model.Models;

using DrabeRex.Model.Telemetry.Enums;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote.Enums;

using System.Threading;
using System.Threading.Tasks;

namespace DrabeRex.Model.Telemetry.Interfaces {
    /// <summary>
    /// Entry point that apps use to store telemetry locally and send it.
    /// </summary>
    public interface ITelemetryManager {
        Task<TelemetrySendStatus> SendTelemetryDataPointAsync(TelemetryDataPointBase pointBase, CancellationToken cancellationToken);

        /// <summary>
        /// this call will block the current thread until a network request is received back from Remote
        /// </summary>
        /// <param name="pointBase">the telemetry <see cref="TelemetryDataPointBase"/>, that should be send to the telemetry backend</param>
        /// <returns>the <see cref="TelemetrySendStatus"/></returns>
        TelemetrySendStatus SendTelemetryDataPoint(TelemetryDataPointBase pointBase);

        /// <summary>
        /// This call can be used if you want to store a <see cref="TelemetryDataPointBase"/> and send it manually with a additional call <see cref="SendLocalTelemetry(bool)"/>
        /// </summary>
        /// <param name="pointBase">the telemetry <see cref="TelemetryDataPointBase"/>, that should be send to the telemetry backend</param>
        void AddLocalTelemetryDataPoint(TelemetryDataPointBase pointBase);

        /// <summary>
        /// Sends all stored telemetry data asyncronously to the telemetry backend
        /// </summary>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <returns>the <see cref="TelemetrySendStatus"/></returns>
        Task<TelemetrySendStatus> SendLocalTelemetryAsync(CancellationToken cancellationToken);

        /// <summary>
        /// This call will block the current thread until a network request is received back from Remote
        /// Sends all stored telemetry data to the telemetry backend
        /// </summary>
        /// <param name="force">Set this to true, if the telemetry data should be send even though there was an issue during the last upload (blockedByNextUploadDateTime)</param>
        /// <returns>the <see cref="TelemetrySendStatus"/></returns>
        TelemetrySendStatus SendLocalTelemetry(bool force = false);

        /// <summary>
        /// Deletes stored data and starts a new container with a new flow id.
        /// </summary>
        void ResetLocalTelemetry();

        int GetTelemetryEntryCount();

        /// <summary>
        /// Returns the user currently use by the telemetry flow
        /// </summary>
        User GetUser();

        /// <summary>
        /// Returns the user id currently use by the telemetry flow
        /// </summary>
        string GetUserId();

        /// <summary>
        /// Returns the user email currenlty used by the telemetry flow
        /// </summary>
        string GetUserEmail();

        /// <summary>
        /// Sets the user id used by the telemetry flow
        /// </summary>
        /// <param name="id">The id</param>
        /// <param name="type">The <see cref="UserIdType"/> of the passed id</param>
        void SetUserId(string id, UserIdType type);

        /// <summary>
        /// Resets the user id used by the telemetry flow to its defualt value
        /// </summary>
        void RestoreUuid();

        /// <summary>
        /// Containers whose flow id is above this value are blocked from uploading.
        /// </summary>
        void SetFlowIdThreshold(int threshold);
    }
}
