using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's clips by their reference name. Every registered clip gets its own AudioSource
/// on one DontDestroyOnLoad helper object, so registered clips, and music that is playing, live
/// through scene loads; callers register again on every load and known names are ignored.
/// Effects and music are kept apart and scaled by EffectVolume and MusicVolume, whose values are
/// saved in PlayerPrefs on request and read back when the instance is created.
/// </summary>
public class AudioClipManager : Singleton<AudioClipManager>
{
	#region Constants
	private const string EFFECT_VOLUME_KEY = "effect_volume";
	private const string MUSIC_VOLUME_KEY = "music_volume";
	#endregion

	#region Variables
	private AudioClipContainerHelper mHelper;
	private Dictionary<string, ClipSource> mEffects = new Dictionary<string, ClipSource>();
	private Dictionary<string, ClipSource> mMusic = new Dictionary<string, ClipSource>();
	private HashSet<string> mSavedMusic = new HashSet<string>();
	private float mEffectVolume;
	private float mMusicVolume;
	private bool mMuted;
	#endregion

	#region Properties
	/// <summary>
	/// Scales every effect's own volume, clips already playing included. Not saved until
	/// SaveEffectVolume.
	/// </summary>
	public float EffectVolume
	{
		get
		{
			return mEffectVolume;
		}
		set
		{
			mEffectVolume = value;
			ApplyVolumes(mEffects);
		}
	}

	/// <summary>
	/// Scales every music track's own volume, tracks already playing included. Not saved until
	/// SaveMusicVolume.
	/// </summary>
	public float MusicVolume
	{
		get
		{
			return mMusicVolume;
		}
		set
		{
			mMusicVolume = value;
			ApplyVolumes(mMusic);
		}
	}

	/// <summary>
	/// The host object of the sources, made on first need.
	/// </summary>
	private AudioClipContainerHelper Helper
	{
		get
		{
			if (mHelper == null)
			{
				mHelper = new GameObject("AudioClipContainer").AddComponent<AudioClipContainerHelper>();
			}
			return mHelper;
		}
	}
	#endregion

	#region Public
	public AudioClipManager()
	{
		mEffectVolume = PlayerPrefs.GetFloat(EFFECT_VOLUME_KEY, 1f);
		mMusicVolume = PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, 1f);
	}

	/// <summary>
	/// Registers effects under their reference names; names already known keep their source.
	/// </summary>
	public void AddEffect(params ExtendedAudioClip[] clips)
	{
		for (int i = 0; i < clips.Length; i++)
		{
			Register(mEffects, clips[i], false);
		}
	}

	/// <summary>
	/// Registers music tracks under their reference names; names already known keep their source.
	/// </summary>
	public void AddMusic(params ExtendedAudioClip[] clips)
	{
		for (int i = 0; i < clips.Length; i++)
		{
			Register(mMusic, clips[i], true);
		}
	}

	/// <summary>
	/// The source of a registered effect, or null for an unknown name.
	/// </summary>
	public AudioSource GetEffect(string name)
	{
		ClipSource s = Find(mEffects, name);
		return s != null ? s.source : null;
	}

	/// <summary>
	/// The source of a registered music track, or null for an unknown name.
	/// </summary>
	public AudioSource GetMusic(string name)
	{
		ClipSource s = Find(mMusic, name);
		return s != null ? s.source : null;
	}

	/// <summary>
	/// The music tracks that are playing and not fading out to a stop or pause.
	/// </summary>
	public ExtendedAudioClip[] GetPlayingMusic()
	{
		List<ExtendedAudioClip> playing = new List<ExtendedAudioClip>();
		foreach (ClipSource s in mMusic.Values)
		{
			if (s.source.isPlaying && !s.fadingOut)
			{
				playing.Add(s.clip);
			}
		}
		return playing.ToArray();
	}

	public bool IsEffectPlaying(string name)
	{
		ClipSource s = Find(mEffects, name);
		return s != null && s.source.isPlaying;
	}

	/// <summary>
	/// Plays an effect. A paused effect resumes where it was. With usePriorityPlayback an effect
	/// that is already playing starts again from the beginning; without it, it carries on.
	/// </summary>
	public void PlayEffect(string name, bool usePriorityPlayback = false)
	{
		ClipSource s = FindToPlay(mEffects, name);
		if (s != null)
		{
			Play(s, 0f, usePriorityPlayback);
		}
	}

	/// <summary>
	/// Plays an effect by its reference name, as PlayEffect(string, bool).
	/// </summary>
	public void PlayEffect(ExtendedAudioClip clip, bool usePriorityPlayback = false)
	{
		PlayEffect(clip.referenceName, usePriorityPlayback);
	}

	/// <summary>
	/// Fades an effect in from silence over fadeTime seconds; one already playing (or fading out)
	/// carries on and fades back to its volume.
	/// </summary>
	public void PlayEffect(ExtendedAudioClip clip, float fadeTime)
	{
		ClipSource s = FindToPlay(mEffects, clip.referenceName);
		if (s != null)
		{
			Play(s, fadeTime, false);
		}
	}

	/// <summary>
	/// Plays one of the clips, picked at random.
	/// </summary>
	public void PlayRandomEffect(ExtendedAudioClip[] clips, bool usePriorityPlayback = false)
	{
		PlayEffect(clips.GetRandomElement(), usePriorityPlayback);
	}

	/// <summary>
	/// Stops an effect, after fading it out over fadeTime seconds when that is above zero.
	/// </summary>
	public void StopEffect(string name, float fadeTime = 0f)
	{
		ClipSource s = Find(mEffects, name);
		if (s != null)
		{
			FadeOut(s, fadeTime, false);
		}
	}

	public void StopEffect(ExtendedAudioClip clip, float fadeTime = 0f)
	{
		StopEffect(clip.referenceName, fadeTime);
	}

	/// <summary>
	/// Pauses an effect; the next PlayEffect of it resumes where it was.
	/// </summary>
	public void PauseEffect(ExtendedAudioClip clip)
	{
		ClipSource s = Find(mEffects, clip.referenceName);
		if (s != null)
		{
			FadeOut(s, 0f, true);
		}
	}

	/// <summary>
	/// Plays a music track, fading it in over fadeTime seconds. A paused track resumes where it
	/// was; a playing one carries on.
	/// </summary>
	public void PlayMusic(string name, float fadeTime = 0f)
	{
		ClipSource s = FindToPlay(mMusic, name);
		if (s != null)
		{
			Play(s, fadeTime, false);
		}
	}

	public void PlayMusic(ExtendedAudioClip clip, float fadeTime = 0f)
	{
		PlayMusic(clip.referenceName, fadeTime);
	}

	/// <summary>
	/// Fades a music track out over fadeTime seconds and pauses it there.
	/// </summary>
	public void PauseMusic(ExtendedAudioClip clip, float fadeTime)
	{
		ClipSource s = Find(mMusic, clip.referenceName);
		if (s != null)
		{
			FadeOut(s, fadeTime, true);
		}
	}

	/// <summary>
	/// Fades a music track out over fadeTime seconds and stops it there.
	/// </summary>
	public void StopMusic(ExtendedAudioClip clip, float fadeTime)
	{
		ClipSource s = Find(mMusic, clip.referenceName);
		if (s != null)
		{
			FadeOut(s, fadeTime, false);
		}
	}

	/// <summary>
	/// Stops every music track, paused ones included, except those marked by
	/// SaveWhenStoppingAllMusic.
	/// </summary>
	public void StopAllMusic(float fadeTime = 0f)
	{
		foreach (ClipSource s in mMusic.Values)
		{
			if (!mSavedMusic.Contains(s.clip.referenceName))
			{
				FadeOut(s, fadeTime, false);
			}
		}
	}

	/// <summary>
	/// Marks a music name that StopAllMusic leaves playing.
	/// </summary>
	public void SaveWhenStoppingAllMusic(string name)
	{
		mSavedMusic.Add(name);
	}

	public void StopSavingWhenStoppingAllMusic(string name)
	{
		mSavedMusic.Remove(name);
	}

	/// <summary>
	/// Silences the game at once: every music track (marked ones too), every looping effect and
	/// every paused effect stop. One-shot effects play out, so a sound started just before (the
	/// game-over sound, the click that starts a scene load) is still heard.
	/// </summary>
	public void StopAllSound()
	{
		foreach (ClipSource s in mMusic.Values)
		{
			FadeOut(s, 0f, false);
		}
		foreach (ClipSource s in mEffects.Values)
		{
			if (s.clip.looping || s.paused)
			{
				FadeOut(s, 0f, false);
			}
		}
	}

	/// <summary>
	/// Silences every source until UnMuteAll; sounds keep playing and starting meanwhile.
	/// </summary>
	public void MuteAll()
	{
		mMuted = true;
		ApplyVolumes(mEffects);
		ApplyVolumes(mMusic);
	}

	public void UnMuteAll()
	{
		mMuted = false;
		ApplyVolumes(mEffects);
		ApplyVolumes(mMusic);
	}

	public void SaveEffectVolume()
	{
		PlayerPrefs.SetFloat(EFFECT_VOLUME_KEY, mEffectVolume);
		PlayerPrefs.Save();
	}

	public void SaveMusicVolume()
	{
		PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, mMusicVolume);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Forgets every source; called when the helper object that holds them is destroyed. Clips are
	/// registered again, on a new helper, by their owners.
	/// </summary>
	public void CleanUp()
	{
		mEffects.Clear();
		mMusic.Clear();
		mHelper = null;
	}
	#endregion

	#region Private
	private void Register(Dictionary<string, ClipSource> table, ExtendedAudioClip clip, bool isMusic)
	{
		if (clip == null || table.ContainsKey(clip.referenceName))
		{
			return;
		}

		ClipSource s = new ClipSource();
		s.clip = clip;
		s.isMusic = isMusic;
		s.source = Helper.gameObject.AddComponent<AudioSource>();
		s.source.clip = clip.clip;
		s.source.loop = clip.looping;
		s.source.pitch = clip.pitch;
		s.source.volume = TargetVolume(s);
		table[clip.referenceName] = s;
	}

	private ClipSource Find(Dictionary<string, ClipSource> table, string name)
	{
		ClipSource s;
		table.TryGetValue(name, out s);
		return s;
	}

	private ClipSource FindToPlay(Dictionary<string, ClipSource> table, string name)
	{
		ClipSource s = Find(table, name);
		if (s == null)
		{
			Debug.LogWarning("AudioClipManager: no " + (table == mMusic ? "music" : "effect") + " is registered as \"" + name + "\"");
		}
		return s;
	}

	/// <summary>
	/// The clip's own volume times the effect or music volume, or 0 while muted.
	/// </summary>
	private float TargetVolume(ClipSource s)
	{
		return mMuted ? 0f : s.clip.volume * (s.isMusic ? mMusicVolume : mEffectVolume);
	}

	/// <summary>
	/// Resumes a paused source, starts a silent one (restart also starts a playing one again), and
	/// fades it to its volume. Cancels a pending stop or pause.
	/// </summary>
	private void Play(ClipSource s, float fadeTime, bool restart)
	{
		s.request++;
		s.fadingOut = false;

		if (s.paused)
		{
			s.paused = false;
			s.source.UnPause();
		}
		else if (restart || !s.source.isPlaying)
		{
			if (fadeTime > 0f)
			{
				s.source.volume = 0f;
			}
			s.source.Play();
		}

		Helper.FadeClip(s.source, fadeTime, TargetVolume(s));
	}

	/// <summary>
	/// Fades a playing source to silence, then stops or pauses it. Stopping a paused source stops
	/// it at once; a source that is neither playing nor paused is left alone.
	/// </summary>
	private void FadeOut(ClipSource s, float fadeTime, bool pause)
	{
		if (!s.source.isPlaying)
		{
			if (s.paused && !pause)
			{
				s.request++;
				s.paused = false;
				s.source.Stop();
				s.source.volume = TargetVolume(s);
			}
			return;
		}

		int request = ++s.request;
		s.fadingOut = true;
		Helper.FadeClip(s.source, fadeTime, 0f, s.clip.referenceName, delegate
		{
			FinishFadeOut(s, request, pause);
		});
	}

	/// <summary>
	/// Runs when a fade-out ends or is cut short; does nothing if a later play, pause or stop has
	/// superseded the request.
	/// </summary>
	private void FinishFadeOut(ClipSource s, int request, bool pause)
	{
		if (s.request != request)
		{
			return;
		}

		s.fadingOut = false;
		if (pause)
		{
			s.paused = true;
			s.source.Pause();
		}
		else
		{
			s.source.Stop();
			// Back at its volume, so a caller that plays the source itself is heard.
			s.source.volume = TargetVolume(s);
		}
	}

	/// <summary>
	/// Sets the sources of the table to their current volume, cutting short any fade-in; paused
	/// sources stay silent until resumed and sources fading out keep fading to silence.
	/// </summary>
	private void ApplyVolumes(Dictionary<string, ClipSource> table)
	{
		foreach (ClipSource s in table.Values)
		{
			if (!s.paused && !s.fadingOut)
			{
				Helper.FadeClip(s.source, 0f, TargetVolume(s));
			}
		}
	}
	#endregion

	#region Utility Classes
	/// <summary>
	/// One registered clip and the source that plays it.
	/// </summary>
	private class ClipSource
	{
		public ExtendedAudioClip clip;
		public AudioSource source;
		public bool isMusic;
		public bool paused;
		// True while a stop or pause waits for its fade-out.
		public bool fadingOut;
		// Bumped by every play, pause and stop, so the end of a superseded fade does nothing.
		public int request;
	}
	#endregion
}
