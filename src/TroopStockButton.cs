/*
 * Shows one troop type's stock count, icon and training progress in the stock bar, and lets the
 * player select it. configureButton binds the troop and records the original icon and label
 * scales. After that, RefreshButton decides whether the button is shown. Each frame, Update
 * shrinks a pop animation after a stock change, keeps the count current, asks TroopStockOverlay to
 * rebuild the bar when the button's visibility should change, and sizes the progress bar.
 * Selection lives in _isSelected; pressing a button clears the others through the overlay before
 * selecting it.
 */
using UnityEngine;

public class TroopStockButton : MonoBehaviour {
	public string normalBacking = "skillBG";
	public string activeBacking = "skillBG_active";
	private const string TOWN_LOCATION = "FrontEndFlow.BaseBuilding";
	
	public UILabel _numberLabel;
	public UITexture _smallIcon;

	public UIWidget _trainingProgress;
	public UISprite _trainingProgressBar;

    public UISprite _iconSprite;
    public UISprite[] _iconPoolReferences;

    public UISprite _buttonBacking;
    public UIButton _buttonRef;

	public Transform tutorialButtonAnchor;

	[HideInInspector]
	public string _troopIdShown;
	private TroopData _troopToDisplay;
	
	/// <summary>
	/// Starts at -1 so the first RefreshStockLabel always writes the label.
	/// </summary>
	private int _lastNum = -1;
	private bool _isSelected = false;
	/// <summary>
	/// A value of -1 means the full bar width has not been captured yet.
	/// </summary>
	private float _initalTrainingProgressWidth = -1;
	
	public float _scaleMax = 10f;
	/// <summary>
	/// With the defaults, the scale drops from 10 by 0.15 a frame, so a pop back to a scale of 1
	/// lasts about 60 frames.
	/// </summary>
	private float _scaleShrink = 0.15f;

	public float _scaleTo;

	private bool _isScaling = false;
	public bool _pIsScaling { get { return _isScaling; }}

	private Vector3 _originalIconScale;
	private Vector3 _originalLabelScale;

	public void configureButton(string troopId) {
		
		// The scales are captured here because Update snaps back to them when the pop animation
		// finishes.
		_originalIconScale = _iconSprite.transform.localScale;
		_originalLabelScale = _numberLabel.transform.localScale;


		_troopIdShown = troopId;
		_troopToDisplay = TroopManager.Instance.getTroop(troopId);
	}

	public void RefreshButton() {
		
		if (_troopToDisplay == null) {
			this.gameObject.SetActive(false);
			return;
		}
		if (_troopToDisplay._pNumStock == 0) {
			// Have we just trained any? If so let them remain on screen until we stop trying to animate the +x number
			bool stillTrainingOneExtraThatNsdoesntInformUsAbout = TimeManager.Instance.HasTimeEventEndingWith(_troopToDisplay._name);
			if (!stillTrainingOneExtraThatNsdoesntInformUsAbout) {
				this.gameObject.SetActive(false);
				return;
			}
		}
		this.gameObject.SetActive(true);
		UIButton uiButton = GetComponent<UIButton>();
		if (uiButton != null) {
			uiButton.isEnabled = true;
		}
		RefreshStockLabel();
		RefreshIcon();
		RefreshBacking();
	}

	public void RefreshIcon() {
		if (_iconSprite != null) {
            _iconSprite.spriteName = _troopToDisplay._smallIconName;

            if (_iconPoolReferences != null) {
                for (int i = 0; i < _iconPoolReferences.Length; i++) {
                    if (_iconPoolReferences[i].spriteName == _troopToDisplay._smallIconName) {
                        _iconSprite.width = _iconPoolReferences[i].width;
                        _iconSprite.height = _iconPoolReferences[i].height;
                    }
                }
            }
        }
	}

	public void RefreshStockLabel() {
		// The label is only rewritten when the stock count differs from the last one shown.
		if (_numberLabel == null || _troopToDisplay == null || _lastNum == _troopToDisplay._pNumStock) {
			return;
		}

		// The pop animation starts only in the town location; elsewhere the count changes without
		// it.
		if (Facades<FlowFacade>.Instance.CurrentLocation == TOWN_LOCATION) {
			// ScaleReset clears _isScaling, so it is set again straight after to start the
			// animation from _scaleMax.
			this.ScaleReset();
			this._isScaling = true;
		}
		
		_lastNum = _troopToDisplay._pNumStock;
		_numberLabel.text = "x" + _lastNum.ToString();
	}

	public void Update() {
		float trainingProgressDecimal = _troopToDisplay.getTrainingProgress();
		// A progress of -1 means the troop is not training; the button should show if the troop is
		// training or has any stock.
		bool isValidButton = (trainingProgressDecimal != -1f || _troopToDisplay._pNumStock != 0);

		if (_isScaling == true) {
			_iconSprite.transform.localScale = new Vector3(_scaleTo, _scaleTo, _iconSprite.transform.localScale.z);
			_numberLabel.transform.localScale = new Vector3(_scaleTo, _scaleTo, _numberLabel.transform.localScale.z);


			_scaleTo -= (_scaleShrink);



			// Once the shrink passes the original icon scale, both transforms are restored exactly
			// and scaling stops.
			if (_iconSprite.transform.localScale.x <= _originalIconScale.x) {
	
				_iconSprite.transform.localScale = _originalIconScale;
				_numberLabel.transform.localScale = _originalLabelScale;
				ScaleReset();
			}
		}


		// When visibility and the valid state disagree, the whole bar is rebuilt rather than
		// toggling this button alone.
		if (this.gameObject.activeInHierarchy != isValidButton && TroopStockOverlay.Instance != null) {
			TroopStockOverlay.Instance.RefreshBar();
		} else if (isValidButton) {
			RefreshStockLabel();
		}
		
		if (trainingProgressDecimal == -1f) {
			if (_trainingProgress != null) {
				_trainingProgress.gameObject.SetActive(false);
			}
			
			return;
		}
		
		UpdateTraining(trainingProgressDecimal);
	}
	
	public void OnTroopStockButtonPress() {
		ProjectScreenBase.SoundGUIPress();
		if (TroopStockOverlay.Instance != null) {
			// A second press on the selected button clears its selection and toggles the troop in
			// the overlay. A press on any other button clears all selections first and then
			// selects this one.
			if (_isSelected) {
				CancelSelection();
				TroopStockOverlay.Instance.OnTroopToggle(_troopToDisplay._name);
				
			} else {
				TroopStockOverlay.Instance.ClearSelections();

				_isSelected = true;
				RefreshBacking();
				TroopStockOverlay.Instance.OnTroopPressed(_troopToDisplay._name);
				
			}
		}
	}
	
	public void CancelSelection() {
		_isSelected = false;
		RefreshBacking();
	}
	
	private void RefreshBacking() {
		if (_buttonBacking != null) {
			_buttonBacking.spriteName = _isSelected ? activeBacking : normalBacking;
		}

		if (_buttonRef != null) {
			_buttonRef.normalSprite = (_isSelected ? activeBacking : normalBacking);
		}
	}
	
	public void StartUpdateAnimation() {
		// Only pops when no animation is running and the stock has grown past the last count
		// shown.
		if (!_isScaling && _lastNum < _troopToDisplay._pNumStock) {
			ScaleReset();
			_isScaling = true;
		}
	}

	public void changeHighlight(bool doHighlight) {
	}
	
	private void UpdateTraining(float decimalProgress) {
		if (_trainingProgress == null || _trainingProgressBar == null)
			return;
		
		// The bar's width at its first use is taken as the full width.
		if (_initalTrainingProgressWidth == -1) {
			_initalTrainingProgressWidth = _trainingProgressBar.width;
		}
		
		_trainingProgress.gameObject.SetActive(true);
		// The fill width is the full width times progress, rounded down; 0.5 of 200 gives 100.
		_trainingProgressBar.width = Mathf.FloorToInt(_initalTrainingProgressWidth * decimalProgress);
	}
	
	private void ScaleReset() {
		_scaleTo = _scaleMax;
		_isScaling = false;
	}
}
