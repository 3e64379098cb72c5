/*
 * Adapts a Newtonsoft JsonSerializer to RestSharp's ISerializer and IDeserializer, so request
 * bodies and response content go through one configured serializer. Serialize writes an object to
 * a string through a JsonTextWriter, and Deserialize reads a response's Content string into T.
 */
using System.IO;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;

namespace DrabeRex.Model.Telemetry.Remote.Helper
{
    public class NewtonsoftJsonSerializer : ISerializer, IDeserializer
    {
        private readonly JsonSerializer _serializer;

        public NewtonsoftJsonSerializer(JsonSerializer serializer)
        {
            _serializer = serializer;
        }

        public string ContentType
        {
            get { return "application/json"; }
            // Assignments are ignored, so ContentType always reports application/json.
            set { }
        }
        /// <summary>
        /// DateFormat, Namespace and RootElement only store values; no method in this class reads
        /// them.
        /// </summary>
        public string DateFormat { get; set; }
        public string Namespace { get; set; }
        public string RootElement { get; set; }

        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    _serializer.Serialize(jsonTextWriter, obj);

                    return stringWriter.ToString();
                }
            }
        }

        public T Deserialize<T>(IRestResponse response)
        {
            using (var stringReader = new StringReader(response.Content))
            {
                using (var jsonTextReader = new JsonTextReader(stringReader))
                {
                    return _serializer.Deserialize<T>(jsonTextReader);
                }
            }
        }

        /// <summary>
        /// Each get builds a new instance that omits null properties. RemoteTelemetryEndpoint
        /// hashes payload text with this serializer, so changing these settings changes the hash.
        /// </summary>
        public static NewtonsoftJsonSerializer Default
        {
            get
            {
                return new NewtonsoftJsonSerializer(new JsonSerializer
                {
                    NullValueHandling = NullValueHandling.Ignore,
                });
            }
        }
    }
}
