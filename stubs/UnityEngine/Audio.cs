// Part of a plain stand-in of the Unity engine: audio clips and sources (silent; only time advances).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A sound asset: only its sample count and rate matter here (no samples are kept).</summary>
	public class AudioClip : Object
	{
		private int mSamples;
		private int mFrequency;
		private int mChannels;

		/// <summary>A blank placeholder clip, one second long.</summary>
		public AudioClip()
			: this("", 44100, 1, 44100)
		{
		}

		private AudioClip(string name, int samples, int channels, int frequency)
		{
			this.name = name;
			mSamples = samples;
			mChannels = channels;
			mFrequency = frequency;
		}

		/// <summary>Length in seconds (samples / frequency).</summary>
		public float length { get { return mFrequency > 0 ? (float)mSamples / mFrequency : 0f; } }
		/// <summary>Samples per channel.</summary>
		public int samples { get { return mSamples; } }
		public int frequency { get { return mFrequency; } }
		public int channels { get { return mChannels; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip(name, lengthSamples, channels, frequency);
		}
	}

	/// <summary>
	/// Plays a clip silently: while playing and not paused, <see cref="time"/> advances by the real
	/// frame time times <see cref="pitch"/> (audio ignores Time.timeScale); a non-looping source stops
	/// at the clip's end, a looping one wraps. A source on a destroyed or inactive object, or a
	/// disabled source, stops.
	/// </summary>
	public class AudioSource : Behaviour
	{
		private static readonly List<AudioSource> mSources = new List<AudioSource>();

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;

		private bool mPlaying;
		private bool mPaused;
		private float mTime;

		public AudioSource()
		{
			mSources.Add(this);
		}

		/// <summary>Playing and not paused.</summary>
		public bool isPlaying { get { return mPlaying && !mPaused; } }

		/// <summary>Position in the clip, in seconds.</summary>
		public float time
		{
			get { return mTime; }
			set { mTime = value; }
		}

		/// <summary>Resumes a paused source; otherwise starts the clip from its beginning.</summary>
		public void Play()
		{
			if (!CanPlay())
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if (mPlaying && mPaused)
			{
				mPaused = false;
				return;
			}
			mPlaying = clip != null;
			mPaused = false;
			mTime = 0f;
		}

		public void Stop()
		{
			mPlaying = false;
			mPaused = false;
			mTime = 0f;
		}

		public void Pause()
		{
			mPaused = mPlaying;
		}

		public void UnPause()
		{
			mPaused = false;
		}

		private bool CanPlay()
		{
			return this != null && enabled && gameObject.activeInHierarchy && !gameObject.isPrefab;
		}

		/// <summary>Advances every playing source by one frame of real time (Engine.OnFrame).</summary>
		internal static void Advance(float unscaledDelta)
		{
			foreach (AudioSource source in mSources.ToArray())
			{
				if (source == null)
				{
					source.mPlaying = false;
					mSources.Remove(source);
					continue;
				}
				if (!source.mPlaying)
					continue;
				if (!source.CanPlay() || source.clip == null)
				{
					source.Stop();
					continue;
				}
				if (source.mPaused)
					continue;
				float length = source.clip.length;
				source.mTime += unscaledDelta * source.pitch;
				if (source.mTime < length)
					continue;
				if (source.loop && length > 0f)
					source.mTime %= length;
				else
					source.Stop();
			}
		}

		/// <summary>Forgets every source (Engine.Reset).</summary>
		internal static void Clear()
		{
			mSources.Clear();
		}
	}
}
