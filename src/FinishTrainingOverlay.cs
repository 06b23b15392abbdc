/*
 * Overlay that spends gems to finish a troop's training at once. The static TROOP_ID must be set
 * before it is shown. setText runs on show and on every PollUpdate: it resolves the troop once,
 * recomputes the gem cost from the remaining progress, and closes the overlay when training has
 * ended. Paying subtracts the cost, finishes training and returns.
 */
using UnityEngine;
using GameDefines;

public class FinishTrainingOverlay : ProjectScreenBase
{
	private static string NOT_SET = "NotSet";
	private const string GEM_INSERT = "[X]";
	private const string TROOP_NAME = "[TROOP_NAME]";

	///Identifier for the troop being processed
	public static string TROOP_ID = NOT_SET;

	public UILabel _bodyText;
	public UILabel _buttonText;
	public UILabel _timeText;

	public UILabel _unitTitle;
	public UISprite _unitImage;

	public UIButton _gemsButton;

	/// <summary>
	/// Last computed cost; it keeps its previous value whenever progress is reported as negative.
	/// </summary>
	private int _gemCost;
	private TroopData _troopData;

	private string _baseBodyText = NOT_SET;
	private string _baseButtonText = NOT_SET;

	public override void PollUpdate()
	{
		setText();
	}

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		setText();
		// Enabled when the player can afford the cost, or when the biller is ready so that a
		// shortfall can lead to the purchase screen.
		_gemsButton.isEnabled = Unibiller.Initialised || GlobalDefines.Gems._displayValue >= _gemCost;
	}

	public void OnPayPressed()
	{
		SoundGUIPress();
		if(!GlobalDefines.Gems.SubtractFromCurrency( _gemCost ))
		{
			// Without an initialised biller, a failed payment does nothing and the overlay stays
			// open.
			if(Unibiller.Initialised)
			{
				navigate( "NotEnoughGems" );
			}
			return;
		}

		ResourcesOverlay.Instance.RefreshCurrencies();

		if(TROOP_ID != NOT_SET)
		{
			TroopManager.Instance.InstantlyFinishTraining( _troopData );
		}
		// Reset so the next opening has to set the troop again.
		TROOP_ID = NOT_SET;
		BaseBuilding.Instance.suspendRaycast();
		OnBackPressed();
	}

	public override void OnBackPressed()
	{
		// Cleared so the next showing looks the troop up again from TROOP_ID.
		_troopData = null;
		BaseBuilding.Instance.suspendRaycast();
		base.OnBackPressed();
	}

	private void setText()
	{
		// If training ended while the overlay was open, the overlay closes itself.
		if(_troopData != null && !_troopData._pIsTraining)
		{
			OnBackPressed();
			return;
		}

		if(_baseBodyText == NOT_SET)
		{
			_baseBodyText = LocalisationFacade.Instance.GetString( "FinishTraining.FastTrainingBody" );
		}
		if(_baseButtonText == NOT_SET)
		{
			_baseButtonText = LocalisationFacade.Instance.GetString( "Generic.xGems" );
		}
		if(_troopData == null)
		{
			_troopData = TroopManager.Instance.getTroop( TROOP_ID );
		}
		// TROOP_ID may not resolve to a troop; the labels are then left untouched.
		if(_troopData == null)
		{
			return;
		}

		calculateGemCost();
		string trainingTitle = LocalisationFacade.Instance.GetString("TroopNames." + _troopData._name);
		_unitTitle.text = trainingTitle;
		_unitImage.spriteName = TROOP_ID;
		
		_bodyText.text = _baseBodyText.Replace(TROOP_NAME,trainingTitle).Replace( GEM_INSERT, _gemCost.ToString() );
		_buttonText.text = _gemCost.ToString();
		_timeText.text = TimeManager.FormatTime( (int)TimeManager.Instance.GetSecondsRemaining( _troopData._pTrainingTimeEvent ), false, true, false );
	}

	/// <summary>
	/// The cost is one gem per ten resources of the troop's total cost, scaled by the remaining
	/// fraction and rounded up. For example, 300+150+50 = 500 gives 50, and at progress 0.25 that
	/// becomes 50 × 0.75 = 37.5, so 38 gems.
	/// </summary>
	private void calculateGemCost()
	{
		float progress = _troopData.getTrainingProgress();
		if(progress < 0)
		{
			return;
		}

		int totalResources = _troopData._troopCost._denariiCost + _troopData._troopCost._foodCost + _troopData._troopCost._woodCost;
		float resourceCost = totalResources / 10.0f;
		_gemCost = Mathf.CeilToInt(resourceCost * (1-progress));
	}
}
