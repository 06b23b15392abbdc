// Stands in for UnityEngine.Input, Touch and KeyCode: the host's finger and device keys
// (Engine.SetTouch, Engine.SetKey), read once a frame. A touch also drives KeyCode.Mouse0, as Unity's
// mouse simulation does, and a lifted touch is still listed in the frame it ends.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Alpha2 = 50,
		Alpha4 = 52,
		Mouse0 = 323
	}

	public struct Touch
	{
		internal Vector2 _position;

		public Vector2 position
		{
			get { return _position; }
		}
	}

	public static class Input
	{
		private static HashSet<KeyCode> _deviceKeys = new HashSet<KeyCode>();
		private static bool _deviceTouch;
		private static Vector2 _devicePosition;
		private static HashSet<KeyCode> _keys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> _lastKeys = new HashSet<KeyCode>();
		private static Touch[] _touches = new Touch[0];
		private static bool _touching;

		public static bool GetKey(KeyCode key)
		{
			return _keys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _keys.Contains(key) && !_lastKeys.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return !_keys.Contains(key) && _lastKeys.Contains(key);
		}

		public static int touchCount
		{
			get { return _touches.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])_touches.Clone(); }
		}

		internal static void SetTouch(bool down, Vector2 position)
		{
			_deviceTouch = down;
			_devicePosition = position;
		}

		internal static void SetKey(KeyCode key, bool down)
		{
			if (down)
			{
				_deviceKeys.Add(key);
			}
			else
			{
				_deviceKeys.Remove(key);
			}
		}

		// Samples the device for the frame that begins.
		internal static void BeginFrame()
		{
			HashSet<KeyCode> last = _lastKeys;
			_lastKeys = _keys;
			_keys = last;
			_keys.Clear();
			_keys.UnionWith(_deviceKeys);
			if (_deviceTouch)
			{
				_keys.Add(KeyCode.Mouse0);
			}
			bool wasTouching = _touching;
			_touching = _deviceTouch;
			if (_touching || wasTouching)
			{
				Touch touch = new Touch();
				touch._position = _devicePosition;
				_touches = new Touch[] { touch };
			}
			else
			{
				_touches = new Touch[0];
			}
		}

		internal static void Reset()
		{
			_deviceKeys.Clear();
			_deviceTouch = false;
			_keys.Clear();
			_lastKeys.Clear();
			_touches = new Touch[0];
			_touching = false;
		}
	}
}
