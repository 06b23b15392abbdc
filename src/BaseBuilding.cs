/*
 * Drives the town screen. Each frame it turns touches on the 3D building view into taps, plays a
 * battle-button sheen while troop housing is full, and keeps HUD buttons enabled to match online,
 * Facebook login, database, store, tutorial and overlay state. A tap on a building does one of
 * three things: it collects that building's resources with a particle effect flying to the HUD
 * counter, opens the storage-full screen, or opens the upgrade overlay. Showing the screen and
 * each completed flow location change refresh the buttons, and location changes also route to the
 * construction-complete screen when timed events are pending. UpgradeBar and TroopStockOverlayFort
 * call back into it through the static Instance set in Awake.
 */
using LitJson;
using UnityEngine;

public class BaseBuilding : ProjectScreenBase
{
	private const string BASE_BUILDING_LOCATION = "FrontEndFlow.BaseBuilding";

	private const string INVITE_MESSAGE_NODE = "Share.InviteMessage";

	private const string NO_HIT = "NoHit";

	private const float RAYCAST_SUSPEND_TIME = 0.5f;

	private const float DELAY_BETWEEN_BATTLE_SHEENS = 3f;

	/// <summary>
	/// Read once when the class is first used, so a later screen resize does not change it. On a
	/// 1080-pixel-wide screen a touch may drift up to 54 pixels and still count as a tap.
	/// </summary>
	private static float MOVE_THRESHOLD = Screen.width / 20f;

	private static BaseBuilding _instance;

	public Camera _baseBuildingUICam;

	public UpgradeBar[] _upgradeBars;

	public GameObject[] _cheatObjects;

	public UILabel _versionLabel;

	public UIButton _scrollsButton;

	public UIButton _leaderboardButton;

	public UIButton _facebookButton;

	public UIButton _gemsButton;

	public UIButton _trainButton;

	public UIButton _buildButton;

	public UIButton _battleButton;

	public UIWidget _trainButtonWidget;

	public UIWidget _buildButtonWidget;

	public UISheen _battleSwordsSheen;

	public UISheen _battleButtonSheen;

	public GameObject _coinCollectFX;

	public GameObject _foodCollectFX;

	public GameObject _woodCollectFX;

	private float _trainButtonYPos = -1f;

	/// <summary>
	/// Counts down in updateRaycast, and while it is above zero touches on buildings are ignored.
	/// </summary>
	private float _raycastSuspendTimer;

	/// <summary>
	/// True while a touch gesture is in progress. This lets the first frame of a touch record its
	/// start position and the release frame decide whether it was a tap.
	/// </summary>
	private bool _wasRaycasting;

	private Vector2 _interactionStartPos;

	private Vector2 _interactionLastPos;

	/// <summary>
	/// Name of the last building the touch ray hit during the current gesture, or the "NoHit"
	/// sentinel when there is none.
	/// </summary>
	private string _lastRayHit = "NoHit";

	/// <summary>
	/// Latches the cheat key combination so gems are added once per press rather than on every
	/// frame the keys are held.
	/// </summary>
	private bool wasDown;

	/// <summary>
	/// Countdown between sheen plays. It only runs while troops are at capacity and otherwise keeps
	/// its value.
	/// </summary>
	private float _sheenTime;

	public static BaseBuilding Instance
	{
		get
		{
			return _instance;
		}
	}

	private void Awake()
	{
		_instance = this;
		// Unsubscribed in OnDestroy; without that the static event would keep calling this
		// destroyed screen.
		ScreenFacade._onLocationChangeComplete += onLocationChange;
		_trainButtonYPos = _trainButtonWidget.transform.localPosition.y;
	}

	private void OnDestroy()
	{
		_instance = null;
		ScreenFacade._onLocationChangeComplete -= onLocationChange;
	}

	protected override void Update()
	{
		base.Update();
		updateRaycast();
		refreshSpecialButtons();
		// Full means standard plus premium troops equal the standard capacity. Only then does the
		// sheen play, at once when the timer is spent and then every 3 seconds.
		int troopCapacityByType = TroopManager.Instance.getTroopCapacityByType(TroopData.eTroopDisplayStatus.STANDARD);
		int troopCount = TroopManager.Instance.getNumTroopsByType(TroopData.eTroopDisplayStatus.STANDARD) + TroopManager.Instance.getNumTroopsByType(TroopData.eTroopDisplayStatus.PREMIUM);
		if (troopCapacityByType == troopCount)
		{
			if (_sheenTime <= 0f)
			{
				_battleButtonSheen.Play();
				_battleSwordsSheen.Play();
				_sheenTime = DELAY_BETWEEN_BATTLE_SHEENS;
			}
			else
			{
				_sheenTime -= RealTime.deltaTime;
			}
		}
		// In the editor or web player, holding 4 and 2 together adds 1000 gems once and refreshes
		// the resource overlay.
		if ((Application.isEditor || Application.isWebPlayer) && Input.GetKey(KeyCode.Alpha4) && Input.GetKey(KeyCode.Alpha2))
		{
			if (!wasDown)
			{
				wasDown = true;
				GameDefines.GlobalDefines.Gems.AddToCurrency(1000);
				ResourcesOverlay.Instance.collectResourcesFrom(null);
			}
		}
		else
		{
			wasDown = false;
		}
	}

	/// <summary>
	/// Polled work that need not run every frame: train button visibility and the scroll button
	/// flash.
	/// </summary>
	public override void PollUpdate()
	{
		checkTrainButtonPosition();
		CheckScrollStatus();
	}

	/// <summary>
	/// Resets the countdown, so each call ignores building touches for the next 0.5 seconds of real
	/// time.
	/// </summary>
	public void suspendRaycast()
	{
		_raycastSuspendTimer = RAYCAST_SUSPEND_TIME;
	}

	protected override void OnShowScreen()
	{
		SoundManager.PlayConnection("BaseBuilding", false, 0);
		_versionLabel.gameObject.SetActive(false);
		base.OnShowScreen();
		// The start-screen flow variable is only set when the current flow location is the town
		// itself.
		if (Facades<FlowFacade>.Instance.CurrentLocation == "FrontEndFlow.BaseBuilding")
		{
			FlowFacade.SetFlowVariable("BaseBuildingStartScreen", "BaseBuilding");
		}
		refreshButtons();
		refreshSpecialButtons();
		refreshVisuals();
		// Starts the database only for a logged-in Facebook user with a known id, and only when it
		// is neither ready nor already starting, so repeated shows do not start it twice.
		if (Facades<FacebookFacade>.Instance._pIsLoggedIn && Facades<FacebookFacade>.Instance._pUserId != null && !DatabaseManager.Instance.IsReady && !DatabaseManager.Instance.IsInitialising)
		{
			DatabaseManager.Instance.Initialise();
		}
	}

	/// <summary>
	/// Runs every frame from Update, so each button's isEnabled is written only when its value
	/// changes. The gems button ignores overlays, while the leaderboard also needs a login and a
	/// ready database.
	/// </summary>
	public void refreshSpecialButtons()
	{
		bool isOnline = ExternalMessageHandler.Instance._pIsOnline;
		bool isLoggedIn = Facades<FacebookFacade>.Instance._pIsLoggedIn;
		bool disableAllButtons = TutorialDialog.DISABLE_ALL_BUTTONS;
		bool isOverlayShowing = _pIsOverlayShowing;
		bool facebookEnabled = !disableAllButtons && isOnline && !isOverlayShowing;
		bool leaderboardEnabled = !disableAllButtons && isLoggedIn && DatabaseManager.Instance.IsReady && isOnline && !isOverlayShowing;
		bool gemsEnabled = !disableAllButtons && Unibiller.Initialised && isOnline;
		bool scrollsEnabled = !disableAllButtons && !isOverlayShowing;
		if (_scrollsButton.isEnabled != scrollsEnabled)
		{
			_scrollsButton.isEnabled = scrollsEnabled;
		}
		if (_facebookButton.isEnabled != facebookEnabled)
		{
			_facebookButton.isEnabled = facebookEnabled;
		}
		if (_leaderboardButton.isEnabled != leaderboardEnabled)
		{
			_leaderboardButton.isEnabled = leaderboardEnabled;
		}
		if (_gemsButton.isEnabled != gemsEnabled)
		{
			_gemsButton.isEnabled = gemsEnabled;
		}
	}

	/// <summary>
	/// The train, build and battle buttons end up enabled only when the tutorial does not block
	/// buttons and no overlay is showing. The upgrade-bar gem buttons follow the tutorial flag
	/// alone.
	/// </summary>
	public void refreshButtons()
	{
		bool disableAllButtons = TutorialDialog.DISABLE_ALL_BUTTONS;
		bool isOverlayShowing = _pIsOverlayShowing;
		bool gemsEnabled = !disableAllButtons;
		_trainButton.isEnabled = !disableAllButtons;
		_buildButton.isEnabled = !disableAllButtons;
		_battleButton.isEnabled = !disableAllButtons;
		if (!disableAllButtons)
		{
			_trainButton.isEnabled = !isOverlayShowing;
			_buildButton.isEnabled = !isOverlayShowing;
			_battleButton.isEnabled = !isOverlayShowing;
		}
		for (int i = 0; i < _upgradeBars.Length; i++)
		{
			if (_upgradeBars[i]._gemsButton.isEnabled != gemsEnabled)
			{
				_upgradeBars[i]._gemsButton.isEnabled = gemsEnabled;
			}
		}
	}

	/// <summary>
	/// Refreshes building visuals, the train button and the upgrade bars, and always hides the
	/// cheat objects.
	/// </summary>
	public void refreshVisuals()
	{
		BuildingManager.Instance.UpdateVisuals();
		checkTrainButtonPosition();
		refreshUpgradeBars();
		for (int i = 0; i < _cheatObjects.Length; i++)
		{
			_cheatObjects[i].gameObject.SetActive(false);
		}
	}

	public void OnBuildPressed()
	{
		// While an upgrade is running, Build opens the finish-building overlay for that building
		// instead of the build menu.
		string nameOfBuildingUpgradeInProgress = BuildingManager.Instance.getNameOfBuildingUpgradeInProgress();
		if (!string.IsNullOrEmpty(nameOfBuildingUpgradeInProgress))
		{
			OnFinishBuildingPressed(nameOfBuildingUpgradeInProgress);
		}
		else
		{
			navigate("Build", false);
		}
	}

	public void OnTrainPressed()
	{
		navigate("Train", false);
	}

	public void OnBattlePressed()
	{
		// Makes the battle flow open on level selection before navigating there.
		FlowFacade.SetFlowVariable("BattleStartScreen", new JsonData("LevelSelect"));
		navigate("Battle", false);
		SFXTriggerManager.Instance.Fire("HUDBattleFanfare", null);
		SoundGUIPress();
	}

	public void OnFacebookPressed()
	{
		if (!(Facades<FacebookFacade>.Instance == null))
		{
			SoundGUIPress();
			// A logged-in user is sent to the author page outside the game; anyone else goes to
			// the Facebook login screen.
			if (Facades<FacebookFacade>.Instance._pIsLoggedIn)
			{
				openAuthorWebpage();
			}
			else
			{
				navigate("Facebook", false);
			}
		}
	}

	public void OnStoryPressed()
	{
		navigate("StorySegments", false);
		SoundGUIPress();
	}

	public void OnLeaderboardPressed()
	{
		// With a login but no ready database the press does nothing, not even a sound.
		if (!Facades<FacebookFacade>.Instance._pIsLoggedIn)
		{
			navigate("Facebook", false);
			SoundGUIPress();
		}
		else if (DatabaseManager.Instance.IsReady)
		{
			navigate("Leaderboard", false);
			SoundGUIPress();
		}
	}

	public void OnMoreGemsPressed()
	{
		navigate("MoreGems", false);
		SoundGUIPress();
	}

	public void OnCheatProgressPressed()
	{
		SoundGUIPress();
	}

	public void OnCheatResourcesPressed()
	{
		SoundGUIPress();
	}

	public void OnCheatBuildingsPressed()
	{
		SoundGUIPress();
	}

	public void OnCheatTroopsPressed()
	{
		TroopStockOverlayFort.Instance.RefreshBar();
		SoundGUIPress();
	}

	public void OnNextDayPressed()
	{
		SoundGUIPress();
	}

	public void OnResetEverythingPressed()
	{
	}

	public void OnFinishBuildingPressed(string buildingId)
	{
		// The overlay reads its building from this static field, so the field must be set before
		// navigating.
		FinishBuildingOverlay.BUILDING_ID = buildingId;
		navigate("FinishBuilding", false);
		SoundGUIPress();
	}

	public void OnUpgradeBuildingPressed(string buildingId)
	{
		// Set before navigating for the same reason: the overlay takes its building from this
		// static field.
		UpgradeBuildingOverlay.BUILDING_ID = buildingId;
		navigate("UpgradeBuilding", false);
		SoundGUIPress();
	}

	/// <summary>
	/// Returns the first bar that is non-null and active in the hierarchy, or null when none is
	/// showing.
	/// </summary>
	public UpgradeBar getFirstActiveUpgradeBar()
	{
		for (int i = 0; i < _upgradeBars.Length; i++)
		{
			if (_upgradeBars[i] == null || !_upgradeBars[i].gameObject.activeInHierarchy)
			{
				continue;
			}
			return _upgradeBars[i];
		}
		return null;
	}

	private void openAuthorWebpage()
	{
		// Opens the profile in the installed Facebook app when it is present, otherwise in the
		// browser.
		if (checkPackageAppIsPresent("com.facebook.katana"))
		{
			Application.OpenURL("fb://profile/000000000000000");
		}
		else
		{
			Application.OpenURL("https://www.facebook.com/officialauthorpage");
		}
	}

	/// <summary>
	/// Queries Android through JNI. It takes the current Unity activity, asks its package manager
	/// for the installed packages, and compares each package name with the given one until one
	/// matches.
	/// </summary>
	private bool checkPackageAppIsPresent(string package)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject installedPackages = packageManager.Call<AndroidJavaObject>("getInstalledPackages", new object[1] { 0 });
		int packageCount = installedPackages.Call<int>("size");
		for (int i = 0; i < packageCount; i++)
		{
			AndroidJavaObject packageInfo = installedPackages.Call<AndroidJavaObject>("get", new object[1] { i });
			string packageName = packageInfo.Get<string>("packageName");
			if (packageName.CompareTo(package) == 0)
			{
				return true;
			}
		}
		return false;
	}

	private void onLocationChange()
	{
		// Keeps the gems button shown exactly when no overlay is showing. The button is toggled
		// only when its active state equals the overlay flag; for example, an overlay showing with
		// the button active hides it.
		if (_pIsOverlayShowing == _gemsButton.gameObject.activeInHierarchy)
		{
			_gemsButton.gameObject.SetActive(!_gemsButton.gameObject.activeInHierarchy);
		}
		refreshButtons();
		refreshSpecialButtons();
		// Time events are cleaned before checking for unhandled ones. So the construction-complete
		// screen opens only for events still pending, after the tutorial and only at the town
		// location.
		BuildingManager.Instance.cleanTimeEventList();
		if (TutorialManager.Instance._pIsTutorialCompleted && _pIsBaseBuildingLocation && BuildingManager.Instance._pHasUnhandledTimeEvents)
		{
			navigate("ConstructionComplete", false);
		}
	}

	private void checkTrainButtonPosition()
	{
		// The train button is hidden only when the barracks exists at level 0; a missing barracks
		// leaves it visible.
		BuildingData building = BuildingManager.Instance.getBuilding("Barracks");
		if (building != null && building._buildingLevel == 0)
		{
			_trainButtonWidget.gameObject.SetActive(false);
		}
		else
		{
			_trainButtonWidget.gameObject.SetActive(true);
		}
	}

	private void updateRaycast()
	{
		// Touches over UI, under an overlay or during a button-blocking tutorial cancel any
		// gesture in progress without producing a tap.
		if (UICamera.hoveredObject != null || _pIsOverlayShowing || TutorialDialog.DISABLE_ALL_BUTTONS)
		{
			_wasRaycasting = false;
			_lastRayHit = "NoHit";
			return;
		}
		if (_raycastSuspendTimer > 0f)
		{
			_raycastSuspendTimer -= RealTime.deltaTime;
			_wasRaycasting = false;
			_lastRayHit = "NoHit";
			return;
		}
		// On the release frame a tap fires only when the touch moved less than MOVE_THRESHOLD from
		// where it started and a building was hit during the gesture.
		if (Input.touchCount == 0)
		{
			if (_wasRaycasting)
			{
				if (Vector2.Distance(_interactionStartPos, _interactionLastPos) < MOVE_THRESHOLD)
				{
					if (_lastRayHit != "NoHit")
					{
						userTouched(_lastRayHit);
					}
				}
			}
			_wasRaycasting = false;
			_lastRayHit = "NoHit";
			return;
		}
		if (!_wasRaycasting)
		{
			_interactionStartPos = getInteractionPosition();
		}
		_interactionLastPos = getInteractionPosition();
		_wasRaycasting = true;
		// Casts a ray from the first touch through the building camera, up to 100 units and
		// against the building mask only. A hit without a BuildingCollider, or with an unknown id,
		// leaves the previous hit name in place.
		Ray ray = BuildingGameObjects.Instance._buildingCam.ScreenPointToRay(Input.touches[0].position);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, 100f, BuildingGameObjects.Instance._buildingRaycastMask))
		{
			BuildingCollider buildingCollider = hitInfo.collider.gameObject.GetComponent<BuildingCollider>();
			if (buildingCollider == null)
			{
				return;
			}
			BuildingData building = BuildingManager.Instance.getBuilding(buildingCollider._buildingId);
			if (building != null)
			{
				_lastRayHit = building._name;
			}
		}
	}

	/// <summary>
	/// Returns the first touch position, or zero when there are no touches.
	/// </summary>
	private Vector2 getInteractionPosition()
	{
		if (Input.touches == null || Input.touches.Length == 0)
		{
			return Vector2.zero;
		}
		return Input.touches[0].position;
	}

	/// <summary>
	/// Order matters here. Collectable resources are taken first. Uncollected resources that cannot
	/// be taken open the storage-full screen unless the warehouse is at max level, in which case
	/// the press falls through to the upgrade check. That check opens the overlay only when
	/// next-level requirements are met and no upgrade is running.
	/// </summary>
	private void userTouched(string buildingId)
	{
		Debug.Log("User touched building [" + buildingId + "]");
		BuildingData building = BuildingManager.Instance.getBuilding(buildingId);
		if (building == null)
		{
			return;
		}
		if (building._pHasUncollectedResources)
		{
			if (building._pCanCollectedResources)
			{
				collectResourcesFrom(building);
				return;
			}
			if (!BuildingManager.Instance.getBuilding("Warehouse")._pIsMaxLevel)
			{
				navigate("StorageFull", false);
				return;
			}
		}
		if (building._pHaveBuildingRequirementsForNextLevelBeenMet && !building._pIsUpgrading)
		{
			UpgradeBuildingOverlay.BUILDING_ID = buildingId;
			navigate("UpgradeBuilding", false);
		}
	}

	private void collectResourcesFrom(BuildingData buildingToCollectFrom)
	{
		if (buildingToCollectFrom == null)
		{
			return;
		}
		// The resources are credited first. The rest only picks the matching effect, sound and HUD
		// target by resource name.
		ResourcesOverlay.Instance.collectResourcesFrom(buildingToCollectFrom);
		GameObject prefab = null;
		Vector3 targetPosition = Vector3.one;
		switch (buildingToCollectFrom._name)
		{
		case "Denarii":
			prefab = _coinCollectFX;
			targetPosition = ResourcesOverlay.Instance._denariiFlash.transform.position;
			SFXTriggerManager.Instance.Fire("HUDPickupDenarii", null);
			break;
		case "Food":
			prefab = _foodCollectFX;
			targetPosition = ResourcesOverlay.Instance._foodFlash.transform.position;
			SFXTriggerManager.Instance.Fire("HUDPickupFood", null);
			break;
		case "Wood":
			prefab = _woodCollectFX;
			targetPosition = ResourcesOverlay.Instance._woodFlash.transform.position;
			SFXTriggerManager.Instance.Fire("HUDPickupWood", null);
			break;
		}
		BuildingObjectGroup gameObjects = BuildingGameObjects.Instance.getGameObjects(buildingToCollectFrom._name);
		if (!(gameObjects == null))
		{
			// Maps the building's resource icon, or its bounds centre when it has none, from the
			// building camera's viewport into the UI camera's world space. Zeroing z puts the
			// effect on the UI plane.
			Vector3 viewportPoint = BuildingGameObjects.Instance._buildingCam.WorldToViewportPoint((!(gameObjects._resourceIconObject == null)) ? gameObjects._resourceIconObject.transform.position : gameObjects._objectBounds.center);
			Vector3 position = Instance._baseBuildingUICam.ViewportToWorldPoint(viewportPoint);
			position.z = 0f;
			GameObject fxObject = (GameObject)Object.Instantiate(prefab);
			fxObject.transform.position = position;
			ParticleSystem particles = fxObject.GetComponent<ParticleSystem>();
			// When present, GravitateParticles pulls the particles towards the HUD counter for
			// that resource.
			GravitateParticles gravitate = fxObject.GetComponent<GravitateParticles>();
			if (gravitate != null)
			{
				gravitate.enabled = true;
				gravitate.targetPosition = targetPosition;
			}
			float lifetime = 1f;
			if (particles != null)
			{
				particles.Play();
				lifetime = particles.duration;
			}
			// The effect is destroyed after its particle duration, or after 1 second when it has
			// no particle system.
			Object.Destroy(fxObject, lifetime);
		}
	}

	/// <summary>
	/// Bars are assigned in building order to buildings that have a time event, until the bars run
	/// out, and the rest are hidden. With three bars and only the second and fourth buildings
	/// timed, bar 0 tracks the second, bar 1 the fourth, and bar 2 is hidden.
	/// </summary>
	private void refreshUpgradeBars()
	{
		string[] allBuildingNames = BuildingManager.Instance.getAllBuildingNames();
		int barCount = 0;
		for (int i = 0; i < allBuildingNames.Length; i++)
		{
			if (barCount >= _upgradeBars.Length || !TimeManager.Instance.HasTimeEvent(allBuildingNames[i]))
			{
				continue;
			}
			_upgradeBars[barCount].configureForUpgrade(allBuildingNames[i]);
			barCount++;
		}
		for (int j = 0; j < _upgradeBars.Length; j++)
		{
			if (!(_upgradeBars[j] == null))
			{
				_upgradeBars[j].gameObject.SetActive(j < barCount);
			}
		}
	}

	/// <summary>
	/// Called on each poll. While something new exists, the normal sprite swaps between the two
	/// scroll sprites on every poll, making the button flash; otherwise it is reset. A disabled
	/// button keeps whatever sprite it had.
	/// </summary>
	private void CheckScrollStatus()
	{
		if (!(ScrollManager.Instance == null) && _scrollsButton.isEnabled)
		{
			if (ScrollManager.Instance._pIsSomethingNew)
			{
				_scrollsButton.normalSprite = ((_scrollsButton.normalSprite == "buttonScroll") ? "buttonScrollOver" : "buttonScroll");
			}
			else
			{
				_scrollsButton.normalSprite = "buttonScroll";
			}
		}
	}
}
