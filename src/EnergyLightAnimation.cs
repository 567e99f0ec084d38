/*
 * Moves a light sprite toward an energy sprite. After an optional delay, it slides horizontally to
 * a target x, then vertically to a target y, then fires its callbacks and destroys its own
 * GameObject. StartAnimation sets the targets, speed and callbacks, then either waits or starts at
 * once. Update advances the state each frame, and StartAnimationNow and AnimationFinished mark the
 * start and end of the run, so each instance animates only once.
 */
using System;
using UnityEngine;

public class EnergyLightAnimation : MonoBehaviour
{
	/// <summary>
	/// Light animatied sprite
	/// </summary>
	public UISprite LightSprite;
	/// <summary>
	/// Light animation/animatior
	/// </summary>
	public Animation LightSpriteAnimation;
	/// <summary>
	/// Animation state and targets
	/// </summary>
	private LightAnimationState state;
	/// <summary>
	/// Seconds left before movement starts; it is counted down only in WAITING. The default state
	/// is WAITING with zero delay, so Update does nothing until StartAnimation runs.
	/// </summary>
	private float timeLeftToStart;
	private float targetXPosition;
	private float targetYPosition;
	/// <summary>
	/// Moving light adjust
	/// </summary>
	private float defaultLightMovingSpeed = 800f;
	/// <summary>
	/// Multiplies the base speed. Cards 0 and 4 use 2.5, cards 1 and 3 use 1.5, and others keep 1;
	/// card 3, for example, moves at 800 * 1.5 = 1200 units per second.
	/// </summary>
	private float lightMovingSpeedModifier = 1f;
	/// <summary>
	/// Callbacks
	/// </summary>
	private Action __EnergyDistributionAnimationStartedCallback, __EnergyDistributionAnimationFinishedCallback, __EnergyDistributionAnimationFinishedCallback2;

	#region Unity functions

	/// <summary>
	/// Executed only once at the beggining
	/// </summary>
	private void Start()
	{
		this.LightSpriteAnimation.wrapMode = WrapMode.PingPong;
	}

	/// <summary>
	/// Executed once per frame
	/// </summary>
	private void Update()
	{
		if (this.state == LightAnimationState.WAITING && this.timeLeftToStart > 0f)
		{
			this.timeLeftToStart -= Time.deltaTime;
			if (this.timeLeftToStart <= 0f)
			{
				this.StartAnimationNow();
			}
		}
		if (this.state == LightAnimationState.MOVING_HORIZONTALLY)
		{
			Vector3 difference = new Vector3(this.transform.localPosition.x - this.targetXPosition, 0f, 0f);
			float distance = difference.magnitude;
			// Dividing by at least 1 turns the offset into a unit direction without dividing by
			// zero when the light is already on target.
			difference = difference / (distance < 1f ? 1f : distance);
			this.transform.localPosition = this.transform.localPosition - (difference * (Time.deltaTime * this.defaultLightMovingSpeed * this.lightMovingSpeedModifier));
			// Moves on to vertical movement when within 5 units, once x is past the target's
			// magnitude, or at once when the target is within 5 of zero. The position then snaps
			// exactly to the target x.
			if (distance < 5f || Mathf.Abs(this.transform.localPosition.x) > Mathf.Abs(this.targetXPosition) || Mathf.Abs(this.targetXPosition) < 5f)
			{
				this.state = LightAnimationState.MOVING_VERTICALLY;
				this.transform.localPosition = new Vector3(this.targetXPosition, this.transform.localPosition.y, this.transform.localPosition.z);
			}
		}
		if (this.state == LightAnimationState.MOVING_VERTICALLY)
		{
			Vector3 difference = new Vector3(0f, this.transform.localPosition.y - this.targetYPosition, 0f);
			float distance = difference.magnitude;
			difference = difference / (distance < 1f ? 1f : distance);
			this.transform.localPosition = this.transform.localPosition - (difference * (Time.deltaTime * this.defaultLightMovingSpeed * this.lightMovingSpeedModifier));
			// Ends when within 5 units or once |y| drops below |targetY|. It then stops the
			// animation, resets the scale the animation changed, snaps y and finishes.
			if (distance < 5f || Mathf.Abs(this.transform.localPosition.y) < Mathf.Abs(this.targetYPosition))
			{
				this.LightSpriteAnimation.Stop();
				this.LightSprite.transform.localScale = new Vector3(1f, 1f, 1f);
				this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.targetYPosition, this.transform.localPosition.z);
				this.AnimationFinished();
			}
		}
	}

	#endregion Unity functions

	public void StartAnimation(float _timeDelay, int cyclistCardIndex, UISprite energySpriteFirstLine, Action __energyDistributionAnimationStartedCallback, Action __energyDistributionAnimationFinishedCallback, Action __energyDistributionAnimationFinishedCallback2)
	{
		this.__EnergyDistributionAnimationStartedCallback = __energyDistributionAnimationStartedCallback;
		this.__EnergyDistributionAnimationFinishedCallback = __energyDistributionAnimationFinishedCallback;
		this.__EnergyDistributionAnimationFinishedCallback2 = __energyDistributionAnimationFinishedCallback2;
		this.timeLeftToStart = _timeDelay;
		this.targetXPosition = energySpriteFirstLine.transform.localPosition.x;
		// The target x spreads five card positions across the energy sprite's x. With x = 200,
		// cards 0 to 4 aim at 200, 100, 0, -100 and -200, and any other index keeps 200.
		if (cyclistCardIndex == 1)
		{
			this.targetXPosition = energySpriteFirstLine.transform.localPosition.x / 2f;
		}
		if (cyclistCardIndex == 2)
		{
			this.targetXPosition = 0f;
		}
		if (cyclistCardIndex == 3)
		{
			this.targetXPosition = -energySpriteFirstLine.transform.localPosition.x / 2f;
		}
		if (cyclistCardIndex == 4)
		{
			this.targetXPosition = -energySpriteFirstLine.transform.localPosition.x;
		}
		if (cyclistCardIndex == 0 || cyclistCardIndex == 4)
		{
			this.lightMovingSpeedModifier = 2.5f;
		}
		if (cyclistCardIndex == 1 || cyclistCardIndex == 3)
		{
			this.lightMovingSpeedModifier = 1.5f;
		}
		// The vertical target is the sprite's y plus its top anchor's absolute offset, and the
		// light starts at the sprite's own y.
		this.targetYPosition = energySpriteFirstLine.transform.localPosition.y + energySpriteFirstLine.topAnchor.absolute;
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, energySpriteFirstLine.transform.localPosition.y, this.transform.localPosition.z);
		// A delay of zero or less starts at once. Otherwise the sprite stays hidden until Update's
		// countdown reaches zero.
		if (this.timeLeftToStart > 0f)
		{
			this.state = LightAnimationState.WAITING;
			this.LightSprite.gameObject.SetActive(false);
		}
		else
		{
			this.StartAnimationNow();
		}
	}

	private void StartAnimationNow()
	{
		if (this.__EnergyDistributionAnimationStartedCallback != null)
		{
			// The started callback fires when movement begins, which is after any delay, not when
			// StartAnimation is called.
			this.__EnergyDistributionAnimationStartedCallback();
		}
		this.state = LightAnimationState.MOVING_HORIZONTALLY;
		this.LightSprite.gameObject.SetActive(true);
	}

	private void AnimationFinished()
	{
		if (this.__EnergyDistributionAnimationFinishedCallback != null)
		{
			this.__EnergyDistributionAnimationFinishedCallback();
		}
		if (this.__EnergyDistributionAnimationFinishedCallback2 != null)
		{
			this.__EnergyDistributionAnimationFinishedCallback2();
		}
		// Both finished callbacks run first, and then the object is destroyed, so an instance is
		// never reused.
		UnityEngine.Object.Destroy(this.gameObject);
	}

	private enum LightAnimationState
	{
		WAITING,
		MOVING_HORIZONTALLY,
		MOVING_VERTICALLY,
		EXPANDING,
		DECREASING
	}
}
