using CytaLin.Commons.Interfaces;

using DrabeRex.Model.Helper;
using DrabeRex.Model.Telemetry.Local.Interfaces;
using DrabeRex.Model.Telemetry.Local.Models;
using DrabeRex.Model.Telemetry.Model;

using System;

namespace DrabeRex.Model.Telemetry.Local {
    /// <summary>
    /// Keeps app usage events in a store reached through the endpoint and answers whether an upload
    /// is allowed now. Every public call re-reads the store under one lock, so a change written by
    /// another instance is seen on the next call.
    /// </summary>
    public class LocalTelemetryService : ILocalTelemetryService {
        private readonly ILocalTelemetryEndpoint _localTelemetryEndpoint;
        private readonly ICytaLin _logger;
        /// <summary>
        /// Guards only this instance; other processes sharing the same store are not held off by
        /// it.
        /// </summary>
        private readonly object _dataLock = new object();
        private LocalTelemetryContainer _localTelemetryContainer;

        public LocalTelemetryService(ILocalTelemetryEndpoint localTelemetryEndpoint, ICytaLin logger) {
            _localTelemetryEndpoint = localTelemetryEndpoint;
            _logger = logger;
        }

        #region Interface Implementations

        public void AddTelemetryData(TelemetryDataPointBase telemetryDataPointBase) {
            Guard.ThrowIfNull(telemetryDataPointBase, nameof(telemetryDataPointBase));

            lock (_dataLock) {
                // Re-read before each change so the write below starts from the stored state
                // rather than a copy cached in memory.
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                _localTelemetryContainer.AddTelemetryDataPoint(telemetryDataPointBase);
                _localTelemetryEndpoint.Write(_localTelemetryContainer);
            }
        }

        public LocalTelemetryContainer GetTelemetryContainer() {
            lock (_dataLock) {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                return _localTelemetryContainer;
            }
        }

        public void ClearTelemetryContainerData() {
            lock (_dataLock) {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                _localTelemetryContainer.RemoveAllData();
                _localTelemetryEndpoint.Write(_localTelemetryContainer);
            }
        }

        public void ResetTelemetryContainer() {
            lock (_dataLock) {
                // Cleared first so the helper below cannot keep the old container and has to build
                // a new one with a new flow id.
                _localTelemetryContainer = null;
                _localTelemetryEndpoint.Delete();
                CreateTelemetryContainerIfNecessary();

                _localTelemetryEndpoint.Write(_localTelemetryContainer);
            }
        }

        public string GetUuid() {
            lock (_dataLock) {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                return _localTelemetryContainer.Uuid;
            }
        }

        public void SetUuid(string uuid) {
            Guard.ThrowIfNoUuid(uuid, nameof(uuid));

            lock (_dataLock) {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                _localTelemetryContainer.Uuid = uuid;
                _localTelemetryEndpoint.Write(_localTelemetryContainer);
            }
        }

        /// <summary>
        /// Blocked only while a retry-after time is set and still in the future; with no stored
        /// value the call is never blocked.
        /// </summary>
        public bool TelemetryCallBlockedByRetryAfterHeader() {
            var retryAfter = GetRetryAfterDateTime();

            return retryAfter.HasValue && (DateTime.Compare(DateTime.Now, retryAfter.Value) < 0);
        }

        public bool TelemetryCallBlockedByNextUploadDateTime() {
            var nextUploadDateTime = GetNextLocalUploadDateTime();

            // A new container sets this two days ahead, so a fresh install waits two days before
            // its first upload.
            return DateTime.Compare(DateTime.Now, nextUploadDateTime) < 0;
        }

        /// <summary>
        /// The flow id is between 1 and 99, so a threshold of 0 blocks every container and 99 or
        /// more blocks none.
        /// </summary>
        public bool TelemetryCallBlockedByFlowId(int threshold) {
            var currentFlowId = GetFlowId();

            return currentFlowId > threshold;
        }

        private int GetFlowId() {
            lock (_dataLock) {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                return _localTelemetryContainer.FlowId;
            }
        }

        private DateTime? GetRetryAfterDateTime() {
            lock (_dataLock) {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                return _localTelemetryContainer.RetryAfterDateTime;
            }
        }

        public void SetRetryAfterDateTime(DateTime dateTime) {
            lock (_dataLock) {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                _localTelemetryContainer.SetRetryAfter(dateTime);
                _localTelemetryEndpoint.Write(_localTelemetryContainer);
            }
        }

        private DateTime GetNextLocalUploadDateTime() {
            lock (_dataLock) {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                return _localTelemetryContainer.NextLocalUploadDateTime;
            }
        }

        public void SetNextLocalUploadDateTime(DateTime dateTime) {
            lock (_dataLock) {
                _localTelemetryContainer = _localTelemetryEndpoint.Read();
                CreateTelemetryContainerIfNecessary();

                _localTelemetryContainer.SetNextLocalUploadDateTime(dateTime);
                _localTelemetryEndpoint.Write(_localTelemetryContainer);
            }
        }

        #endregion Interface Implementations

        /// <summary>
        /// If Read gives null, a container is made with a random flow id between 1 and 99 (the
        /// upper bound of Next is exclusive) and stored at once, so later reads keep the same id.
        /// </summary>
        private void CreateTelemetryContainerIfNecessary() {
            if (_localTelemetryContainer == null) {
                if (_localTelemetryEndpoint != null) {
                    _localTelemetryContainer = _localTelemetryEndpoint.Read();

                    if (_localTelemetryContainer == null) {
                        // A new Random on each call is seeded from the clock, so two containers
                        // made at almost the same moment can get the same flow id.
                        _localTelemetryContainer = new LocalTelemetryContainer((new Random()).Next(1, 100));
                        _localTelemetryEndpoint.Write(_localTelemetryContainer);
                    }
                } else {
                    _localTelemetryContainer = new LocalTelemetryContainer((new Random()).Next(1, 100));
                }
            }
        }
    }
}
