using AlbeLix.Models;

using System;

namespace DrabeRex.Model.Helper {
    /// <summary>
    /// Every check throws ArgumentNullException, even for range and format failures.
    /// </summary>
    public static class Guard {
        public static void ThrowIfNull(object objectToCheck, string parameterName) {
            if (objectToCheck == null) {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void ThrowIfNullOrWhitespace(string objectToCheck, string parameterName) {
            if (string.IsNullOrWhiteSpace(objectToCheck)) {
                throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary>
        /// Rejects zero and negative values.
        /// </summary>
        public static void ThrowIfZeroOrLess(int objectToCheck, string parameterName) {
            if (objectToCheck <= 0) {
                throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary>
        /// Rejects only negative values; zero passes.
        /// </summary>
        public static void ThrowIfNegative(int objectToCheck, string parameterName) {
            if (objectToCheck < 0) {
                throw new ArgumentNullException(parameterName);
            }
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public static void ThrowIfOutOfBounds(int objectToCheck, int minValue, int maxValue, string parameterName) {
            if (objectToCheck > maxValue || objectToCheck < minValue) {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void ThrowIfNoUuid(string objectToCheck, string parameterName) {
            if (!TelemetryHelper.IsUuid(objectToCheck)) {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void ValidateAppInformation(AppInformation appInformation) {
            ThrowIfNull(appInformation, nameof(appInformation));
            ThrowIfNull(appInformation.Features, nameof(appInformation.Features));
        }
    }
}
