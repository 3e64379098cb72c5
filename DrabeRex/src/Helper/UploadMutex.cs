using System;
using System.Threading;

namespace DrabeRex.Model.Helper {
    internal class UploadMutex {
        #region Fields

        /// <summary>
        /// The name is not prefixed with Global\, so the mutex only covers the current session.
        /// </summary>
        private static readonly string _localUploadMutex = "WlzFsuOvTDgPpsof";
        private static Mutex _mutex = null;
        private static bool _acquired = false;

        #endregion Fields

        /// <summary>
        /// Returns true only for the process that creates the mutex. If it already exists, the
        /// handle is closed at once and false is returned.
        /// </summary>
        public static bool Register() {
            var isOwner = false;

            try {
                // A handle of its own, so a mutex this process holds stays in _mutex.
                Mutex.OpenExisting(_localUploadMutex).Dispose();
            } catch (Exception) {
                _mutex = new Mutex(false, _localUploadMutex);
                // Blocks until the mutex is acquired; it is held until Unregister is called.
                _acquired = _mutex.WaitOne();
                isOwner = true;
            }

            return isOwner;
        }

        public static void Unregister() {
            if (_acquired) {
                _mutex.ReleaseMutex();
                _mutex.Dispose();
                _mutex = null;
                _acquired = false;
            }
        }
    }
}
