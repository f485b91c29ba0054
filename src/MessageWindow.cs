/*
 * A generic title-and-message dialog whose layout depends on what the caller wired before Show.
 * With a cancel handler it shows the left and right buttons; otherwise it shows only the center
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageWindow : Window {

  public System.Action onClickCancelButton;
  public System.Action onClickOkButton;

  [SerializeField]
  private Text titleText;
  [SerializeField]
  private Text messageText;

  [SerializeField]
  private Button leftButton;
  [SerializeField]
  private Button rightButton;
  [SerializeField]
  private Button centerButton;

  public void Show(string titleText, string messageText, bool animation = true) {
    base.Show(animation);

    // Handlers must be assigned before Show, because the button layout is chosen here from
    // onClickCancelButton at that moment.
    if(onClickCancelButton == null) {
      leftButton.gameObject.SetActive(false);
      rightButton.gameObject.SetActive(false);
      centerButton.gameObject.SetActive(true);
    }
    else {
      leftButton.gameObject.SetActive(true);
      rightButton.gameObject.SetActive(true);
      centerButton.gameObject.SetActive(false);
    }

    this.titleText.text = titleText;
    this.messageText.text = messageText;
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    // Callers in these files add handlers with +=, so clearing them here keeps them from piling up
    // across reuses of the shared window.
    onClickCancelButton = null;
    onClickOkButton = null;
  }

  public void OnClickCancelButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickCancelButton != null) {
      onClickCancelButton();
    }
  }

  public void OnClickOkButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickOkButton != null) {
      onClickOkButton();
    }
  }
}
