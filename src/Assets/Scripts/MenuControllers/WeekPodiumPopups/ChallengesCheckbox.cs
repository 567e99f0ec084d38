/*
 * Switches two child objects to show a challenge's state.
 */
using UnityEngine;

public class ChallengesCheckbox : MonoBehaviour {
    public GameObject on;
	public GameObject off;

	private bool state;
	public bool State {
		get { return state; }
        set { state = value; SetState(); }
	}
	
	/// <summary>
	/// Shows "on" according to state and always hides "off"; SetSuccess instead shows exactly one
	/// of the two.
	/// </summary>
	private void SetState () {
		on.SetActive (state);
		off.SetActive (false);
	}

    public void SetSuccess(bool isSuccess) {
        on.SetActive(isSuccess);
        off.SetActive(!isSuccess);
    }
}
