// Stands in for UnityEngine.Application (Unity 4 forms): a player on a device, its log callbacks, its
// network reachability (Engine.Offline) and level loading (scenes registered with the Engine).
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static LogCallback _logCallback;
		internal static string _loadedLevelName = "";

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isWebPlayer
		{
			get { return false; }
		}

		public static NetworkReachability internetReachability
		{
			get { return Engine.Offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static string loadedLevelName
		{
			get { return _loadedLevelName; }
		}

		// Destroys every object not marked DontDestroyOnLoad and builds the level, at the end of the
		// frame (at once outside a frame).
		public static void LoadLevel(string name)
		{
			Engine.LoadLevel(name);
		}

		// No browser here: the address is printed.
		public static void OpenURL(string url)
		{
			Console.WriteLine("[url] " + url);
		}

		// As in Unity 4, one handler at a time: a new one replaces it, null removes it.
		public static void RegisterLogCallback(LogCallback handler)
		{
			_logCallback = handler;
		}

		internal static void ClearLogCallback()
		{
			_logCallback = null;
		}

		internal static void SendLog(string condition, string stackTrace, LogType type)
		{
			if (_logCallback == null)
			{
				return;
			}
			try
			{
				_logCallback(condition, stackTrace, type);
			}
			catch (Exception exception)
			{
				// Not logged again, so that a failing callback cannot call itself for ever.
				Console.WriteLine("[error] log callback: " + exception);
			}
		}
	}
}
