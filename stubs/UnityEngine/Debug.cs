// Stands in for UnityEngine.Debug: messages are printed to standard output with a prefix and passed
// to the Application.RegisterLogCallback callback; lines are not drawn.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Write("[log] ", message, LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Write("[warning] ", message, LogType.Warning);
		}

		public static void LogError(object message)
		{
			Write("[error] ", message, LogType.Error);
		}

		public static void DrawLine(Vector3 start, Vector3 end)
		{
		}

		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		// An exception thrown out of a message is logged and the frame goes on, as in Unity.
		internal static void LogException(Exception exception)
		{
			string condition = exception.GetType().Name + ": " + exception.Message;
			Console.WriteLine("[error] " + condition + Environment.NewLine + exception.StackTrace);
			Application.SendLog(condition, exception.StackTrace, LogType.Exception);
		}

		private static void Write(string prefix, object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(prefix + text);
			Application.SendLog(text, "", type);
		}
	}
}
