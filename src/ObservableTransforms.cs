/// <summary>
/// Define the kind of data that a PhotonView will serialize with OnPhotonSerializeView.
/// </summary>
public enum OnSerializeRigidBody
{
	/// <summary>Uses the Rigidbody's velocity. A physical value that accelerates the object over time.</summary>
	OnlyVelocity,
	/// <summary>Uses the Rigidbody's angular velocity.</summary>
	OnlyAngularVelocity,
	/// <summary>Uses both the Rigidbody's velocity and angular velocity. Observation Any Rigidbody information.</summary>
	All
}

/// <summary>
/// Define the kind of data that a PhotonView will serialize with OnPhotonSerializeView.
/// </summary>
public enum OnSerializeTransform
{
	/// <summary>Use the Transform's position only, but no rotation.</summary>
	OnlyPosition,
	/// <summary>Use the Transform's rotation only, but no position.</summary>
	OnlyRotation,
	/// <summary>Use the Transform's scale only, but no position and no rotation.</summary>
	OnlyScale,
	/// <summary>Use the Transform's position and rotation, but no scale.</summary>
	PositionAndRotation,
	/// <summary>Use the Transofmr's position, rotation and scale.</summary>
	All
}
