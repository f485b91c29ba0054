/*
 * A dialog for when rows run out. Show formats the row count and coin amount into the localized
 * body text, and cancel and OK clicks go to caller handlers that Hide clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class RowsWindow : Window {

  public System.Action onClickCancelButton;
  public System.Action onClickOkButton;

  [SerializeField]
  private Text bodyText;

  public override void Hide(bool animation = true) {
    base.Hide(animation);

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

  public void Show(int rows, int coins, bool animation = true) {
    base.Show(animation);
    // The format receives rows as the first argument and coins as the second.
    bodyText.text = string.Format(Localization.Instance.Get("W_B_ROWS_ENDED"), rows, coins);
  }
}
