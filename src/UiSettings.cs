/*
 * Settings panel whose three checkboxes mirror SettingsGame. Each button plays a click, flips its
 * setting and shows the new value, and Restart reads all three again.
 */
using UnityEngine;

public class UiSettings : MonoBehaviour {
	[SerializeField]
	UiCheckbox soundCheckbox;

	[SerializeField]
	UiCheckbox musicCheckbox;

	[SerializeField]
	UiCheckbox notificationCheckbox;

	void Start() {
		// Syncs on the first start; call Restart again if the settings change elsewhere.
		Restart();
	}

	public void Restart() {
		soundCheckbox.IsChecked = SettingsGame.Sound;
		musicCheckbox.IsChecked = SettingsGame.Music;
		notificationCheckbox.IsChecked = SettingsGame.Notification;
	}

	public void OnClickSoundButton() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_2);

		// The voice setting follows sound, so this one button switches both on or off together.
		SettingsGame.Sound = SettingsGame.Voice = !SettingsGame.Sound;

		soundCheckbox.IsChecked = SettingsGame.Sound;
	}

	public void OnClickMusicButton() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_2);

		SettingsGame.Music = !SettingsGame.Music;

		musicCheckbox.IsChecked = SettingsGame.Music;
	}

	public void OnClickNotificationButton() {
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_2);

		SettingsGame.Notification = !SettingsGame.Notification;

		notificationCheckbox.IsChecked = SettingsGame.Notification;
	}
}
