/*
 * A store screen that listens for restored transactions only while enabled and refreshes every
 * item row when they arrive. Show opens nothing until the purchase handler is initialized,
 * starting store initialization instead. Once ready, it plays the shop sound, shows the restore
 * button if needed, and wires each item's click to buying. Successful purchases refresh the rows,
 * and the free-coins button opens a video-reward window that adds 10 coins on success and updates
 * the top bar after it hides.
 */
using UnityEngine;

public class ShopWindow : Window {

  public System.Action onClickCloseButton;

  [SerializeField]
  private GameObject restoreGameObject;

  [SerializeField]
  private UiTovar[] uiTovars;

  private void OnEnable() {
    PurchaseHandler.onTransactionsRestored += OnTransactionsRestored;
  }

  private void OnDisable() {
    PurchaseHandler.onTransactionsRestored -= OnTransactionsRestored;
  }

  private void OnTransactionsRestored(bool value) {
    UpdateData();
  }

  public override void Show(bool animation = true) {
    // A Show made before initialization is not retried here, so the caller has to call Show again.
    if (!SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized()) {
      SingletonResources<StoreController>.Instance.Initialize();
      return;
    }

    base.Show(animation);

	  SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_SHOP_SHOW);

    restoreGameObject.SetActive(SingletonMonoBehaviour<PurchaseHandler>.Instance.NeedRestoreButton());
    for (var i = 0; i < uiTovars.Length; i++) {
      uiTovars[i].onClickButton = OnClickTovarButton;
    }
    
    UpdateData();
  }

  public override void Hide(bool animation = true) {
    base.Hide(animation);

    onClickCloseButton = null;
  }

  private void UpdateData() {
    for (var i = 0; i < uiTovars.Length; i++) {
      uiTovars[i].UpdateData();
    }
  }

  public void OnClickTovarButton(int storeItemId) {
    SingletonResources<StoreController>.Instance.BuyStoreItem(storeItemId, (storeItem) => {
      UpdateData();
    });
  }

  public void OnClickFreeCoinsButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    var freeCoinsWindow = WindowManager.Instance.GetWindow<FreeCoinsWindow>();
    // Plain assignment rather than += replaces any handlers left on the shared FreeCoinsWindow.
    freeCoinsWindow.onClickCloseButton = () => {
      freeCoinsWindow.Hide();
    };
    freeCoinsWindow.onVideoResult = (result) => {
      freeCoinsWindow.Hide();
      if (result) {
        Player.Coins += 10;
        PlayerPrefs.Save();
      }
    };
    freeCoinsWindow.onEndHideAnimation = () => {
      WindowManager.Instance.GetTopBar().SetCoins(Player.Coins);
    };
    freeCoinsWindow.Show();
  }

  public void OnClickRestoreButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);
    SingletonResources<StoreController>.Instance.RestoreTransactions();
  }

  public void OnClickCloseButton() {
    SingletonMonoBehaviour<AudioManager>.Instance.PlaySound(Config.SOUND_CLICK_1);

    if (onClickCloseButton != null) {
      onClickCloseButton();
    }
  }
}
