using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;
using DrabeRex.Model.Telemetry.Remote.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DrabeRex.Model.Telemetry.Remote.Interfaces
{
    /// <summary>
    /// Interface for a service that sends telemetry data to a remote server.
    /// </summary>
    public interface IRemoteTelemetryService
    {
        /// <summary>
        /// Sends locally stored telemetry data to a remote server.
        /// This method is used to send a batch of telemetry data.
        /// </summary>
        /// <param name="localTelemetryEventData">The list of <see cref="LocalTelemetryEventData"/> to send.</param>
        /// <param name="uuid">App instance ID Id.</param>
        /// <returns>A <see cref="TelemetrySendResponse"/> indicating the success or failure of the operation.</returns>
        TelemetrySendResponse SendLocalTelemetryData(List<LocalTelemetryEventData> localTelemetryEventData, string uuid);

        /// <summary>
        /// Sends locally stored telemetry data to a remote server asynchronously.
        /// This method is used to send a batch of telemetry data.
        /// </summary>
        /// <param name="localTelemetryEventData">The list of <see cref="LocalTelemetryEventData"/> to send.</param>
        /// <param name="uuid">App instance ID Id.</param>
        /// <param name="cancellationToken">A cancellation token to observe while waiting for the task to complete.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains a <see cref="TelemetrySendResponse"/> indicating the success or failure of the operation.</returns>
        Task<TelemetrySendResponse> SendLocalTelemetryDataAsync(List<LocalTelemetryEventData> localTelemetryEventData, string uuid, CancellationToken cancellationToken);


        /// <summary>
        /// Sends a single telemetry data point directly to a remote server without local storage.
        /// This method is used for real-time sending of individual telemetry events.
        /// </summary>
        /// <param name="pointBase">The <see cref="TelemetryDataPointBase"/> to send.</param>
        /// <param name="uuid">App instance Id.</param>
        /// <returns>A <see cref="TelemetrySendResponse"/> indicating the success or failure of the operation.</returns>
        TelemetrySendResponse SendSingleTelemetry(TelemetryDataPointBase pointBase, string uuid);

        /// <summary>
        /// Sends a single telemetry data point directly to a remote server without local storage.
        /// This method is used for real-time sending of individual telemetry events.
        /// </summary>
        /// <param name="pointBase">The <see cref="TelemetryDataPointBase"/> to send.</param>
        /// <param name="uuid">App instance Id.</param>
        /// <param name="cancellationToken">A cancellation token to observe while waiting for the task to complete.</param>
        /// <returns>A task representing the asynchronous operation. The task result contains a <see cref="TelemetrySendResponse"/> indicating the success or failure of the operation.</returns>
        Task<TelemetrySendResponse> SendSingleTelemetryAsync(TelemetryDataPointBase pointBase, string uuid, CancellationToken cancellationToken);
    }
}
