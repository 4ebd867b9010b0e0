/// <summary>
/// This enum is backed by a byte, and None takes the top value 255.
/// </summary>
public enum CustomAuthenticationType : byte
{
    Custom = 0,

    Steam = 1,

    Facebook = 2,

    /// <summary>
    /// Disables authentification. If OASR is available and active on server this won't work.
    /// </summary>
    None = byte.MaxValue
}
