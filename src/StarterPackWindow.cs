/*
 * Offers a starter pack store item, showing its price in localized text and hiding once the
 * purchase callback runs; cancelling is left to the caller's handler, which Hide clears.
 */
using UnityEngine.UI;
using System;

public class StarterPackWindow : Window
{
  public static bool isShowStarterPack = false;

  public Action onClickCloseButton;

  [UnityEngine.SerializeField] private Text   bodyText;
  [UnityEngine.SerializeField] private int  storeItemId;

  public override void Show(bool animation = true)
  {
    // Until purchasing is initialized this call only starts store initialization and the window is
    // not shown.
    if(!PurchaseHandler.Instance.IsInitialized())
    {
      StoreController.Instance.Initialize();
      return;
    }

    base.Show(animation);

    var storeItem = StoreController.Instance.StoreItems[storeItemId];
    bodyText.text = string.Format(Localization.Instance.Get("W_B_STARTERPACK"), storeItem.DisplayPrice);
  }

  public override void Hide(bool animation = true)
  {
    base.Hide(animation);

    onClickCloseButton = null;
  }

  public void OnClickCancelButton()
  {
    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    if(onClickCloseButton != null)
    {
      onClickCloseButton();
    }
  }

  public void OnClickOkButton()
  {
    AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

    StoreController.Instance.BuyStoreItem(storeItemId, (storeItem) =>
    {
      Hide(true);
    });
  }
}
