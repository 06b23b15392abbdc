// Stands in for the CodeStage Anti-Cheat Toolkit's ObscuredCheatingDetector: it runs only once added to a
// GameObject, which this game never does, so obscured values are never cross-checked.
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public class ObscuredCheatingDetector : MonoBehaviour
	{
		static ObscuredCheatingDetector _instance;

		public static ObscuredCheatingDetector Instance
		{
			get { return _instance; }
		}

		public static bool isRunning
		{
			get { return _instance != null; }
		}

		void Awake()
		{
			_instance = this;
		}

		public void OnCheatingDetected()
		{
			Debug.LogWarning("ObscuredCheatingDetector: an obscured value was changed from outside");
		}
	}
}
