/*
 * Checkbox whose icon follows IsChecked: setting it stores the value and swaps between the on and
 * off sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiCheckbox : MonoBehaviour {
	[SerializeField]
	Sprite onSprite;
	[SerializeField]
	Sprite offSprite;

	[SerializeField]
	Image icon;

	[SerializeField]
	Text label;


	bool isChecked;
	public bool IsChecked {
		get {
			return isChecked;
		}
		set {
			isChecked = value;

			if(isChecked) {
				icon.sprite = onSprite;
			}
			else {
				icon.sprite = offSprite;
			}
		}
	}

	void Awake() {
		// Applies the icon for the stored value at startup, before any setter call.
		if(isChecked) {
			icon.sprite = onSprite;
		}
		else {
			icon.sprite = offSprite;
		}
	}

	public void SetLabelText(string text) {
		label.text = text;
	}
}
