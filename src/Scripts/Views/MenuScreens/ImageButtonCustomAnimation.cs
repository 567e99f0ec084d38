/*
 * Gives an NGUI image button a brief pressed look. Play restarts the scale animation and points
 * all of the button's state sprites at the pressed sprite, and Update puts the default sprites
 * back 0.25 s later. Play relies on Start having already cached the UIImageButton.
 */
using UnityEngine;

public class ImageButtonCustomAnimation : MonoBehaviour {

	public string DefaultButtonSpriteName;
	public string HoverDefaultButtonSpriteName;
	public string PressedDefaultButtonSpriteName;
	public string DisabledDefaultButtonSpriteName;
	public string PressedButtonSpriteName;
	public string PressedDisabledButtonSpriteName;
	public Animation ScaleAnimation;
	
	private UIImageButton imageButtonComponent;
	
	private bool isAnimating = false;
	private float resetSpritesTimer = 0f;
	
	// Use this for initialization
	void Start () 
	{
		imageButtonComponent = gameObject.GetComponent<UIImageButton>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (isAnimating)
		{
			// Restoring only happens while isAnimating is set, and Update clears that flag once
			// the scale animation stops playing.
			if(resetSpritesTimer > 0)
		    {
		        resetSpritesTimer -= Time.deltaTime;
		        if(resetSpritesTimer <= 0)
		        {
					imageButtonComponent.normalSprite = DefaultButtonSpriteName;
					imageButtonComponent.hoverSprite = HoverDefaultButtonSpriteName;
					imageButtonComponent.pressedSprite = PressedDefaultButtonSpriteName;
					imageButtonComponent.disabledSprite = DisabledDefaultButtonSpriteName;
					// Also sets the shown sprite directly, using the disabled variant when the
					// button is disabled.
					imageButtonComponent.target.spriteName = imageButtonComponent.isEnabled ? imageButtonComponent.normalSprite : imageButtonComponent.disabledSprite;
		        }
		    }
			
			if (!ScaleAnimation.isPlaying)
			{
				isAnimating = false;	
			}
		}
	}
	
	public void Play()
	{
		// Calling Stop and then Play restarts the animation from the beginning, even if it is
		// already running.
		ScaleAnimation.Stop();
		ScaleAnimation.Play();
		imageButtonComponent.normalSprite = PressedButtonSpriteName;
		imageButtonComponent.hoverSprite = PressedButtonSpriteName;
		imageButtonComponent.pressedSprite = PressedButtonSpriteName;
		imageButtonComponent.disabledSprite = PressedDisabledButtonSpriteName;
		imageButtonComponent.target.spriteName = imageButtonComponent.isEnabled ? imageButtonComponent.normalSprite : imageButtonComponent.disabledSprite;
		isAnimating = true;
		resetSpritesTimer = 0.25f;
	}
}
