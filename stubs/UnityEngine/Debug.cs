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
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Write("Warning: " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Write("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Write("Exception: " + exception);
		public static void LogException(Exception exception, Object context) => LogException(exception);
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError("Assertion failed: " + message); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
	}
}
