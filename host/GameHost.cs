using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the Unity player's part: registers a builder for every scene the game loads, runs frames
/// at 60 per second of game time and turns commands into the player's input.
/// Commands: wait &lt;seconds&gt;, click &lt;object name or path&gt;, touch &lt;x&gt; &lt;y&gt;,
/// drag &lt;x&gt; &lt;y&gt;, release, key &lt;KeyCode&gt;, show, quit.
/// </summary>
public class GameHost
{
	/// <summary>
	/// Settings come from the environment: GAME_DATA_PATH (where saved data lives) and
	/// GAME_LANGUAGE (the system language the game sees, a SystemLanguage name).
	/// </summary>
	public GameHost()
	{
		string dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
		if (!string.IsNullOrEmpty(dataPath))
		{
			Application.persistentDataPath = dataPath;
		}
		string language = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
		if (!string.IsNullOrEmpty(language))
		{
			Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language, true);
		}
		Engine.frameTime = 1f / 60f;
		Scenes.Register();
	}

	/// <summary>
	/// The setting GAME_PAGE_URL: the address PageUpdater refreshes the shipped pages from (empty
	/// when unset, so a refresh fails and the local copy stays).
	/// </summary>
	public static string pageURL
	{
		get
		{
			return Environment.GetEnvironmentVariable("GAME_PAGE_URL") ?? string.Empty;
		}
	}

	/// <summary>
	/// True once the game has quit, by itself or by the quit command.
	/// </summary>
	public bool finished
	{
		get
		{
			return Application.quitRequested;
		}
	}

	/// <summary>
	/// Loads the first scene and runs its first frame.
	/// </summary>
	public void Boot(string firstScene)
	{
		Application.LoadLevel(firstScene);
		Engine.Step();
	}

	/// <summary>
	/// Runs one command line; what it prints goes to standard output.
	/// </summary>
	public void Execute(string line)
	{
		string[] words = line.Trim().Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
		switch (words[0])
		{
			case "wait":
				Wait(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
				break;
			case "click":
				Click(argument);
				break;
			case "touch":
				Touch(Point(argument));
				break;
			case "drag":
				Drag(Point(argument));
				break;
			case "release":
				Release();
				break;
			case "key":
				Key((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
				break;
			case "show":
				Console.Write(Show());
				break;
			case "quit":
				// The player quits as Unity's does: OnApplicationQuit, every object destroyed, and the preferences written.
				Application.Quit();
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
	}

	/// <summary>
	/// Runs frames for that many seconds of unscaled time, stopping early when the game quits.
	/// </summary>
	public void Wait(float seconds)
	{
		for (float waited = 0f; waited < seconds && !finished; waited += Engine.frameTime)
		{
			Engine.Step();
		}
	}

	/// <summary>
	/// Presses the pointer at a screen point (pixels from the bottom left) for one frame.
	/// </summary>
	public void Touch(Vector2 screenPoint)
	{
		Input.mousePosition = screenPoint;
		Input.SetMouseButton(0, true);
		Engine.Step();
	}

	/// <summary>
	/// Moves the held pointer to a screen point for one frame.
	/// </summary>
	public void Drag(Vector2 screenPoint)
	{
		Input.mousePosition = screenPoint;
		Engine.Step();
	}

	/// <summary>
	/// Lifts the pointer for one frame.
	/// </summary>
	public void Release()
	{
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	/// <summary>
	/// Presses a key for one frame.
	/// </summary>
	public void Key(KeyCode key)
	{
		Input.PressKey(key);
		Engine.Step();
	}

	/// <summary>
	/// Touches and releases the pointer over the middle of an active object's click area, found by
	/// name or path. As for a player, whatever lies on top there takes the click. While the pointer
	/// is held (a touch with no release) it presses nothing.
	/// </summary>
	public bool Click(string nameOrPath)
	{
		GameObject target = GameObject.Find(nameOrPath);
		if (target == null)
		{
			Console.WriteLine("click: no active object " + nameOrPath);
			return false;
		}
		if (Input.GetMouseButton(0))
		{
			Console.WriteLine("click: the pointer is still held; release it first");
			return false;
		}
		Touch(ScreenPointOf(target));
		GameObject pressed = UICamera.currentTouch.pressed;
		Release();
		if (pressed != target)
		{
			Console.WriteLine("click: " + nameOrPath + " is covered by " + (pressed != null ? pressed.name : "nothing that takes touches"));
			return false;
		}
		return true;
	}

	/// <summary>
	/// The screen point over the middle of an object's collider (or its position).
	/// </summary>
	public static Vector2 ScreenPointOf(GameObject target)
	{
		Vector3 world = target.transform.position;
		BoxCollider box = target.GetComponent<BoxCollider>();
		Collider2D collider = target.GetComponent<Collider2D>();
		if (box != null)
		{
			world = box.bounds.center;
		}
		else if (collider != null)
		{
			world = collider.bounds.center;
		}
		return UICamera.mainCamera.WorldToScreenPoint(world);
	}

	/// <summary>
	/// The loaded scene as text: every active object, indented under its parent, with its label's
	/// text in quotes, its sprite's name in brackets, and "(hidden)" where its widget or panel
	/// shows nothing.
	/// </summary>
	public string Show()
	{
		StringBuilder text = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>())
		{
			if (go.transform.parent == null)
			{
				Describe(go.transform, 0, text);
			}
		}
		return text.ToString();
	}

	private static void Describe(Transform transform, int depth, StringBuilder text)
	{
		text.Append(' ', depth * 2).Append(transform.name);
		UILabel label = transform.GetComponent<UILabel>();
		UISprite sprite = transform.GetComponent<UISprite>();
		UIWidget widget = transform.GetComponent<UIWidget>();
		UIPanel panel = transform.GetComponent<UIPanel>();
		if (label != null)
		{
			text.Append(" \"").Append(label.text).Append('"');
		}
		if (sprite != null)
		{
			text.Append(" [").Append(sprite.spriteName).Append(']');
		}
		if ((widget != null && !widget.isVisible) || (panel != null && panel.alpha <= 0f))
		{
			text.Append(" (hidden)");
		}
		text.Append('\n');
		foreach (Transform child in transform)
		{
			if (child.gameObject.activeSelf)
			{
				Describe(child, depth + 1, text);
			}
		}
	}

	private static Vector2 Point(string argument)
	{
		string[] numbers = argument.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		return new Vector2(float.Parse(numbers[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(numbers[1], System.Globalization.CultureInfo.InvariantCulture));
	}
}
