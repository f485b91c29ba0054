/*
 * A pre-level dialog. Show stores the level, resets its task, and fills the header, gift marker,
 * stars, title, task text and boost counts from the level and Player. The friends bar is hidden
 * during Show and appears only once the open animation ends and a social access token exists.
 * Close and play clicks go to caller handlers that Hide clears. The shop button opens the shop
 * over this window and refreshes the boost counts when the shop closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelWindow : Window {

  public System.Action onClickCloseButton;
  public System.Action onClickPlayButton;

  [SerializeField]
  private Text titleText;
  [SerializeField]
  private Text taskText;

  [SerializeField]
  private GameObject giftGameObject;

  [SerializeField]
  private Image headerImage;
  [SerializeField]
  private Sprite[] headerSprites;

  [SerializeField]
  private Image [] starImages = new Image[3];
  [SerializeField]
  private UiBoost[] uiBoosts;
  [SerializeField]
  private UiLevelFrendBar uiLevelFrendBar;

  private Level level;

  public void Show(Level level, bool animation = true) {
    base.Show(animation);

    this.level = level;
    level.task.Reset();

    // The gift header shows only on levels with no stars yet. The gift type's enum value indexes
    // headerSprites, with index 0 as the plain header, so headerSprites needs an entry for each
    // gift type.
    if (level.Stars == 0 && level.LevelGiftType != E_LevelGiftType.None) {
      giftGameObject.SetActive(true);
      headerImage.sprite = headerSprites[(int)level.LevelGiftType];
    }
    else {
      giftGameObject.SetActive(false);
      headerImage.sprite = headerSprites[0];
    }

    for (int i = 0; i < starImages.Length; i++) {
      starImages[i].gameObject.SetActive(false);
    }
    // All stars are turned off first, then the first Stars images are turned on. The count is
    // capped at 3 to fit the three images; for example, Stars 2 lights images 0 and 1.
    for (int i = 0; i < level.Stars && i < 3; i++) {
      starImages[i].gameObject.SetActive(true);
    }

    titleText.text = string.Format(Localization.Instance.Get("LEVEL_NUMBER"), level.index);
    taskText.text = level.task.GetDescription();

    UpdateBoosts();

    uiLevelFrendBar.Hide();
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    onClickCloseButton = null;
    onClickPlayButton = null;
  }

  public override void OnEndShowAnimation() {
    base.OnEndShowAnimation();

    if (!string.IsNullOrEmpty(Player.AccessToken)) {
      uiLevelFrendBar.Show(level.index);
    }
  }

  /// <summary>
  /// Relies on uiBoosts having four entries in the order swap, break, remove, find.
  /// </summary>
  private void UpdateBoosts() {
    uiBoosts[0].SetCount(Player.BoostSwap);
    uiBoosts[1].SetCount(Player.BoostBreak);
    uiBoosts[2].SetCount(Player.BoostRemove);
    uiBoosts[3].SetCount(Player.BoostFind);
  }

  public void OnClickCloseButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    uiLevelFrendBar.Hide();

    if (onClickCloseButton != null) {
      onClickCloseButton();
    }
  }

  public void OnClickShopButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    var shopWindow = WindowManager.Instance.GetWindow<ShopWindow>();
    shopWindow.onClickCloseButton += () => {
      shopWindow.Hide();
      UpdateBoosts();
    };
    shopWindow.Show();

    WindowManager.Instance.GetTopBar().Show();
  }

  public void OnClickPlayButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickPlayButton != null) {
      onClickPlayButton();
    }
  }
}
