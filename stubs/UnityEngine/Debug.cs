// Stand-in for UnityEngine.Debug: the log goes to standard error (and Engine.log).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string s)
		{
			Console.Error.WriteLine(s);
			Engine.log?.WriteLine(s);
		}
		public static void Log(object message) => Write(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Write("Warning: " + message);
		public static void LogError(object message) => Write("Error: " + message);
		public static void LogException(Exception exception) => Write("Exception: " + exception);
	}
}
