using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// What the tests share to drive the game through the host: a new player's menu, the goats on the
/// field, waiting for something to happen, the scenes loaded frame by frame, what labels and
/// sprites show, and the game's log.
/// </summary>
public static class Play
{
	public static Character Goat1
	{
		get
		{
			return CharacterSpawner.Current.spawnedCharacter1;
		}
	}

	public static Character Goat2
	{
		get
		{
			return CharacterSpawner.Current.spawnedCharacter2;
		}
	}

	/// <summary>
	/// A new player's main menu, booted through the host, its objects started.
	/// </summary>
	public static GameHost Menu()
	{
		GameHost host = Fresh.Boot("main");
		host.Wait(0.5f);
		return host;
	}

	/// <summary>
	/// Runs the host until the condition holds, for at most that many seconds, and asserts that it does.
	/// </summary>
	public static void WaitUntil(GameHost host, Func<bool> done, float seconds)
	{
		for (float waited = 0f; waited < seconds && !done(); waited += 0.05f)
		{
			host.Wait(0.05f);
		}
		Assert.True(done());
	}

	/// <summary>
	/// The scenes loaded one after the other while the host runs that long, starting with the
	/// one loaded now.
	/// </summary>
	public static string[] Loads(GameHost host, float seconds)
	{
		List<string> scenes = new List<string> { Application.loadedLevelName };
		for (float waited = 0f; waited < seconds; waited += Engine.frameTime)
		{
			host.Wait(Engine.frameTime);
			if (Application.loadedLevelName != scenes[scenes.Count - 1])
			{
				scenes.Add(Application.loadedLevelName);
			}
		}
		return scenes.ToArray();
	}

	public static string Label(string path)
	{
		return GameObject.Find(path).GetComponent<UILabel>().text;
	}

	public static string Sprite(string path)
	{
		return GameObject.Find(path).GetComponent<UISprite>().spriteName;
	}

	/// <summary>
	/// Collects what the game logs (its errors among it) until disposed.
	/// </summary>
	public static StringWriter Capture()
	{
		CapturedLog log = new CapturedLog(Console.Out);
		Console.SetOut(log);
		return log;
	}

	private sealed class CapturedLog : StringWriter
	{
		private readonly TextWriter mConsole;

		public CapturedLog(TextWriter console)
		{
			mConsole = console;
		}

		protected override void Dispose(bool disposing)
		{
			Console.SetOut(mConsole);
			base.Dispose(disposing);
		}
	}
}
