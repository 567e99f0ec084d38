using UnityEngine;

public class LoadingBar : MonoBehaviour {

    public UISprite LoadingBarSprite;
    public UILabel LoadingLabel;    

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // The cast truncates rather than rounds, so a fillAmount of 0.999 shows "99 %".
        LoadingLabel.text = ((int)(LoadingBarSprite.fillAmount * 100)).ToString() + " %";
	}
}
