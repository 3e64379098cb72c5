namespace DrabeRex.Model.Telemetry.Remote.Enums {
    /// <summary>
    /// Result of a send attempt, with Ok meaning the upload succeeded.
    /// </summary>
    public enum TelemetrySendStatus {
        InvalidInformation,
        InvalidAccess,
        TooManyRequests,
        LocalException,
        InternalServerError,
        GeneralServerError,
        ServerMaintenance,
        UnknownDataPointClass,
        BlockedByFlowId,
        BlockedByNextUploadDateTime,
        NoData,
        Ok
    }
}
