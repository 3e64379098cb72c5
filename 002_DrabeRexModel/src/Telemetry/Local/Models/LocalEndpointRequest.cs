using System.Collections.Generic;
using System.Linq;

namespace DrabeRex.Model.Telemetry.Local.Models {
    /// <summary>
    /// One local request: a route, form values and an optional access token.
    /// </summary>
    public class LocalEndpointRequest {
        public string Route { get; }

        public string AccessToken { get; }

        public Dictionary<string, string> Values { get; }

        #region constructors

        public LocalEndpointRequest(string route, Dictionary<string, string> values, string accessToken = null) {
            Route = route;
            Values = values;
            AccessToken = accessToken;
        }

        #endregion constructors

        #region object

        /// <summary>
        /// Two requests are equal when their routes and values match; the access token is left out
        /// of the comparison.
        /// </summary>
        public override bool Equals(object obj) {
            var data = obj as LocalEndpointRequest;

            if (data == null)
                return false;

            var valuesEqual = Values != null && data.Values != null ?
                Values.Keys.Count == data.Values.Keys.Count && Values.Keys.All(k => data.Values.ContainsKey(k) && string.Equals(Values[k], data.Values[k])) :
                Values == null && data.Values == null;

            var routeEqual = string.Equals(Route, data.Route);

            return valuesEqual && routeEqual;
        }

        public override int GetHashCode() {
            var hash = 13;

            if (!string.IsNullOrWhiteSpace(Route))
                hash = (hash * 7) + Route.GetHashCode();

            if (!string.IsNullOrWhiteSpace(AccessToken))
                hash = (hash * 7) + AccessToken.GetHashCode();

            // Dictionary.GetHashCode is based on the instance, so two equal requests with
            // different Values dictionaries usually hash differently.
            if (Values != null)
                hash = (hash * 7) + Values.GetHashCode();

            return hash;
        }

        #endregion object
    }
}
