// Part of a plain stand-in of the Unity engine: Debug, writing log lines to standard output.
using System;

namespace UnityEngine
{
	/// <summary>Writes one line per message to standard output; warnings and errors are prefixed.</summary>
	public static class Debug
	{
		/// <summary>The stand-in plays a release player.</summary>
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}

		/// <summary>Logs the exception's type and message with the frame that threw it, on one line.</summary>
		public static void LogException(Exception exception)
		{
			string trace = exception.StackTrace ?? "";
			int end = trace.IndexOf('\n');
			Console.WriteLine("Error: " + exception.GetType().FullName + ": " + exception.Message + " (" + (end < 0 ? trace : trace.Substring(0, end)).Trim() + ")");
		}
	}
}
