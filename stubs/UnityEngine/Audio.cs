// Stands in for Unity's audio types (AudioSource, AudioListener, AudioClip, AudioRolloffMode): they
// hold their settings and play silently, a source counting as playing for its clip's length.
namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0,
		Linear = 1,
		Custom = 2
	}

	public class AudioClip : Object
	{
		private float _length;

		internal AudioClip(string name, float length)
		{
			this.name = name;
			_length = length;
		}

		public float length
		{
			get { return _length; }
		}
	}

	public static class AudioListener
	{
		private static float _volume = 1f;

		public static float volume
		{
			get { return _volume; }
			set { _volume = value; }
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public float pitch = 1f;
		public bool mute;
		public int priority = 128;
		public bool bypassEffects;
		public float dopplerLevel = 1f;
		public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		public float panLevel = 1f;
		public float spread;
		public float pan;
		public bool ignoreListenerVolume;

		private bool _isPlaying;
		private float _startTime;

		// Playing from Play until Stop or, unless it loops, until the clip has run through at its
		// pitch; audio runs on real time, so it goes on while the game is paused.
		public bool isPlaying
		{
			get
			{
				if (!_isPlaying || clip == null)
				{
					return false;
				}
				return loop || (Time.realtimeSinceStartup - _startTime) * System.Math.Abs(pitch) < clip.length;
			}
		}

		public void Play()
		{
			_isPlaying = true;
			_startTime = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			_isPlaying = false;
		}
	}
}
