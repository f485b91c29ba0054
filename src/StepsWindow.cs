/*
 * Dialog for running out of steps that fills a localized text and passes cancel and ok clicks to
 * caller-set callbacks, which Hide clears.
 */
using UnityEngine.UI;
using System;

public class StepsWindow : Window
{
  public Action onClickCancelButton;
  public Action onClickOkButton;

  [UnityEngine.SerializeField] private Text   bodyText;

  public override void Hide(bool animation = true)
  {
    base.Hide(animation);

    onClickCancelButton = null;
    onClickOkButton = null;
  }

  public void OnClickCancelButton()
  {
    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    if(onClickCancelButton != null)
    {
      onClickCancelButton();
    }
  }

  public void OnClickOkButton()
  {
    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    if(onClickOkButton != null)
    {
      onClickOkButton();
    }
  }

  public void Show(int steps, int coins, bool animation = true)
  {
    base.Show(animation);

    // steps fills format argument 0 and coins fills argument 1.
    bodyText.text = string.Format(Localization.Instance.Get("W_B_STEPS_ENDED"), steps, coins);
  }
}
