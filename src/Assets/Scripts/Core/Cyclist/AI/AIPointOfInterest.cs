using UnityEngine;

//This interface is used to describe what's a point of interest in Etape<br>
public interface AIPointOfInterest {
	/// <summary>
	/// Lets the AI tell the finishing line apart from other points of interest.
	/// </summary>
	bool IsFinishingLine ();
    Vector2 GetPosition();
}
