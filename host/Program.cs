using System;

/// <summary>
/// The start. Boots the game at the splash scene (or at the scene given, e.g. "obb" for the
/// expansion-file loader or "game" for a round) and runs it from commands read one a line from
/// standard input; end of input ends it.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		GameHost host = new GameHost();
		host.Boot(args.Length > 0 ? args[0] : "splash");
		string line;
		while (!host.finished && (line = Console.ReadLine()) != null)
		{
			host.Execute(line);
		}
		if (!host.finished)
		{
			host.Execute("quit");
		}
		return 0;
	}
}
