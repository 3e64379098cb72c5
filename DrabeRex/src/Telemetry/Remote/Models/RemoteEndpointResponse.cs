/*
 * Holds the outcome of a remote call: the numeric HTTP status, the meta and data sections as JSON
 * strings, and the response headers.
 */
using System.Collections.Generic;
using RestSharp;

namespace DrabeRex.Model.Telemetry.Remote.Models
{
    public class RemoteEndpointResponse
    {
        public int ResponseCode { get; private set; }
        public string Meta { get; private set; }
        public string Data { get; private set; }
        public IList<Parameter> Headers { get; private set; }
        
        /// <summary>
        /// Meta and Data are empty strings when the body is empty, is not a JSON object, or the
        /// section serializes to an empty array.
        /// </summary>
        public RemoteEndpointResponse(int responseCode, string meta, string data, IList<Parameter> headers)
        {
            ResponseCode = responseCode;
            Meta = meta;
            Data = data;
            Headers = headers;
        }
    }
}
