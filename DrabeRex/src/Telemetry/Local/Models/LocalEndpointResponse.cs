using RestSharp;

using System.Collections.Generic;

namespace DrabeRex.Model.Telemetry.Local.Models {
    /// <summary>
    /// Holds the status code, meta, data and headers of one response as given.
    /// </summary>
    public class LocalEndpointResponse {
        public int ResponseCode { get; private set; }

        public string Meta { get; private set; }

        public string Data { get; private set; }

        public IList<Parameter> Headers { get; private set; }

        #region constructors

        public LocalEndpointResponse(int responseCode, string meta, string data, IList<Parameter> headers) {
            ResponseCode = responseCode;
            Meta = meta;
            Data = data;
            Headers = headers;
        }

        #endregion constructors
    }
}
