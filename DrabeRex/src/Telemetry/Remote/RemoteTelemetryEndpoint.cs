/*
 * Sends signed HTTP requests to a telemetry host through RestSharp and turns each reply into a
 * RemoteEndpointResponse. Request and RequestAsync share PrepareRequest, which builds a fresh
 * client and request and adds the token as a query parameter along with the version and type
 * headers. It then attaches either form values or a JSON payload and signs that text with an MD5
 * hash that includes a fixed suffix. PrepareResponse then extracts the meta and data sections from
 * the reply. Delay is never below 30000, and RemoteTelemetryService passes it along when it reads
 * a Retry-After header.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlbeLix;
using AlbeLix.Helper;
using DrabeRex.Model.Helper;
using DrabeRex.Model.Telemetry.Remote.Enums;
using DrabeRex.Model.Telemetry.Remote.Helper;
using DrabeRex.Model.Telemetry.Remote.Interfaces;
using DrabeRex.Model.Telemetry.Remote.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace DrabeRex.Model.Telemetry.Remote
{
    public class RemoteTelemetryEndpoint : IRemoteTelemetryEndpoint
    {
        private readonly string _host;
        private readonly string _token;
        /// <summary>
        /// This suffix is appended to the signed text before hashing, so the hash depends on it as
        /// well as on the request content.
        /// </summary>
        private readonly string _hashExtension = "TELEMETRY_HASH_SALT_PLACEHOLDER";
        private readonly int _defaultDelay = 30000;

        public int Delay { get; private set; }

        public RemoteTelemetryEndpoint(string host, string token, int delay = -1)
        {
            Guard.ThrowIfNullOrWhitespace(host, nameof(host));
            Guard.ThrowIfNullOrWhitespace(token, nameof(token));

            _host = host;
            _token = token;
            // Any value below 30000, including the default -1, becomes 30000. For example, 10000
            // becomes 30000 and 45000 stays 45000.
            Delay = delay < _defaultDelay ? _defaultDelay : delay;
        }

        public async Task<RemoteEndpointResponse> RequestAsync(RemoteEndpointRequest request,
            RemoteRequestType remoteRequestType, CancellationToken cancellationToken)
        {
            PrepareRequest(request, remoteRequestType, out var client, out var restRequest);
            // The cancellation token goes to ExecuteTaskAsync. The finished response is then
            // parsed the same way as in Request.
            return PrepareResponse(await client.ExecuteTaskAsync(restRequest, cancellationToken));
        }

        public RemoteEndpointResponse Request(RemoteEndpointRequest request,
            RemoteRequestType remoteRequestType)
        {
            PrepareRequest(request, remoteRequestType, out var client, out var restRequest);
            return PrepareResponse(client.Execute(restRequest));
        }

        private static RemoteEndpointResponse PrepareResponse(IRestResponse restResponse)
        {
            var meta = string.Empty;
            var data = string.Empty;

            // An empty body, such as after a transport failure, leaves meta and data as empty
            // strings; so does a body that is not a JSON object, such as a proxy's error page, so
            // the status code still reaches the caller.
            if (!string.IsNullOrWhiteSpace(restResponse.Content))
            {
                try
                {
                    dynamic jsonResult = JObject.Parse(restResponse.Content);
                    // Each section is re-serialized to a JSON string, so callers parse Meta and
                    // Data themselves.
                    meta = JsonConvert.SerializeObject(jsonResult.meta);
                    data = JsonConvert.SerializeObject(jsonResult.data);

                    // An empty section in either of these two literal forms is reported as an
                    // empty string, the same as an empty body.
                    if (string.Equals("{[]}", meta) || string.Equals("[]", meta)) meta = string.Empty;
                    if (string.Equals("{[]}", data) || string.Equals("[]", data)) data = string.Empty;
                }
                catch (JsonReaderException)
                {
                    // Not a JSON object: meta and data stay empty.
                }
            }
            
            // Converting the HttpStatusCode enum gives its number; for example, Created becomes
            // 201. A code the service does not match, such as 200 or 0, ends up as
            // GeneralServerError.
            return new RemoteEndpointResponse(Convert.ToInt32(restResponse.StatusCode), meta, data, restResponse.Headers);
        }

        private void PrepareRequest(RemoteEndpointRequest request, RemoteRequestType remoteRequestType, out RestClient client, out RestRequest restRequest)
        {
            Guard.ThrowIfNull(request, nameof(request));

            Method method;
            // Every request type other than Post is sent as GET.
            if (remoteRequestType == RemoteRequestType.Post)
                    method = Method.POST;
            else
                method = Method.GET;
            
            // A new client and request are built on each call, so no state carries over between
            // requests.
            client = new RestClient(_host);
            restRequest = new RestRequest(request.Route, method);

            string hash = null;
            
            restRequest.RequestFormat = DataFormat.Json;
            restRequest.AddParameter("access_token", _token, ParameterType.QueryString);
            restRequest.AddHeader("x-abs-tortetro-version", LibraryInfo.VersionFormatted);
            restRequest.AddHeader("x-abs-tortetro-type", LibraryInfo.Type);
            
            // Values take precedence over Payload: when both are set, only the form values are
            // sent and hashed.
            if (request.Values != null)
            {
                restRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                var hashBuilder = new StringBuilder();
                foreach (var requestValue in request.Values)
                {
                    // A single loop adds the form fields and builds the signed text in the
                    // dictionary's enumeration order. For example, a=1 then b=2 gives "a=1,b=2"
                    // before the suffix is appended.
                    if (hashBuilder.Length > 0) hashBuilder.Append(",");
                    restRequest.AddParameter(requestValue.Key, requestValue.Value, ParameterType.GetOrPost);
                    hashBuilder.Append(requestValue.Key + "=" + requestValue.Value);
                }

                hash = HashHelper.CreateMd5Utf8String(hashBuilder + _hashExtension);
            }
            else if (request.Payload != null)
            {
                restRequest.AddHeader("Content-Type", "application/json");
                restRequest.JsonSerializer = NewtonsoftJsonSerializer.Default;
                restRequest.AddJsonBody(request.Payload);
                // This finds the body parameter that AddJsonBody added. If none is found, hash
                // stays null and the guard below throws.
                var param = restRequest.Parameters.FirstOrDefault(x => x.Type == ParameterType.RequestBody);
                // The hash covers the exact serialized body text. Any change in serializer
                // settings changes the signature. RestSharp keeps the object and serializes it on
                // send, with this same serializer.
                if (param != null) hash = HashHelper.CreateMd5Utf8String((param.Value as string ?? restRequest.JsonSerializer.Serialize(param.Value)) + _hashExtension);
            }
            
            // If neither Values nor Payload is set, hash is still null and this throws before
            // anything is sent.
            Guard.ThrowIfNull(hash, nameof(hash));
            // The hash is lowercased, so the header's case does not depend on the helper's output.
            restRequest.AddHeader("x-abs-hash", hash?.ToLower());
        }
    }
}
