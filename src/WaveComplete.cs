using UnityEngine;

/// <summary>
/// Between skirmish waves: the wave just cleared and the loot gathered so far; fight the next wave, or
/// leave with the loot for the results.
/// </summary>
public class WaveComplete : ProjectScreenBase
{
	private const string WAVE_NODE = "SkirmishResults.WaveLabel";
	private const string VALUE_NODE = "[X]";

	public UILabel _waveLabel;
	public UILabel _denariiLabel;
	public UILabel _foodLabel;
	public UILabel _woodLabel;
	public UILabel _gemsLabel;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();

		int wave = SkirmishManager.Instance._pCurrentWave;
		_waveLabel.text = LocalisationFacade.Instance.GetString(WAVE_NODE).Replace(VALUE_NODE, wave.ToString());
		_denariiLabel.text = SkirmishManager.Instance.getCurrencySumOf(Currencies.DENARII, wave).ToString();
		_foodLabel.text = SkirmishManager.Instance.getCurrencySumOf(Currencies.FOOD, wave).ToString();
		_woodLabel.text = SkirmishManager.Instance.getCurrencySumOf(Currencies.WOOD, wave).ToString();
		_gemsLabel.text = SkirmishManager.Instance.getCurrencySumOf(Currencies.GEMS, wave).ToString();
	}

	public void OnNextWavePressed()
	{
		SoundGUIPress();
		BattleGameplayController._pInstance.StartNextSkirmishWave();
		navigate("Continue");
	}

	public void OnLeavePressed()
	{
		SoundGUIPress();
		SkirmishResults.DID_ABORT = true;
		navigate("SkirmishResults");
	}
}
