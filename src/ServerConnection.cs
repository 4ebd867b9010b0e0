/// <summary>Interal state to track which server we're currently connected to.</summary>
public enum ServerConnection
{
	/// <summary>This client is connected to the Master Server.</summary>
	MasterServer,
	/// <summary>This client is connected to the Game Server and we should be inside a room (or room creation pending).</summary>
	GameServer,
	/// <summary>This client is connected to the Name Server.</summary>
	NameServer,
}
