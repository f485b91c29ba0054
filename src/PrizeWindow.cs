/*
 * Shows a reward picture for either a level gift or a spinner prize. Gift types are mapped onto
 * the spinner prize enum, whose value indexes sprites. The exit button plays a click and hides
 * once, ignoring repeat clicks until the next Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrizeWindow : Window {

  [SerializeField]
  private Sprite[] sprites;

  [SerializeField]
  private Image prizeImage;

  private bool isHide;

  public void Show(E_LevelGiftType levelGiftType, bool animation = true) {
    // Count is the result for any gift type the switch does not match, such as None, so sprites
    // needs an entry at Count's index too.
    var prize = SpinnerWindow.E_Prize.Count;

    switch (levelGiftType) {
      case E_LevelGiftType.Swap:   prize = SpinnerWindow.E_Prize.BoostSwap;   break;
      case E_LevelGiftType.Break:  prize = SpinnerWindow.E_Prize.BoostBreak;  break;
      case E_LevelGiftType.Remove: prize = SpinnerWindow.E_Prize.BoostRemove; break;
      case E_LevelGiftType.Find:   prize = SpinnerWindow.E_Prize.BoostFind;   break;
    }

    Show(prize, animation);
  }

  public void Show(SpinnerWindow.E_Prize prize, bool animation = true) {
    base.Show(animation);

    prizeImage.sprite = sprites[(int)prize];
    isHide = false;
  }

  public void OnPlaySound() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_SPINNER_REWARD);
  }

  public void OnClickExitButton() {
    if (isHide) {
      return;
    }

    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    base.Hide();
    isHide = true;
  }
}
