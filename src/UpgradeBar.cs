/*
 * Floats a progress bar over a building that has a running timed event. configureForUpgrade binds
 * the bar to a building id and that building's scene objects. After that, Update moves the bar
 * every frame to the building's on-screen bounds centre and every 0.5 seconds reads progress from
 * TimeManager, hiding and unbinding the bar once progress reports -1. Its gems button hands the
 * bound id to BaseBuilding's finish-building overlay.
 */
using UnityEngine;

public class UpgradeBar : MonoBehaviour
{
	private const string NOT_SET = "NotSet";

	private const float POLL_TIME = 0.5f;

	/// <summary>
	/// -1 until the full width is read from the fore bar sprite on first use.
	/// </summary>
	private float _initialWidth = -1f;

	public UIButton _gemsButton;

	public UISprite _foreBar;

	public UIWidget _buttonWidget;

	/// <summary>
	/// "NotSet" marks an unbound bar; Update, progress polling and the gems button do nothing then.
	/// </summary>
	private string _upgradeId = "NotSet";

	private float _updateTimer;

	private BuildingObjectGroup _groupTracked;

	private void Update()
	{
		if (!(_upgradeId == "NotSet"))
		{
			updatePosition();
			// Position follows every frame, but progress is read only when the half-second timer
			// has run out.
			if (_updateTimer > 0f)
			{
				_updateTimer -= RealTime.deltaTime;
				return;
			}
			_updateTimer = POLL_TIME;
			updateProgress();
		}
	}

	public void configureForUpgrade(string upgradeId)
	{
		_upgradeId = upgradeId;
		_groupTracked = BuildingGameObjects.Instance.getGameObjects(upgradeId);
		ensureInitialValues();
		updatePosition();
		updateProgress();
	}

	public void OnPayGemsPressed()
	{
		if (!(_upgradeId == "NotSet"))
		{
			BaseBuilding.Instance.OnFinishBuildingPressed(_upgradeId);
		}
	}

	private void updatePosition()
	{
		if (!(_groupTracked == null))
		{
			Vector3 viewportPoint = BuildingGameObjects.Instance._buildingCam.WorldToViewportPoint(_groupTracked._objectBounds.center);
			Vector3 worldPosition = BaseBuilding.Instance._baseBuildingUICam.ViewportToWorldPoint(viewportPoint);
			worldPosition.z = 0f;
			base.transform.position = worldPosition;
		}
	}

	private void disableBar()
	{
		_upgradeId = "NotSet";
		base.gameObject.SetActive(false);
	}

	private void updateProgress()
	{
		if (!(_upgradeId == "NotSet"))
		{
			float decimalProgress = TimeManager.Instance.GetDecimalProgress(_upgradeId);
			// A result of -1 unbinds and hides the bar.
			if (decimalProgress == -1f)
			{
				disableBar();
			}
			else
			{
				setBarWidth(decimalProgress);
			}
		}
	}

	private void ensureInitialValues()
	{
		if (_initialWidth == -1f)
		{
			_initialWidth = _foreBar.width;
		}
	}

	private void setBarWidth(float decimalToShow)
	{
		ensureInitialValues();
		// Width is the full width times progress clamped to 0–1, floored: a 200-wide bar at 0.375
		// becomes 75 wide. The bar's local position is reset to a fixed spot each time.
		_foreBar.width = Mathf.FloorToInt(_initialWidth * Mathf.Clamp01(decimalToShow));
		Vector3 localPosition = _foreBar.transform.localPosition;
		localPosition.y = 20f;
		localPosition.x = -94f;
		_foreBar.transform.localPosition = localPosition;
	}
}
