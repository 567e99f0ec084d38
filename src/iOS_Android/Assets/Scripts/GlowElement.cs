using UnityEngine;

//This is needed because the animation plugin doesn't support setting the animation speed in the file
public class GlowElement : MonoBehaviour
{
	public float AnimationSpeed = 1.0f;
	
	/// <summary>
	/// Also run from OnEnable, so the loop mode and speed are applied again each time the object is
	/// re-enabled. An Animation component is required on the same object.
	/// </summary>
	private void Start ()
	{
		SetUpAnimation();
	}
	
	private void OnEnable()
	{
		SetUpAnimation();	
	}
	
	private void SetUpAnimation()
	{
		Animation animation = gameObject.GetComponent<Animation>();
		animation.wrapMode = WrapMode.Loop;
		animation.playAutomatically = true;
		foreach(AnimationState state in animation)
		   state.speed = AnimationSpeed;
		animation.Play();
	}
}
