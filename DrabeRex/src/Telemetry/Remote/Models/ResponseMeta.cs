/*
 * Data contract for a response's meta section: a status flag and an error object, under the JSON
 * names status and error.
 */
using System;
using System.Runtime.Serialization;

namespace DrabeRex.Model.Telemetry.Remote.Models
{
    [Serializable]
    [DataContract(Name = "Meta")]
    public class ResponseMeta
    {
        [DataMember(Name = "status")]
        public bool Status { get; set; }
        
        [DataMember(Name = "error")]
        public ResponseError Error { get; set; }

        public ResponseMeta()
        {
            // Built through this constructor, Error is never null even when no error is supplied.
            Error = new ResponseError();
        }
    }
}
