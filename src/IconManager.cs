/*
 * Keeps one persistent instance that holds two sprite atlases and icon names set in the inspector.
 * It resolves an icon string of the form prefix.name: the prefix picks the atlas and the rest is
 * the sprite name.
 */
using UnityEngine;

public class IconManager : MonoBehaviour
{
    private static IconManager _instance;
	public static IconManager Instance
    { 
        get { return _instance; }
    }

	public UIAtlas _atlasUnits, _atlasHUD;
	
	public string _denariiIcon;
	public string _foodIcon;
	public string _woodIcon;
	public string _gemsIcon;
	public string _numTroopsIcon;
	public string _numArtilleryIcon;
	public string _woodBuildingIcon;
	public string _unitEnhancerBuildingIcon;
	public string _warehouseBuildingIcon;
	public string _officersHouseBuildingIcon;
	public string _legionaryTroopIcon;
	public string _veliteTroopIcon;
	public string _auxiliaryTroopIcon;
	public string _pilumThrowerTroopIcon;
	public string _ballistaTroopIcon;
	public string _onagerTroopIcon;
	public string _burningPigsTroopIcon;
	public string _praetorianTroopIcon;
	public string _doubleTrainingIcon;
	public string _macroSpecialAbility_2;
	public string _macroSpecialAbility_3;
	public string _catoSpecialAbility_1;
	public string _catoSpecialAbility_2;
	public string _catoSpecialAbility_3;
	
	void Awake()
	{
		// The most recent Awake takes the static slot, and DontDestroyOnLoad keeps that object
		// across scene loads.
		_instance = this;

		DontDestroyOnLoad( gameObject ); 
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	/// <summary>
	/// A null icon falls back to the units atlas, the same as any prefix other than HUD.
	/// </summary>
	public UIAtlas GetSpriteAtlas( string icon )
	{
		if( icon == null )
		{
			return _atlasUnits;	
		}
		
		string[] split = icon.Split( new char[] { char.Parse( "." ) } );
		
		
		// With no period, split[0] is the whole string, so only the exact string "HUD" picks the
		// HUD atlas. "HUD.Coin" picks it too, and "Coin" goes to units.
		switch( split[ 0 ] )
		{
			case "HUD" :
			{
				return _atlasHUD;		
			}
			default :
			{
				return _atlasUnits;		
			}
		}
	}
	
	/// <summary>
	/// Returns the part after the first period, so "HUD.Coin" gives "Coin". Any text after a second
	/// period is dropped, so "HUD.A.B" gives "A".
	/// </summary>
	public string GetSpriteName( string icon )
	{
		if ( icon == null )
		{
			return null;	
		}
		
		string[] split = icon.Split( new char[] { char.Parse( "." ) } );
		
		if ( split.Length == 1 )
		{
			// just return the name as there is no period
			return split[ 0 ];	
		}
		else
		{
			return split[ 1 ];
		}
		
	}
}
