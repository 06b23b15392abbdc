using UnityEngine;

/// <summary>
/// Tells the game about the device's state outside it: whether the network can be reached.
/// </summary>
public class ExternalMessageHandler : MonoBehaviour
{
	private static ExternalMessageHandler _instance;

	public static ExternalMessageHandler Instance
	{
		get
		{
			return _instance;
		}
	}

	public bool _pIsOnline
	{
		get
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}
	}

	private void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void OnDestroy()
	{
		_instance = null;
	}
}
