using DrabeRex.Model.Telemetry.Remote.Enums;
using DrabeRex.Model.Telemetry.Remote.Models;

using System.Threading;
using System.Threading.Tasks;

namespace DrabeRex.Model.Telemetry.Remote.Interfaces {
    /// <summary>
    /// Sends one request to the backend, either as a task or as a blocking call.
    /// </summary>
    public interface IRemoteTelemetryEndpoint {
        Task<RemoteEndpointResponse> RequestAsync(RemoteEndpointRequest request, RemoteRequestType remoteRequestType, CancellationToken cancellationToken);

        RemoteEndpointResponse Request(RemoteEndpointRequest request, RemoteRequestType remoteRequestType);
    }
}
