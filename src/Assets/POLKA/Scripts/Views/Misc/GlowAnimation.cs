/*
 * Flips a UISprite through every atlas sprite whose name starts with prefix, once, at fps frames
 * per second. It then holds until delayInSeconds have passed since the sweep began and starts
 * again. Stop halts the cycle and shows the first frame; Play resumes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class GlowAnimation : MonoBehaviour
{	
	public bool isPlaying = true;
	public int fps = 30;
	public string prefix = "";
	public float delayInSeconds = 2f;
	
	bool mActive = true;
	List<string> mSpriteNames = new List<string>();
	UISprite mSprite;
	float mDelta = 0f;
	int mIndex = 0;
	float deltaDelay = 2f;
	
	void Start()
	{
		RebuildSprtieList();
	}
	
	void Update()
	{
		
		if(isPlaying)
		{
			if (mActive && mSpriteNames.Count > 1 && Application.isPlaying && fps > 0f)
			{
				mDelta += RealTime.deltaTime;
				float rate = 1f/this.fps;
	
				if (rate < mDelta)
				{
					mDelta = (rate > 0f) ? mDelta - rate : 0f;
					if (++mIndex >= mSpriteNames.Count)
					{
						mIndex = 0;
						// At the end of a sweep the sprite keeps showing the last frame, and the
						// next sweep starts by advancing to index 1.
						mActive = false;
					}
	
					if (mActive)
						mSprite.spriteName = mSpriteNames[mIndex];
				}
			}
			
			// The delay counter keeps running during the sweep, so a sweep starts every
			// delayInSeconds as long as it is shorter than that. With fps 30 and 10 frames, that
			// is about 0.33 s of animation followed by about 1.67 s idle.
			deltaDelay += RealTime.deltaTime;
			
			if(deltaDelay > delayInSeconds)
			{
				mActive = true;
				deltaDelay = 0f;
			}
		}
    }  
	
	void RebuildSprtieList()
	{
		if (mSprite == null)
			mSprite = GetComponent<UISprite>();
		
		mSpriteNames.Clear();
		
		if (mSprite != null && mSprite.atlas != null)
		{
			List<UISpriteData> sprites = mSprite.atlas.spriteList;
			
			for (int i = 0, imax = sprites.Count; i < imax; ++i)
			{
				UISpriteData sprite = sprites[i];
				
				// An empty prefix takes every sprite in the atlas. The names are sorted so the
				// frames play in name order.
				if (string.IsNullOrEmpty(prefix) || sprite.name.StartsWith(prefix))
				{
					mSpriteNames.Add(sprite.name);
				}
			}
			mSpriteNames.Sort();
		}
	}	
	
	void Reset()
	{
		mActive = true;
		mIndex = 0;
		
		if (mSprite != null && mSpriteNames.Count > 0)
			mSprite.spriteName = mSpriteNames[mIndex];
	}

	public void Play()
	{
		isPlaying = true;
	}
	
	public void Stop()
	{
		isPlaying = false;
		Reset();
	}
}
