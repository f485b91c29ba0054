using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The store items and their purchase: for coins, for real money through PurchaseHandler, or for
/// a rewarded video. Callers pass an index into StoreItems; what a bought item gives is decided
/// by its own id (see GiveStoreItem).
/// </summary>
public class StoreController : SingletonResources<StoreController>
{
    [SerializeField]
    private StoreItem[] storeItems;

    /// <summary>
    /// True from the start of an initialization until it fails; a failed one may be started
    /// again (the callers do so on the next tap).
    /// </summary>
    private bool isInitialize;

    /// <summary>
    /// The real-money purchase waiting for the store's answer, and its callback.
    /// </summary>
    private int purchaseStoreItemId = -1;
    private Action<StoreItem> purchaseCallback;

    public StoreItem[] StoreItems
    {
        get { return storeItems; }
    }

    protected override void Awake()
    {
        base.Awake();
        // Made in the loader scene and used in every later one, and the store answers may come
        // at any time.
        DontDestroyOnLoad(gameObject);

        PurchaseHandler.onInitialized += OnInitialized;
        PurchaseHandler.onInitializeFailed += OnInitializeFailed;
        PurchaseHandler.onPurchaseComplete += OnPurchaseComplete;
        PurchaseHandler.onPurchaseFailed += OnPurchaseFailed;

        UpdateDisplayPrices();
    }

    /// <summary>
    /// Registers the real-money items with the store. Does nothing while an initialization runs
    /// or after one succeeded. Ends in PurchaseHandler.onInitialized or onInitializeFailed.
    /// </summary>
    public void Initialize()
    {
        if (isInitialize)
        {
            return;
        }
        isInitialize = true;

        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        for (int i = 0; i < storeItems.Length; i++)
        {
            if (storeItems[i].currency == E_Currency.Real)
            {
                builder.AddProduct(storeItems[i].productId, storeItems[i].isConsumable ? ProductType.Consumable : ProductType.NonConsumable);
            }
        }

        SingletonMonoBehaviour<PurchaseHandler>.Instance.InitializePurchasing(builder);
    }

    public void RestoreTransactions()
    {
        SingletonMonoBehaviour<PurchaseHandler>.Instance.RestoreTransactions();
    }

    /// <summary>
    /// Buys StoreItems[storeItemId] by its currency. onSuccess runs only when the item was paid
    /// and given: not without enough coins, not for an unpaid store answer or an unfinished video.
    /// </summary>
    public void BuyStoreItem(int storeItemId, Action<StoreItem> onSuccess)
    {
        StoreItem storeItem = storeItems[storeItemId];

        switch (storeItem.currency)
        {
            case E_Currency.Coins:
                if (Player.Coins < storeItem.price)
                {
                    return;
                }

                Player.Coins -= storeItem.price;
                GiveStoreItem(storeItemId, onSuccess);
                break;
            case E_Currency.Real:
                // One purchase at a time; PurchaseHandler ignores a second one too.
                if (SingletonMonoBehaviour<PurchaseHandler>.Instance.IsPurchaseProcess)
                {
                    return;
                }

                purchaseStoreItemId = storeItemId;
                purchaseCallback = onSuccess;
                SingletonMonoBehaviour<PurchaseHandler>.Instance.InitiatePurchase(storeItem.productId);
                break;
            case E_Currency.Ads:
                SingletonMonoBehaviour<AdsController>.Instance.ShowVideo(delegate (bool isReward)
                {
                    if (isReward)
                    {
                        GiveStoreItem(storeItemId, onSuccess);
                    }
                });
                break;
        }
    }

    private void OnInitialized()
    {
        UpdateDisplayPrices();
    }

    private void OnInitializeFailed()
    {
        isInitialize = false;
        UpdateDisplayPrices();
    }

    /// <summary>
    /// A paid purchase. It is also reached without a pending purchase (a restored or a late
    /// delivered one): the item is given then too, with no callback.
    /// </summary>
    private void OnPurchaseComplete(PurchaseEventArgs args)
    {
        string productId = args.purchasedProduct.definition.id;

        Action<StoreItem> callback = null;
        int storeItemId = -1;

        if (purchaseStoreItemId >= 0 && storeItems[purchaseStoreItemId].productId == productId)
        {
            storeItemId = purchaseStoreItemId;
            callback = purchaseCallback;
        }
        else
        {
            for (int i = 0; i < storeItems.Length; i++)
            {
                if (storeItems[i].currency == E_Currency.Real && storeItems[i].productId == productId)
                {
                    storeItemId = i;
                    break;
                }
            }
        }

        purchaseStoreItemId = -1;
        purchaseCallback = null;

        if (storeItemId < 0)
        {
            return;
        }

        Player.IsPayer = true;
        GiveStoreItem(storeItemId, callback);
    }

    private void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        purchaseStoreItemId = -1;
        purchaseCallback = null;
    }

    /// <summary>
    /// Gives what the item's id stands for, then refreshes the top bar, saves and calls back.
    /// 0 hint of the current level; 1, 2 unlimited energy for 24 hours / 7 days (added to a
    /// running period) and 3 for good, each with ads off; 4-7 boosts Swap, Break, Remove, Find
    /// (+value); 8-10 coin packs (+value); 11 the starter pack (as promo code 5: 24 hours of
    /// unlimited energy, ads off, one of each boost, 30 coins). Any other id buys the paid world
    /// whose money or coin item it is: that world's first level opens.
    /// </summary>
    private void GiveStoreItem(int storeItemId, Action<StoreItem> callback)
    {
        StoreItem storeItem = storeItems[storeItemId];

        switch (storeItem.id)
        {
            case 0:
                SingletonResources<LevelManager>.Instance.GetLevel(SingletonResources<LevelManager>.Instance.CurrLevelIndex).IsHintOpen = true;
                break;
            case 1:
                AddEnergyInfinity(TimeSpan.FromHours(24));
                AdsController.IsShowAds = false;
                break;
            case 2:
                AddEnergyInfinity(TimeSpan.FromDays(7));
                AdsController.IsShowAds = false;
                break;
            case 3:
                Player.IsEnergyInfinity = true;
                Player.EndDateEnergyInfinity = 0;
                AdsController.IsShowAds = false;
                break;
            case 4:
            case 5:
            case 6:
            case 7:
                Player.AddBoost((E_BoostType)(storeItem.id - 4), (int)(float)storeItem.value);
                break;
            case 8:
            case 9:
            case 10:
                Player.Coins += (int)(float)storeItem.value;
                break;
            case 11:
                AddEnergyInfinity(TimeSpan.FromHours(24));
                AdsController.IsShowAds = false;

                Player.BoostSwap++;
                Player.BoostBreak++;
                Player.BoostRemove++;
                Player.BoostFind++;

                Player.Coins += 30;
                Player.IsPurchasedStarterPack = true;
                break;
            default:
                World[] worlds = SingletonResources<LevelManager>.Instance.GetWorlds();
                for (int i = 0; i < worlds.Length; i++)
                {
                    if (worlds[i].isPaid && (worlds[i].storeItemMoneyId == storeItemId || worlds[i].storeItemCoinId == storeItemId))
                    {
                        SingletonResources<LevelManager>.Instance.GetLevel(worlds[i].firstLevelIndex).IsOpen = true;
                    }
                }
                break;
        }

        UpdateTopBar();
        PlayerPrefs.Save();

        if (callback != null)
        {
            callback(storeItem);
        }
    }

    /// <summary>
    /// A timed period is lengthened; open-ended unlimited energy is kept as it is.
    /// </summary>
    private void AddEnergyInfinity(TimeSpan timeSpan)
    {
        if (Player.IsEnergyInfinity && Player.EndDateEnergyInfinity == 0)
        {
            return;
        }

        // An ended period that was not cleared yet starts again from now.
        long start = Math.Max(Player.EndDateEnergyInfinity, DateTime.UtcNow.Ticks);

        Player.IsEnergyInfinity = true;
        Player.EndDateEnergyInfinity = new DateTime(start).Add(timeSpan).Ticks;
    }

    private void UpdateTopBar()
    {
        UiTopBar uiTopBar = WindowManager.Instance.GetTopBar();

        uiTopBar.SetCoins(Player.Coins, true);

        if (Player.IsEnergyInfinity)
        {
            uiTopBar.SetEnergyInfinty();
        }
        else
        {
            uiTopBar.SetEnergy(Player.Energy, true);
        }
    }

    /// <summary>
    /// Real items show the store's localized price once the store is ready; before that, and
    /// for coin and video items, the item's own price.
    /// </summary>
    private void UpdateDisplayPrices()
    {
        bool isStoreReady = SingletonMonoBehaviour<PurchaseHandler>.Instance.IsInitialized();

        for (int i = 0; i < storeItems.Length; i++)
        {
            StoreItem storeItem = storeItems[i];
            Product product = null;

            if (storeItem.currency == E_Currency.Real && isStoreReady)
            {
                product = SingletonMonoBehaviour<PurchaseHandler>.Instance.GetProduct(storeItem.productId);
            }

            if (product != null)
            {
                storeItem.DisplayPrice = product.metadata.localizedPriceString;
            }
            else
            {
                storeItem.DisplayPrice = ((int)storeItem.price).ToString();
            }
        }
    }
}
