/*
 * A loading overlay that shows and hides without animation whatever flag is passed, and forwards
 * its close click to a handler that Hide clears.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingWindow : Window {

  public System.Action onClickCloseButton;

  public override void Show(bool animation = true) {
    base.Show(false);
  }

  public override void Hide(bool animation = true) {
    base.Hide(false);

    onClickCloseButton = null;
  }

  public void OnClickCloseButton() {
    if (onClickCloseButton != null) {
      onClickCloseButton();
    }
  }
}
