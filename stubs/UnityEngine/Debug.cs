// Stand-in for Unity's Debug: one line per message on standard output; UNITY_LOG_QUIET=1 keeps only errors.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static bool Quiet { get { return Environment.GetEnvironmentVariable("UNITY_LOG_QUIET") == "1"; } }

		public static void Log(object message) { if (!Quiet) Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { if (!Quiet) Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("Exception: " + exception.ToString().Replace(Environment.NewLine, " | ")); }
	}
}
