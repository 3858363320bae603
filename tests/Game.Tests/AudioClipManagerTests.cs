using UnityEngine;
using Xunit;

public class AudioClipManagerTests
{
	/// <summary>
	/// Builds a two-second mono clip (44100 * 2 samples at 44100 Hz) at volume 0.5, whose reference
	/// name is the given name.
	/// </summary>
	private static ExtendedAudioClip Clip(string name, bool looping = false)
	{
		return new ExtendedAudioClip { clip = AudioClip.Create(name, 44100 * 2, 1, 44100, false), referenceName = name, looping = looping, volume = 0.5f };
	}

	[Fact]
	public void EffectsPlayPauseResumeAndFollowTheEffectVolume()
	{
		Fresh.Start();
		AudioClipManager audio = AudioClipManager.Instance;
		ExtendedAudioClip chew = Clip("chew");
		audio.AddEffect(chew);
		AudioSource source = audio.GetEffect("chew");
		// Adds a second clip under the same name, which must not replace the source already kept
		// for "chew".
		audio.AddEffect(Clip("chew"));
		Assert.Same(source, audio.GetEffect("chew"));
		Assert.Null(audio.GetEffect("unknown"));

		audio.PlayEffect(chew, true);
		Engine.Run(0.5f);
		audio.PauseEffect(chew);
		float pausedAt = source.time;
		Engine.Run(0.5f);
		Assert.False(audio.IsEffectPlaying("chew"));
		audio.PlayEffect(chew, true);
		Assert.True(audio.IsEffectPlaying("chew"));
		// After the pause, half a second more runs; replaying must resume at pausedAt rather than
		// restart.
		Assert.Equal(pausedAt, source.time);

		audio.EffectVolume = 0.5f;
		// Expected source volume is the clip's 0.5 times EffectVolume 0.5, giving 0.25, compared
		// to three decimals.
		Assert.Equal(0.25f, source.volume, 3);
		audio.MuteAll();
		Assert.Equal(0f, source.volume);
		audio.UnMuteAll();
		Assert.Equal(0.25f, source.volume, 3);

		audio.StopEffect("chew");
		Assert.False(audio.IsEffectPlaying("chew"));
	}

	[Fact]
	public void StopAllMusicSparesTheMarkedTrackAcrossASceneLoad()
	{
		Fresh.Start();
		Application.RegisterLevel("empty", () => { });
		AudioClipManager audio = AudioClipManager.Instance;
		ExtendedAudioClip menu = Clip("menu", true);
		ExtendedAudioClip round = Clip("round", true);
		audio.AddMusic(menu, round);
		audio.PlayMusic(menu);
		audio.PlayMusic("round");
		audio.SaveWhenStoppingAllMusic("menu");

		audio.StopAllMusic();
		Application.LoadLevel("empty");
		// Runs three seconds after the load before checking which tracks still play.
		Engine.Run(3f);

		Assert.True(audio.GetMusic("menu").isPlaying);
		Assert.False(audio.GetMusic("round").isPlaying);
		Assert.Equal(new[] { menu }, audio.GetPlayingMusic());
	}

	[Fact]
	public void SavedVolumesComeBackAfterARestart()
	{
		Fresh.Start();
		AudioClipManager.Instance.MusicVolume = 0f;
		AudioClipManager.Instance.SaveMusicVolume();
		// Effect volume is set but never saved, so after the restart it reads 1 while the saved
		// music volume stays 0.
		AudioClipManager.Instance.EffectVolume = 0f;

		Fresh.Restart();

		Assert.Equal(0f, AudioClipManager.Instance.MusicVolume);
		Assert.Equal(1f, AudioClipManager.Instance.EffectVolume);
	}
}
