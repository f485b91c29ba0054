using UnityEngine;
using UnityEngine.UI;

public class UiEnergy : MonoBehaviour {
	[SerializeField]
	Text timerText;

	[SerializeField]
	Image bgImage;
	[SerializeField]
	Sprite bgSprite;
	[SerializeField]
	Sprite bgInfintyTimerSprite;
	[SerializeField]
	Sprite bgInfintySprite;
	[SerializeField]
	Image[] energyImages = new Image[3];


	/// <summary>
	/// The background and the timer text are reset here to leave either infinity mode. Values of 3
	/// or more are capped at 3 and show "100%". Below 3, the timer's text is left for the caller.
	/// </summary>
	public void SetEnergy(int energy, bool animation = true) {
		bgImage.sprite = bgSprite;
		timerText.gameObject.SetActive(true);

		if(energy >= 3) {
			energy = 3;
			SetTimer("100%");
		}

		for(int i = 0; i < 3; i++) {
			energyImages[i].gameObject.SetActive(false);
		}

		// Assumes energy is not negative; a negative value just hides all icons.
		for(int i = 0; i < energy; i++) {
			energyImages[i].gameObject.SetActive(true);
		}
	}

	public void SetTimer(string timer) {
		timerText.text = timer;
	}

	/// <summary>
	/// Infinity with a countdown: no energy icons, but the timer text stays visible.
	/// </summary>
	public void SetInfinityTimer() {
		bgImage.sprite = bgInfintyTimerSprite;

		for(int i = 0; i < 3; i++) {
			energyImages[i].gameObject.SetActive(false);
		}

		timerText.gameObject.SetActive(true);
	}

	public void SetInfinity() {
		bgImage.sprite = bgInfintySprite;

		for(int i = 0; i < 3; i++) {
			energyImages[i].gameObject.SetActive(false);
		}

		timerText.gameObject.SetActive(false);
	}
}
