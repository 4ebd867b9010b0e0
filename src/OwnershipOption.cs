/// <summary>Used to define the "rule" a PhotonView's ownership requests are processed with.</summary>
public enum OwnershipOption
{
	/// <summary>No requests for ownership are sent or honored.</summary>
	Fixed,
	/// <summary>Ownership can be taken away from the current owner who can't object.</summary>
	Takeover,
	/// <summary>Current owner has to confirm ownership transfer to another requesting player..</summary>
	Request
}
