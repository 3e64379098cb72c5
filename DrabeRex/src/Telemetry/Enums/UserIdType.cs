namespace DrabeRex.Model.Telemetry.Enums {
    /// <summary>
    /// Default is never returned by GetUserIdType.
    /// </summary>
    public enum UserIdType {
        Uuid,
        Email,
        CustomerId,
        Default
    }
}
