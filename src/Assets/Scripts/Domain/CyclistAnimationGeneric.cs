/*
 * Wraps an LWF movie for cyclist animation, storing the requested clip name and frame rate so they
 * can be applied once the LWF instance exists; until then Update keeps retrying playback.
 */
using UnityEngine;
using LWF;

public class CyclistAnimationGeneric : LWFObject
{
	private bool setup;
	public bool shouldUpdate = true; // set by the cyclist from its renderer's visibility
	
	protected string currentAnimation = "common_biker";
	private int frameRate = 30;
	
	public CyclistAnimationGeneric()
	{
	}
	
	public virtual void Start()
	{
	}
	
	public override void Update(){
		base.Update();
		// setup stays false while lwf is not loaded, so the first Update that finds a loaded movie
		// and a non-empty name plays the stored clip once.
		if(setup == false){
			if(lwf != null && currentAnimation != null && currentAnimation != string.Empty){
				setup = true;
				PlayCyclistAnimation(currentAnimation);
			}
		}	
	}
	
	public void PlayCyclistAnimation(string name){
		currentAnimation = name;
		if(lwf != null){
			lwf.rootMovie.GotoAndPlay(currentAnimation);
			lwf.SetFrameRate(frameRate);
		}
		else{
			setup = false;	
		}
	}
	
	public int GetFrameRate(){
		return lwf.frameRate;	
	}
	
	public void SetFrameRate(int value){
		frameRate = value;
		if(lwf != null){
			lwf.SetFrameRate(frameRate);
		}
		else{
			setup = false;	
		}	
	}
}
