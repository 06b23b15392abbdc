using UnityEngine;

/// <summary>
/// Says the storage is full; the scene gives it a button to upgrade the warehouse and a way back.
/// </summary>
public class StorageFull : ProjectScreenBase
{
	public override void OnBackPressed()
	{
		SoundGUIBack();
		navigate("Back");
	}
}
