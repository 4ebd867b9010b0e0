/// <summary>
/// Byte-backed lobby kinds; the values skip 1, so SqlLobby is 2.
/// </summary>
public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}
