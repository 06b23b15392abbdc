// Stands in for UnityEngine.Time: every frame lasts 1/30 s of real time; game time goes at
// timeScale times that, and FixedUpdate steps of 1/30 s of game time come at most once a frame.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FRAME = 1f / 30f;

		private static int _frameCount;
		private static double _time;
		private static float _deltaTime;
		private static float _timeScale = 1f;
		private static float _fixedTimeDue;

		public static float deltaTime
		{
			get { return _deltaTime; }
		}

		public static float time
		{
			get { return (float)_time; }
		}

		// Unscaled: 1/30 s a frame, whatever timeScale is.
		public static float realtimeSinceStartup
		{
			get { return (float)(_frameCount / 30.0); }
		}

		public static float fixedDeltaTime
		{
			get { return FRAME; }
		}

		public static float timeScale
		{
			get { return _timeScale; }
			set { _timeScale = value; }
		}

		public static int frameCount
		{
			get { return _frameCount; }
		}

		internal static void Reset()
		{
			_frameCount = 0;
			_time = 0.0;
			_deltaTime = 0f;
			_timeScale = 1f;
			_fixedTimeDue = 0f;
		}

		internal static void BeginFrame()
		{
			_frameCount++;
			_deltaTime = FRAME * _timeScale;
			_time += _deltaTime;
			_fixedTimeDue += _deltaTime;
		}

		// Whether a FixedUpdate step falls in this frame.
		internal static bool TakeFixedStep()
		{
			if (_fixedTimeDue < FRAME * 0.999f)
			{
				return false;
			}
			_fixedTimeDue = Mathf.Clamp(_fixedTimeDue - FRAME, 0f, FRAME);
			return true;
		}
	}
}
