/*
 * Data contract for the error object in a response's meta section. It maps the JSON names code,
 * message and customerMessage to properties.
 */
using System;
using System.Runtime.Serialization;

namespace DrabeRex.Model.Telemetry.Remote.Models
{
    [Serializable]
    [DataContract(Name = "Error")]
    public class ResponseError
    {
        [DataMember(Name = "code")]
        public int Code { get; set; }
        
        [DataMember(Name = "message")]
        public string Message { get; set; }
        
        [DataMember(Name = "customerMessage")]
        public string CustomerMessage { get; set; }

        /// <summary>
        /// The parameterless constructor lets a serializer create an instance before it sets the
        /// members.
        /// </summary>
        public ResponseError()
        {
        }
    }
}
