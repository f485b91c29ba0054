/*
 * An in-game pause menu. Show titles it with the current level index from LevelManager. Five
 * buttons each play a click and then call a caller-set handler, and Hide clears all of them.
 * SetUndoButton and SetHintButton let the caller toggle undo interactivity and hint visibility,
 * with the hint label switching between a use text and a buy text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PauseWindow : Window {

  public System.Action onClickResumeButton;
  public System.Action onClickRestartButton;
  public System.Action onClickMapButton;
  public System.Action onClickUndoButton;
  public System.Action onClickHintButton;

  [SerializeField]
  private Text titleText;

  [SerializeField]
  private UiUndoButton uiUndoButton;
  [SerializeField]
  private Button hintButton;

  public override void Show(bool animation = true) {
    base.Show(animation);

    titleText.text = string.Format(Localization.Instance.Get("LEVEL_NUMBER"), SingletonResources<LevelManager>.Instance.CurrLevelIndex);
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    onClickResumeButton = null;
    onClickRestartButton = null;
    onClickMapButton = null;
    onClickUndoButton = null;
    onClickHintButton = null;
  }

  /// <summary>
  /// Only interactivity changes, so the undo button stays visible while disabled.
  /// </summary>
  public void SetUndoButton(bool isActive) {
    uiUndoButton.Interactable = isActive;
  }

  /// <summary>
  /// isActive shows or hides the hint button entirely, while isOpen only picks the label, so an
  /// inactive button still gets its text set. Passing true to GetComponentInChildren finds the Text
  /// even when the button is inactive.
  /// </summary>
  public void SetHintButton(bool isActive, bool isOpen) {
    hintButton.gameObject.SetActive(isActive);
    hintButton.GetComponentInChildren<Text>(true).text = (isOpen ? Localization.Instance.Get("B_HINT") : Localization.Instance.Get("B_BUY_HINT"));
  }

  public void OnClickResumeButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if(onClickResumeButton != null) {
      onClickResumeButton();
    }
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

  public void OnClickUndoButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickUndoButton != null) {
      onClickUndoButton();
    }
  }

  public void OnClickHintButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickHintButton != null) {
      onClickHintButton();
    }
  }
}
