using EltaNo.Model.Remote.Models;

namespace EltaNo.Model.Remote.Interfaces
{
    public interface IRemoteUpdateEndpoint
    {
        RemoteEndpointResponse Request(RemoteEndpointRequest request);
    }
}
