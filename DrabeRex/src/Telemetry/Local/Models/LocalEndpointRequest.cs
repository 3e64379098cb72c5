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

            // Like Equals, the hash leaves the token out and reads the values, not the dictionary
            // instance, in an order-independent way.
            if (Values != null)
                hash = (hash * 7) + Values.Values.Aggregate(0, (h, v) => h ^ (v?.GetHashCode() ?? 0));

            return hash;
        }

        #endregion object
    }
}
