// Stand-in for 2D Toolkit (Unikron Software): sprites, tiled sprites, the sprite animator and sprite collections.
// Nothing is drawn: a sprite keeps its collection, sprite name, colour, anchor, size and scale.
using UnityEngine;

public partial class tk2dSpriteCollectionData : Object
{
}

public static partial class tk2dSystem
{
	// The asset platform ("1x", "2x") that collections are loaded for.
	public static string CurrentPlatform;

	// No art here: the collection asked for is a blank one of that name.
	public static T LoadResourceByName<T>(string name) where T : Object, new()
	{
		T resource = new T();
		resource.name = name;
		return resource;
	}
}

public partial class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		UpperCenter,
		MiddleCenter,
	}

	tk2dSpriteCollectionData collection;
	string spriteName;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	// Selects the sprite; true when there is a collection to take it from.
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string name)
	{
		collection = newCollection;
		spriteName = name;
		return newCollection != null;
	}

	// Selects a sprite of the current collection.
	public bool SetSprite(string name)
	{
		return SetSprite(collection, name);
	}
}

public partial class tk2dSprite : tk2dBaseSprite
{
}

public partial class tk2dTiledSprite : tk2dBaseSprite
{
	public Anchor anchor = Anchor.MiddleCenter;
	public Vector2 dimensions = new Vector2(50f, 50f);
}

// Plays a sprite animation clip; only the frame and the playing state are kept.
public partial class tk2dSpriteAnimator : MonoBehaviour
{
	int frame;
	bool playing;
	bool paused;

	public void Play()
	{
		playing = true;
		paused = false;
	}

	public void Pause()
	{
		paused = true;
	}

	public void Resume()
	{
		paused = false;
	}

	public void SetFrame(int currFrame)
	{
		frame = currFrame;
	}
}
