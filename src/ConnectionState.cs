/// <summary>
/// Lists the available connection states.
/// </summary>
public enum ConnectionState
{
    /// <summary>The client is not connected to any server.</summary>
    Disconnected,
    /// <summary>The client started the process to connect to a server.</summary>
    Connecting,
    /// <summary>This client is connected to some server.</summary>
    Connected,
    /// <summary>The client is disconnecting from a server.</summary>
    Disconnecting,
    /// <summary>The client is initializing its network components. This state can only be visible INSIDE callbacks, notifications, etc and means you should not execute client commands. </summary>
    InitializingApplication
}
