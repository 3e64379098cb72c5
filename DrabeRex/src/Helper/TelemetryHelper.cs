using CytaLin.Commons.Interfaces;

using PrinoTia.Model.Models;

using DrabeRex.Model.Telemetry.Enums;

using RestSharp;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DrabeRex.Model.Helper {
    public static class TelemetryHelper {
        /// <summary>
        /// Produces the local time with its UTC offset, for example "+02:00".
        /// </summary>
        public static string ConvertDateTimeToIso8601String(DateTime? dateTime) {
            if (!dateTime.HasValue)
                return null;

            return dateTime.Value.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        public static DateTime GetDateTime(DateTime? eventDate) {
            var date = DateTime.Now;

            if (eventDate.HasValue) {
                date = eventDate.Value;
            }

            return date;
        }

        /// <summary>
        /// Accepts any format that Guid.Parse accepts, with or without braces or hyphens.
        /// </summary>
        public static bool IsUuid(string userId) {
            if (string.IsNullOrWhiteSpace(userId))
                return false;

            try {
                Guid.Parse(userId);
                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// The order matters: a user whose id is not a UUID counts as a customer id even when an
        /// email is set.
        /// </summary>
        public static UserIdType GetUserIdType(User user) {
            if (user == null)
                return UserIdType.Uuid;

            if (!IsUuid(user.AbUserId))
                return UserIdType.CustomerId;

            if (!string.IsNullOrWhiteSpace(user.Email))
                return UserIdType.Email;

            return UserIdType.Uuid;
        }

        /// <summary>
        /// Header names are matched with exact case.
        /// </summary>
        public static bool RetryAfterHeaderExists(IList<Parameter> headers) {
            return headers.FirstOrDefault(x => x.Name == "Retry-After") != null;
        }

        /// <summary>
        /// With no header, the default is added in milliseconds. A number in the header counts as
        /// seconds, so "120" means now plus two minutes. Otherwise it is read as an HTTP date in
        /// GMT.
        /// </summary>
        public static DateTime GetRetryAfterHeaderValue(IList<Parameter> headers, int defaultValue, ICytaLin logger) {
            var retryAfterHeader = headers.FirstOrDefault(x => x.Name == "Retry-After");

            if (retryAfterHeader == null) {
                return DateTime.Now.AddMilliseconds(defaultValue);
            }

            var value = (string)retryAfterHeader.Value;

            if (!string.IsNullOrWhiteSpace(value)) {
                if (int.TryParse(value, out var seconds)) {
                    return DateTime.Now.AddSeconds(seconds);
                }
            }

            const string dateFormat = "ddd, dd MMM yyyy HH:mm:ss 'GMT'";

            DateTime date;
            try {
                // AssumeUniversal without AdjustToUniversal returns local time, so the result
                // compares correctly with DateTime.Now.
                date = DateTime.ParseExact(value, dateFormat, CultureInfo.InvariantCulture.DateTimeFormat, DateTimeStyles.AssumeUniversal);
            } catch (Exception exception) {
                logger.Error($"Error while getting retryAfter value ({retryAfterHeader.Value})", exception);
                date = DateTime.Now.AddMilliseconds(defaultValue);
            }

            return date;
        }
    }
}
