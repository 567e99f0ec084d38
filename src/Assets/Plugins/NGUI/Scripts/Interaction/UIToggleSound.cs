/*
 * Plays the sound named in buttonSound through SoundManager whenever NGUI sends this object a
 * click.
 */
using UnityEngine;

public class UIToggleSound : MonoBehaviour {

	public string buttonSound;
	
	void OnClick () {
		Singleton<SoundManager>.Instance.PlaySound(buttonSound, false);
	}
}
