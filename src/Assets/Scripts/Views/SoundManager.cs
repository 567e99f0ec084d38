using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and musics by name: keeps which sounds and musics play, at what volume, and runs the
/// musics' fades. The audio device itself is the engine's.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	private class Music
	{
		public bool Loop;
		public float Volume;			// the music's own volume (0 to 1), moved by its fade
		public float FadeSpeed;			// volume per second, negative when fading out
		public bool Stopping;
		public Action OnStopped;
	}

	// the volume of the sound effects (0 to 1)
	public float SoundsVolume = 1f;

	// the volume of all the musics (0 to 1) and its fade
	private float musicsVolume = 1f;
	private float musicsVolumeTarget = 1f;
	private float musicsVolumeFadeSpeed = 0f;

	private List<string> loadedSoundBanks = new List<string>();
	private Dictionary<string, bool> playingSounds = new Dictionary<string, bool>();	// name -> looping
	private Dictionary<string, Music> playingMusics = new Dictionary<string, Music>();

	/// <summary>
	/// -1 means no frame yet, so the first Update uses a delta of 0.
	/// </summary>
	private float lastUpdateTime = -1f;

	protected SoundManager()
	{
	}

	// loads the sounds of a bank ("Generic") once
	public void LoadSounds(string soundBank)
	{
		if (!loadedSoundBanks.Contains(soundBank))
		{
			loadedSoundBanks.Add(soundBank);
		}
	}

	// a sound that does not loop plays once, at the sounds' volume
	public void PlaySound(string name, bool loop = false)
	{
		// Playing a sound that already plays only updates its loop flag.
		playingSounds[name] = loop;
	}

	public void StopSound(string name)
	{
		playingSounds.Remove(name);
	}

	// a music that already plays goes on (and stops stopping)
	public void PlayMusic(string name, bool loop, float fadeInTime = 0f)
	{
		Music music;
		if (!playingMusics.TryGetValue(name, out music))
		{
			music = new Music();
			playingMusics[name] = music;
		}
		music.Loop = loop;
		music.Stopping = false;
		music.OnStopped = null;
		// A fade-in of 2 s rises by 0.5 per second. A new music starts at volume 0; one already
		// playing fades up from its current volume.
		music.FadeSpeed = fadeInTime > 0f ? 1f / fadeInTime : 0f;
		if (fadeInTime <= 0f)
		{
			music.Volume = 1f;
		}
	}

	public void StopMusic(string name, float fadeOutTime, Action onStopped = null)
	{
		Music music;
		if (!playingMusics.TryGetValue(name, out music))
		{
			if (onStopped != null)
			{
				// An unknown name still calls onStopped right away, so callers can chain on it.
				onStopped();
			}
			return;
		}

		music.Stopping = true;
		music.OnStopped = onStopped;
		if (fadeOutTime > 0f)
		{
			// A fade-out of 0.5 s falls by 2 per second; Update removes the music once its volume
			// reaches 0.
			music.FadeSpeed = -1f / fadeOutTime;
		}
		else
		{
			RemoveMusic(name);
		}
	}

	// onStopped is called once, when the last of them has stopped
	public void StopAllMusics(float fadeOutTime = 0f, Action onStopped = null)
	{
		// The names are copied because a zero fade makes StopMusic remove entries at once.
		List<string> names = new List<string>(playingMusics.Keys);
		if (names.Count == 0)
		{
			if (onStopped != null)
			{
				onStopped();
			}
			return;
		}

		for (int i = 0; i < names.Count; i++)
		{
			StopMusic(names[i], fadeOutTime, i == names.Count - 1 ? onStopped : null);
		}
	}

	public void SetMusicsVolume(float volume, float fadeTime)
	{
		musicsVolumeTarget = Mathf.Clamp01(volume);
		if (fadeTime > 0f)
		{
			// The speed is fixed from the distance at call time: going from 1 to 0.25 over 3 s
			// moves 0.25 per second.
			musicsVolumeFadeSpeed = Mathf.Abs(musicsVolumeTarget - musicsVolume) / fadeTime;
		}
		else
		{
			musicsVolume = musicsVolumeTarget;
			musicsVolumeFadeSpeed = 0f;
		}
	}

	private void Update()
	{
		// the fades run on real time: the game pauses with the time scale
		float now = Time.realtimeSinceStartup;
		float deltaTime = lastUpdateTime < 0f ? 0f : now - lastUpdateTime;
		lastUpdateTime = now;

		// the sounds played once are over
		List<string> sounds = new List<string>(playingSounds.Keys);
		foreach (string sound in sounds)
		{
			// A sound that does not loop stays in playingSounds for a single frame.
			if (!playingSounds[sound])
			{
				playingSounds.Remove(sound);
			}
		}

		if (musicsVolume != musicsVolumeTarget)
		{
			musicsVolume = Mathf.MoveTowards(musicsVolume, musicsVolumeTarget, musicsVolumeFadeSpeed * deltaTime);
		}

		List<string> musics = new List<string>(playingMusics.Keys);
		foreach (string name in musics)
		{
			Music music = playingMusics[name];
			if (music.FadeSpeed != 0f)
			{
				music.Volume = Mathf.Clamp01(music.Volume + music.FadeSpeed * deltaTime);
				// A fade-in ends at full volume. A fade-out keeps its negative speed until the
				// music is removed.
				if (music.Volume == 1f && music.FadeSpeed > 0f)
				{
					music.FadeSpeed = 0f;
				}
			}
			if (music.Stopping && music.Volume == 0f)
			{
				RemoveMusic(name);
			}
		}
	}

	private void RemoveMusic(string name)
	{
		// The entry is removed before onStopped runs, so the callback can start the same name
		// again as a new music.
		Action onStopped = playingMusics[name].OnStopped;
		playingMusics.Remove(name);
		if (onStopped != null)
		{
			onStopped();
		}
	}
}
