/*
 * Plays a press clip or a release clip on this object when its UIButton is pressed or released,
 * but only while the button is enabled.
 */
using UnityEngine;

public class ButtonOnPressAnimation : MonoBehaviour {
    private UIButton buttonComponent;
    private Animation animationCompoenent;

	void Start () {
        buttonComponent = GetComponent<UIButton>();
        animationCompoenent = GetComponent<Animation>();

        // ClampForever holds each clip's last frame, so the card stays in its pressed pose until
        // the release clip plays.
        animationCompoenent.wrapMode = WrapMode.ClampForever;
	}
	
    public void OnPress(bool isPressed)
    {
        if (buttonComponent.isEnabled)
        {
            animationCompoenent.Stop();

            if (isPressed)
            {
                animationCompoenent.Play("CardPressed");
            }
            else
            {
                animationCompoenent.Play("CardReleased");
            }
        }
    }
}
