using UnityEngine;

public class UpgradeUnlocks : MonoBehaviour {

	public UILabel _lockedLabel;
	public UILabel _lockedValue;
	
	public UILabel _upgradeLabel;
	public UILabel _upgradeValue;
	public UISprite _upgradeIcon;

	public void setUpgradeIconAndText(string icon, string localisedName) {
		if (!gameObject.activeInHierarchy) {
			gameObject.SetActive(true);
		}
		setText(_lockedValue, localisedName);
		setTexture(_upgradeIcon, icon);
		// true shows the locked label and value and hides the upgrade pair; the parameter name is
		// the reverse of this.
		displayPadlock(true);
	}
	
	public void setComparisonIconAndText(int oldValue, int newValue, string icon, string localisedName) {
		if (!gameObject.activeInHierarchy) {
			gameObject.SetActive(true);
		}
		setTexture(_upgradeIcon, icon);
		// Shows the gain as a difference; 5 to 8 shows "(+3)".
		setText(_upgradeValue, "(+" + (newValue - oldValue) + ")");
		displayPadlock(false);
	}
	
	private void displayPadlock(bool isUpgraded) {
		_upgradeLabel.gameObject.SetActive(!isUpgraded);
		_upgradeValue.gameObject.SetActive(!isUpgraded);
		_lockedLabel.gameObject.SetActive(isUpgraded);
		_lockedValue.gameObject.SetActive(isUpgraded);
	}
	
	private void setTexture(UISprite uiTexture, string tex) {
		if (uiTexture == null) {
			return;
		}
		// A null icon hides the sprite object.
		if (tex == null) {
			uiTexture.gameObject.SetActive(false);
			return;
		}
		if (!uiTexture.gameObject.activeInHierarchy) {
			uiTexture.gameObject.SetActive(true);
		}
        uiTexture.atlas = IconManager.Instance.GetSpriteAtlas(tex);
        uiTexture.spriteName = IconManager.Instance.GetSpriteName(tex);
	}
	
	private void setText(UILabel uiLabel, string text) {
		// Null or empty text leaves the label's previous text in place.
		if (uiLabel == null || string.IsNullOrEmpty(text)) {
			return;
		}
		if (!uiLabel.gameObject.activeInHierarchy) {
			uiLabel.gameObject.SetActive(true);
		}
		uiLabel.text = text;
	}
}
