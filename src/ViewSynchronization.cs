/// <summary>
/// Specifies if and how a PhotonView's OnPhotonSerialize method will be used to synch data.
/// </summary>
public enum ViewSynchronization
{
	/// <summary>Do not use Serialization (but still send Transform/Rigidbody updates).</summary>
	Off,
	/// <summary>Send by PhotonNetwork.SerializationRate: uses UnityEngine.NetworkViewStateSynchronization.ReliableDeltaCompressed.</summary>
	ReliableDeltaCompressed,
	/// <summary>Send by PhotonNetworking.sendRateOnSerialize. Unreliable.</summary>
	Unreliable,
	/// <summary>Send Unreliable but only if something was sent before (think: state-change only). Unreliable</summary>
	UnreliableOnChange
}
