/// <summary>
/// Holds the one registered service of each facade type (the flow, sign-in, analytics).
/// </summary>
public static class Facades<T> where T : class
{
	private static T _instance;

	public static T Instance
	{
		get { return _instance; }
	}

	public static void Register(T facade)
	{
		_instance = facade;
	}
}
