/*
 * Holds references to one panel's tour and multiplayer buttons.
 */
using UnityEngine;

public class OutTourPlayPanel : MonoBehaviour {
	
	public OutTourTourButton OutTourTourButton;
	public OutTourMultiplayerButton OutTourMultiplayerButton;
}
