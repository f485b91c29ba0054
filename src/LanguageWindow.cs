/*
 * A language-choice dialog. Show sets the title and message, and each button click maps its
 * inspector index into Localization's language list and hands that language to the caller's
 * handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageWindow : Window {

  public System.Action<SystemLanguage> onClickLanguageButton;

  [SerializeField]
  private Text titleText;
  [SerializeField]
  private Text messageText;

  public void Show(string title, string message, bool animation = true) {
    base.Show(animation);

    titleText.text = title;
    messageText.text = message;
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    // The handler is cleared so that one set for this showing never fires on the next.
    onClickLanguageButton = null;
  }

  public void OnClickLanguageButton(int index) {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickLanguageButton != null) {
      onClickLanguageButton(Localization.Instance.Languages[index]);
    }
  }
}
