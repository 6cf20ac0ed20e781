// Stand-in for the Unity engine: Debug. Each log line goes to standard output and to Host.Log;
// warnings and errors (exceptions too) are prefixed "[Warning] " / "[Error] ". Drawing is a no-op.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("[Warning] ", message); }
		public static void LogError(object message) { Write("[Error] ", message); }
		public static void LogError(object message, Object context) { Write("[Error] ", message); }
		public static void LogException(Exception exception) { Write("[Error] ", exception); }
		public static void LogException(Exception exception, Object context) { Write("[Error] ", exception); }

		public static void DrawLine(Vector3 start, Vector3 end) { }

		static void Write(string prefix, object message)
		{
			string line = prefix + (message == null ? "Null" : message.ToString());
			Console.Out.WriteLine(line);
			Host.Log.Add(line);
		}
	}
}
