/*
 * Shows a completion screen for the building whose id BuildingManager.HandleOneTimeEvent returns.
 * Level 1 counts as new construction and any other level as an upgrade. That choice picks the
 * title and subtitle keys and whether the old-to-new level display is shown. The localised
 * subtitle templates are fetched once and cached for later showings.
 */
using UnityEngine;

public class ConstructionComplete : ProjectScreenBase
{
	private const string LOCAL_BUILDING_TITLE = "Construction.BuildTitle";
	private const string LOCAL_UPGRADING_TITLE = "Construction.UpgradeTitle";
	private const string LOCAL_BUILDING_SUBTITLE = "Construction.BuildSubTitle";
	private const string LOCAL_UPGRADING_SUBTITLE = "Construction.UpgradeSubTitle";
	private const string BUILDING_KEY = "[BuildingName]";
	private const string LEVEL_KEY = "[x]";
	public UILabel _titleLabel;
	public UILabel _titleLabelShadow;

	public UILabel _buildingNameLabel;
	public UILabel _buildingNameLabelShadow;

	public UILabel _subTitleLabel;

	public UISprite _buildingSprite;

	public UISprite _levelsSprite;
	public UILabel _oldLevelLabel;
	public UILabel _newLevelLabel;

	private string _baseBuildingSubtitle;
	private string _baseUpgradeingSubtitle;

	protected override void OnShowScreen()
	{
		base.OnShowScreen();
		string buildingId = BuildingManager.Instance.HandleOneTimeEvent();
		BuildingData building = BuildingManager.Instance.getBuilding( buildingId );

		// A building at level 1 has just been built; any higher level can only have come from an
		// upgrade.
		bool isNewBuilding = building._buildingLevel == 1;

		ensureBaseStrings();
		string subTitle = isNewBuilding ? _baseBuildingSubtitle : _baseUpgradeingSubtitle;
		// The template placeholders are filled in turn; at level 3, "[x]" becomes "3" and
		// "[BuildingName]" the localised name.
		subTitle = subTitle.Replace( BUILDING_KEY, building._pLocalisedName );
		subTitle = subTitle.Replace( LEVEL_KEY , building._buildingLevel.ToString());

		_subTitleLabel.text = subTitle;

		_buildingSprite.spriteName = building._name;

		_buildingNameLabel.text = building._pLocalisedName;
		// Shadow labels copy the main labels so the two stay identical.
		_buildingNameLabelShadow.text = _buildingNameLabel.text;

		_titleLabel.text = LocalisationFacade.Instance.GetString( isNewBuilding ? LOCAL_BUILDING_TITLE : LOCAL_UPGRADING_TITLE );
		_titleLabelShadow.text = _titleLabel.text;

		_levelsSprite.gameObject.SetActive( !isNewBuilding );

		if (isNewBuilding)
		{
			return;
		}
		// The previous level is derived by subtracting one, so level 4 shows "Lvl 3" next to "Lvl
		// 4".
		_oldLevelLabel.text = "Lvl " + (building._buildingLevel - 1).ToString();
		_newLevelLabel.text = "Lvl " + building._buildingLevel.ToString();
	}

	public override void OnBackPressed()
	{
		SoundGUIBack();
		navigate( "Back" );
	}

	/// <summary>
	/// Caches both subtitle templates; if localisation returns empty, the lookup is simply repeated
	/// on the next showing.
	/// </summary>
	private void ensureBaseStrings()
	{
		if(string.IsNullOrEmpty( _baseBuildingSubtitle ))
		{
			_baseBuildingSubtitle = LocalisationFacade.Instance.GetString( LOCAL_BUILDING_SUBTITLE );
		}
		if(string.IsNullOrEmpty( _baseUpgradeingSubtitle ))
		{
			_baseUpgradeingSubtitle = LocalisationFacade.Instance.GetString( LOCAL_UPGRADING_SUBTITLE );
		}
	}
}
