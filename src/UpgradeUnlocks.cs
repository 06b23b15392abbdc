/*
 * Shows one upgrade entry either as a newly unlocked item with its name, or as a numeric gain such
 * as "(+5)". Both public setters activate the object, set the icon through IconManager, and switch
 * which label pair is visible.
 */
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
		setIcon(_upgradeIcon, icon);
		// true shows the locked label and value and hides the upgrade pair.
		displayPadlock(true);
	}
	
	public void setComparisonIconAndText(int oldValue, int newValue, string icon, string localisedName) {
		if (!gameObject.activeInHierarchy) {
			gameObject.SetActive(true);
		}
		setIcon(_upgradeIcon, icon);
		// The gain is the new value minus the old; 10 to 15 shows "(+5)", and a drop shows a minus
		// sign after the plus.
		setText(_upgradeValue, "(+" + (newValue - oldValue) + ")");
		displayPadlock(false);
	}
	
	/// <summary>
	/// Shows exactly one of the two label pairs, the locked pair or the upgrade pair.
	/// </summary>
	private void displayPadlock(bool showLocked) {
		_upgradeLabel.gameObject.SetActive(!showLocked);
		_upgradeValue.gameObject.SetActive(!showLocked);
		_lockedLabel.gameObject.SetActive(showLocked);
		_lockedValue.gameObject.SetActive(showLocked);
	}
	
	private void setIcon(UISprite sprite, string icon) {
		if (sprite == null) {
			return;
		}
		// A null icon hides the sprite rather than leaving an old icon on it.
		if (icon == null) {
			sprite.gameObject.SetActive(false);
			return;
		}
		if (!sprite.gameObject.activeInHierarchy) {
			sprite.gameObject.SetActive(true);
		}
        sprite.atlas = IconManager.Instance.GetSpriteAtlas(icon);
        sprite.spriteName = IconManager.Instance.GetSpriteName(icon);
	}
	
	private void setText(UILabel uiLabel, string text) {
		// Null or empty text leaves the label as it was.
		if (uiLabel == null || string.IsNullOrEmpty(text)) {
			return;
		}
		if (!uiLabel.gameObject.activeInHierarchy) {
			uiLabel.gameObject.SetActive(true);
		}
		uiLabel.text = text;
	}
}
