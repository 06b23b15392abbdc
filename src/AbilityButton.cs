using UnityEngine;

/// <summary>
/// One officer-ability button. Its cooldown is the TimeManager event named by _abilityKey; while
/// it runs, the ability costs gems, so the button shows the price and the cooldown fill and is
/// usable only when the player can pay.
/// </summary>
public class AbilityButton : MonoBehaviour
{
	public string _abilityKey;
	public UIButton _button;
	public UISprite _cooldownFill;
	public GameObject _highlight;
	public UILabel _gemPriceLabel;

	private bool _enabled = true;

	/// <summary>
	/// The gems that using the ability costs while it cools down (the amounts BattleModeHUD takes).
	/// </summary>
	private static int getGemPrice(string abilityKey)
	{
		switch (abilityKey)
		{
			case "CatoSpecial1":
				return 5;
			case "CatoSpecial2":
				return 7;
			case "CatoSpecial3":
				return 20;
			case "MacroSpecial1":
				return 2;
			case "MacroSpecial2":
				return 10;
			case "MacroSpecial3":
				return 15;
		}
		return 0;
	}

	public static bool hasEnoughGems(string abilityKey)
	{
		return GameDefines.GlobalDefines.Gems._displayValue >= getGemPrice(abilityKey);
	}

	// Starts or restarts the cooldown, in real time that lasts across runs.
	public void lockButtonFor(int seconds)
	{
		TimeManager.Instance.AddTimeEvent(_abilityKey, seconds);
		updateEnabledState();
	}

	public void UpdateHighlight(bool on)
	{
		_highlight.SetActive(on);
	}

	public void updateEnabledState()
	{
		bool coolingDown = TimeManager.Instance.HasTimeEvent(_abilityKey);
		_cooldownFill.fillAmount = coolingDown ? 1f - TimeManager.Instance.GetDecimalProgress(_abilityKey) : 0f;
		_gemPriceLabel.gameObject.SetActive(coolingDown);
		_gemPriceLabel.text = getGemPrice(_abilityKey).ToString();
		_button.isEnabled = _enabled && (!coolingDown || hasEnoughGems(_abilityKey));
	}

	public void setEnabled(bool enabled)
	{
		_enabled = enabled;
		updateEnabledState();
	}
}
