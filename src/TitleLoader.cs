using UnityEngine;

/// <summary>
/// Loading screen.
/// </summary>
public class TitleLoader : ScreenBase
{
	public UITexture _splash;
	public UITexture _androidSplash;
	
	override protected void OnShowScreen()
	{
		// Only the Android splash is enabled here; _splash is left unchanged.
		_androidSplash.enabled = true;
	}
	
	private void Update()
	{
	}
}
