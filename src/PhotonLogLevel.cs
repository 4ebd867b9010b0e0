/// <summary>Describes which types of issues PUN will write to Unity's log (and console).</summary>
/// <remarks>
/// This setting is currently not exposed as Photon Editor setting. It must be configured in your scripts.
/// </remarks>
public enum PhotonLogLevel
{
	/// <summary>Default setting: only log issues that cause errors to be returned.</summary>
	ErrorsOnly,
	/// <summary>Log some information that can help resolve issues but without any extensive details.</summary>
	Informational,
	/// <summary>Log most operations and events. Not recommended for release builds.</summary>
	Full,
}
