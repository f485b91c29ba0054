/*
 * One boost slot: the icon swaps between available and unavailable sprites, and a text shows the
 * boost count.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiBoost : BaseMonoBehaviour {
	[SerializeField]
	Sprite availableSprite;
	[SerializeField]
	Sprite notAvailableSprite;
	[SerializeField]
	Image image;

	[SerializeField]
	Text countText;


	public void SetAvailable(bool value) {
		if(value) {
			image.sprite = availableSprite;
		}
		else {
			image.sprite = notAvailableSprite;
		}
	}

	public void SetCount(int count) {
		countText.text = count.ToString();
	}
}
