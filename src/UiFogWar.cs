/*
 * Shows a panel for a world that is either not yet available or can be bought, with the world's
 * banner sprite loaded by index from the "localization" bundle. Show hides both variants,
 * activates the panel and puts it on top, then ShowFutureWorld or ShowPaidWorld turns on just one
 * of them. The two buttons play a click sound and then call whatever callbacks the owner has
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using AssetBundles;
using System;

public class UiFogWar : MonoBehaviour
{
    public Action onClickMoneyButton;
    public Action onClickCoinsButton;

    [SerializeField]
    private GameObject futureWorldGameObject;
    [SerializeField]
    private GameObject paidWorldGameObject;
    [SerializeField]
    private Image futureWorldImage;
    [SerializeField]
    private Image paidWorldImage;
    [SerializeField]
    private Text moneyButtonText;
    [SerializeField]
    private Text coinsButtonText;

    public void Show()
    {
        // Both variants are hidden first, so switching from one world view to the other never
        // leaves the old one showing.
        this.HideAll();
        this.gameObject.SetActive(true);
        // As the last sibling the panel draws above the other children of its parent.
        this.transform.SetAsLastSibling();
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    private void HideAll()
    {
        this.futureWorldGameObject.SetActive(false);
        this.paidWorldGameObject.SetActive(false);
    }

    public void ShowPaidWorld(int index, string money, string coins)
    {
        this.Show();

        this.paidWorldGameObject.SetActive(true);
        // For example, index 3 loads the sprite named "BannerWorld_3".
        this.paidWorldImage.sprite = BundleManager.Instance.GetAsset<Sprite>("localization", "BannerWorld_" + index);
        this.moneyButtonText.text = money;
        this.coinsButtonText.text = coins;

    }

    public void ShowFutureWorld(int index)
    {
        this.Show();

        this.futureWorldGameObject.SetActive(true);
        this.futureWorldImage.sprite = BundleManager.Instance.GetAsset<Sprite>("localization", "BannerWorld_" + index);
    }

    public void OnClickMoneyButton()
    {
        AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

        // Callbacks are optional: with none assigned, the click only plays its sound.
        if (this.onClickMoneyButton != null)
        {
            this.onClickMoneyButton();
        }
    }

    public void OnClickCoinsButton()
    {
        AudioManager.Instance.PlaySound(Config.SOUND_CLICK_1);

        if (this.onClickCoinsButton != null)
        {
            this.onClickCoinsButton();
        }
    }
}
