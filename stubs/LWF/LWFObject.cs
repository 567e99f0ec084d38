// Stand-in for LWF (GREE's Lightweight SWF player for Unity): LWFObject and the LWF movie it plays.
// Nothing is drawn: the movie keeps the label it plays and its frame rate.
using UnityEngine;

namespace LWF
{
	public partial class LWF
	{
		public Movie rootMovie = new Movie();
		public int frameRate = 30;

		public void SetFrameRate(int rate)
		{
			frameRate = rate;
		}
	}

	public partial class Movie
	{
		string playingLabel;

		public void GotoAndPlay(string label)
		{
			playingLabel = label;
		}
	}
}

public partial class LWFObject : MonoBehaviour
{
	public LWF.LWF lwf;

	// Loads the movie data at the Resources path (textures under texturePrefix): a movie that keeps its values.
	public void Load(string path, string texturePrefix)
	{
		lwf = new LWF.LWF();
	}

	// Advances the movie each frame.
	public virtual void Update()
	{
	}
}
