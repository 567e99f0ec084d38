using UnityEngine;

/// <summary>
/// Holds label references only; this class sets no text itself.
/// </summary>
public class CyclistListRow : MonoBehaviour
{
	/// <summary>
	/// cyclist type label
	/// </summary>
	public UILabel Type;
	/// <summary>
	/// cyclist name label
	/// </summary>
	public UILabel Name;
}
