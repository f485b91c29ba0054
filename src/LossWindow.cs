/*
 * A level-failed dialog. Show fills the title and message using the default animation. The restart
 * and map buttons play a click and then call caller-set handlers, which Hide resets, so each
 * showing needs them wired again.
 */
using UnityEngine;
using UnityEngine.UI;

public class LossWindow : Window {

  public System.Action onClickRestartButton;
  public System.Action onClickMapButton;

  [SerializeField]
  private Text titleText;
  [SerializeField]
  private Text messageText;

  public void Show(string title, string message) {
    base.Show();

    titleText.text = title;
    messageText.text = message;
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    onClickRestartButton = null;
    onClickMapButton = null;
  }

  public void OnClickRestartButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickRestartButton != null) {
      onClickRestartButton();
    }
  }

  public void OnClickMapButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickMapButton != null) {
      onClickMapButton();
    }
  }
}
