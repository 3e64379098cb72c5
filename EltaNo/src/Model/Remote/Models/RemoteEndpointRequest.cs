using System.Collections.Generic;

namespace EltaNo.Model.Remote.Models
{
    /// <summary>
    /// Route is relative to the endpoint host; Values travel as query parameters.
    /// </summary>
    public class RemoteEndpointRequest
    {
        public string Route { get; }
        public Dictionary<string, string> Values { get; }

        public RemoteEndpointRequest(string route, Dictionary<string, string> values)
        {
            Route = route;
            Values = values;
        }
    }
}
