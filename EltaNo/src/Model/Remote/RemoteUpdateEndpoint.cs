using System;
using System.Collections.Generic;
using AlbeLix;
using CytaLin.Commons.Interfaces;
using EltaNo.Model.Remote.Interfaces;
using EltaNo.Model.Remote.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace EltaNo.Model.Remote
{
    public class RemoteUpdateEndpoint : IRemoteUpdateEndpoint
    {
        #region Properties

        public const string AbCoreXTypeHeader = "x-abs-abcore-type";

        public const string AbCoreXVersionHeader = "x-abs-abcore-version";

        private readonly ICytaLin _logger;

        private readonly string _host;

        private readonly string _token;
        
        #endregion

        #region Constructors

        public RemoteUpdateEndpoint(ICytaLin logger, string host, string token)
        {
            _logger = logger;
            _host = host;
            _token = token;
        }

        #endregion

        #region Operational methods

        /// <summary>
        /// Every call is a GET on a new client; request values therefore travel as query
        /// parameters.
        /// </summary>
        public RemoteEndpointResponse Request(RemoteEndpointRequest request)
        {
            const Method method = Method.GET;
            var client = new RestClient(_host);
            var restRequest = new RestRequest(request.Route, method);

            // The token is sent as the "access_token" query parameter on every request.
            restRequest.AddParameter("access_token", _token, ParameterType.QueryString);
            restRequest.AddHeader(AbCoreXVersionHeader, LibraryInfo.VersionFormatted);
            restRequest.AddHeader(AbCoreXTypeHeader, LibraryInfo.Type);
            if (request.Values != null)
            {
                foreach (KeyValuePair<string, string> value in request.Values)
                {
                    // GetOrPost parameters go into the query string for GET requests.
                    restRequest.AddParameter(value.Key, value.Value, ParameterType.GetOrPost);
                }
            }
            var response = client.Execute(restRequest);

            // Transform response from RestSharp component into custom structure
            return PrepareResponse(response);
        }

        private static RemoteEndpointResponse PrepareResponse(IRestResponse restResponse)
        {
            string messagesValue = string.Empty;
            string dataValue = string.Empty;

            // An empty or whitespace body, or one that is not a JSON object (an error page),
            // yields empty messages and data rather than a parse error.
            if (!string.IsNullOrWhiteSpace(restResponse.Content))
            {
                try
                {
                    // Convert JSON response to a dynamic object to allow element-access
                    dynamic json = JObject.Parse(restResponse.Content);

                    // Parse response "meta" attribute to JSON
                    var meta = json.meta;

                    // Parse response "data" attribute to JSON
                    var data = json.data;

                    // A missing "meta" or "data" attribute yields null, which serializes to the
                    // text "null" rather than empty.
                    messagesValue = JsonConvert.SerializeObject(meta);
                    dataValue = JsonConvert.SerializeObject(data);

                    // An empty JSON array serializes to "[]"; both empty forms are normalised to an
                    // empty string so callers test only for empty.
                    if (string.Equals(messagesValue, @"{[]}") || string.Equals(messagesValue, @"[]"))
                    { // No messages were send
                        messagesValue = string.Empty;
                    }

                    if (string.Equals(dataValue, @"{[]}") || string.Equals(dataValue, @"[]"))
                    { // No data was send
                        dataValue = string.Empty;
                    }
                }
                catch (JsonReaderException)
                {
                    // Not a JSON object: messages and data stay empty, the status code is kept.
                }
            }

            // The numeric HTTP status is passed through; RestSharp reports 0 when no response was
            // received.
            return new RemoteEndpointResponse(Convert.ToInt32(restResponse.StatusCode), messagesValue, dataValue, restResponse.Headers); 
        }
        
        #endregion
    }
}
