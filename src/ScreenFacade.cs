using UnityEngine;

/// <summary>
/// Screen-wide events. _onLocationChangeComplete is raised after every navigation, once the new
/// screens have finished showing. Handlers left on destroyed objects are dropped.
/// </summary>
public static class ScreenFacade
{
	public static event System.Action _onLocationChangeComplete;

	public static void raiseLocationChangeComplete()
	{
		if (_onLocationChangeComplete == null)
		{
			return;
		}
		System.Delegate[] handlers = _onLocationChangeComplete.GetInvocationList();
		for (int i = 0; i < handlers.Length; i++)
		{
			System.Action handler = (System.Action)handlers[i];
			Object owner = handler.Target as Object;
			if (handler.Target is Object && owner == null)
			{
				_onLocationChangeComplete -= handler;
				continue;
			}
			handler();
		}
	}
}
