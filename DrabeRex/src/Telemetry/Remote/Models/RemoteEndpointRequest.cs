/*
 * Describes one call to the remote endpoint: a route, then either form values or a JSON payload,
 * and an optional access token.
 */
using System.Collections.Generic;
using DrabeRex.Model.Telemetry.Local.Models;

namespace DrabeRex.Model.Telemetry.Remote.Models
{
    public class RemoteEndpointRequest
    {
        public string Route { get; }
        public string AccessToken { get; }
        public Dictionary<string, string> Values { get; }
        public List<LocalTelemetryEventData> Payload { get; }
        
        /// <summary>
        /// RemoteTelemetryEndpoint sends Values as form fields when they are non-null and uses
        /// Payload only when Values is null. With neither set, its hash guard throws.
        /// </summary>
        public RemoteEndpointRequest(string route, Dictionary<string, string> values, List<LocalTelemetryEventData> payload = null, string accessToken = null)
        {
            Route = route;
            Values = values;
            Payload = payload;
            AccessToken = accessToken;
        }
    }
}
