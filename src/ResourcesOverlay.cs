using UnityEngine;
using GameDefines;

/// <summary>
/// The fort's currency bar. The flash objects sit on the counters; collected resources fly to them.
/// </summary>
public class ResourcesOverlay : ProjectScreenBase
{
	private static ResourcesOverlay _instance;

	public UILabel _denariiLabel;
	public UILabel _foodLabel;
	public UILabel _woodLabel;
	public UILabel _gemsLabel;

	public GameObject _denariiFlash;
	public GameObject _foodFlash;
	public GameObject _woodFlash;

	public static ResourcesOverlay Instance
	{
		get { return _instance; }
	}

	private void Awake()
	{
		_instance = this;
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		RefreshCurrencies();
	}

	/// <summary>
	/// Balances change behind the bar too (a daily reward, a battle's loot), so it keeps up while shown.
	/// </summary>
	public override void PollUpdate()
	{
		base.PollUpdate();
		RefreshCurrencies();
	}

	public void RefreshCurrencies()
	{
		_denariiLabel.text = GlobalDefines.Denarii._displayValue.ToString();
		_foodLabel.text = GlobalDefines.Food._displayValue.ToString();
		_woodLabel.text = GlobalDefines.Wood._displayValue.ToString();
		_gemsLabel.text = GlobalDefines.Gems._displayValue.ToString();
	}

	/// <summary>
	/// Takes what the building has produced into the currencies (null: nothing to take) and shows
	/// the new totals.
	/// </summary>
	public void collectResourcesFrom(BuildingData building)
	{
		if (building != null)
		{
			building.CollectResources();
		}
		RefreshCurrencies();
	}
}
