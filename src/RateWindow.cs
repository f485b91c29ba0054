/*
 * A rating dialog. Show hides the OK button and sets the static isShowRateApp flag, and picking a
 * star count lights that many stars and reveals OK. OK logs a design event with the stars and
 * current level. Ratings above three then go to the store page, lower ones get a thank-you message
 * before the window hides, and the player is marked as having rated.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateWindow : Window {

  [SerializeField]
  private GameObject okGameObject;
  [SerializeField]
  private Image [] starImages;

  [SerializeField]
  private Sprite onStarSprite;
  [SerializeField]
  private Sprite offStarSprite;

  private int stars;

  public static bool isShowRateApp = false;

  public override void Show(bool animation = true) {
    base.Show(animation);

    okGameObject.SetActive(false);
    isShowRateApp = true;
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);
  }

  private void SetStars(int stars) {
    this.stars = stars;

    for (int i = 0; i < starImages.Length; i++) {
      starImages[i].sprite = offStarSprite;
    }
    // stars must not exceed starImages.Length; for example, 4 turns images 0 to 3 on and leaves
    // the rest off.
    for (int i = 0; i < stars; i++) {
      starImages[i].sprite = onStarSprite;
    }
    okGameObject.SetActive(true);
  }

  public void OnClickCloseButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    Hide();
  }

  public void OnClickOkButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("rateApp:stars_"+stars+":levelId_"+SingletonResources<LevelManager>.Instance.CurrLevelIndex);

    if (stars > 3) {
      Application.OpenURL("market://details?id=com.lanvedex.wordicadeluxe#details-reviews");
      Hide();
    }
    else {
      var messageWindow = WindowManager.Instance.GetWindow<MessageWindow>();
      messageWindow.onClickOkButton += () => {
        messageWindow.Hide();
      };
      // The rate window hides only after the thank-you message finishes its own hide animation.
      messageWindow.onEndHideAnimation += () => {
        Hide();
      };
      messageWindow.Show(Localization.Instance.Get("W_T_RATE_THANKS"), Localization.Instance.Get("W_B_RATE_THANKS"));
    }

    Player.IsRateApp = true;
  }

  public void OnClickStarButton(int stars) {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    SetStars(stars);
  }
}
