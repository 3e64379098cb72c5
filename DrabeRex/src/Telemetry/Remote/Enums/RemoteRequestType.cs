namespace DrabeRex.Model.Telemetry.Remote.Enums {
    /// <summary>
    /// The HTTP method used for a remote call.
    /// </summary>
    public enum RemoteRequestType {
        Post,
        Get
    }
}
