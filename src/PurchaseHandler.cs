/*
 * Connects Unity IAP to the rest of the game through static events, so subscribers need no
 * reference to the instance. InitializePurchasing builds a receipt validator and starts the store
 * with this object as listener. OnInitialized then stores the controller, which InitiatePurchase,
 * GetProducts and GetProduct all depend on. IsPurchaseProcess blocks overlapping purchase
 * requests: it is raised when a request starts and cleared in the store callbacks. ProcessPurchase
 * checks receipts on some platforms before raising onPurchaseComplete.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class PurchaseHandler : SingletonMonoBehaviour<PurchaseHandler>,
    IStoreListener
{
    public static event Action onInitialized;
    public static event Action onInitializeFailed;
    public static event Action<Product, PurchaseFailureReason> onPurchaseFailed;
    public static event Action<PurchaseEventArgs> onPurchaseComplete;
    public static event Action<bool> onTransactionsRestored;

    /// <summary>
    /// Raised by InitiatePurchase or RestoreTransactions and cleared by the store callbacks. While
    /// it is true, InitiatePurchase refuses new requests.
    /// </summary>
    public bool IsPurchaseProcess { get; private set; }
    private IStoreController storeController;
    private IExtensionProvider extensionProvider;
    /// <summary>
    /// Built in InitializePurchasing and read only by ProcessPurchase.
    /// </summary>
    private CrossPlatformValidator validator;

    protected override void Awake()
    {
        base.Awake();
        // Keeps this store listener alive across scene loads, so store callbacks still reach it
        // after a scene change.
        DontDestroyOnLoad(gameObject);
    }

    public void InitializePurchasing(ConfigurationBuilder builder)
    {
        Debug.Log("InitializePurchasing");
        // Created before Initialize so it is ready when ProcessPurchase runs.
        this.validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // Both fields are assigned together in OnInitialized. Callers should check this before
        // InitiatePurchase, GetProducts or GetProduct, which use the controller directly.
        return storeController != null && extensionProvider != null;
    }

    public void InitiatePurchase(string id)
    {
        Debug.Log("InitiatePurchase: " + id);

        if (IsPurchaseProcess)
        {
            Debug.Log("Please wait, purchasing ...");
            return;
        }

        // Raised before the store call so a second request during the purchase flow is rejected.
        // ProcessPurchase or OnPurchaseFailed clears it.
        IsPurchaseProcess = true;
        storeController.InitiatePurchase(storeController.products.WithID(id));
    }

    public void RestoreTransactions()
    {
        Debug.Log("RestoreTransactions");

        if (!NeedRestoreButton())
        {
            Debug.Log("No support recovery function");
            return;
        }

        IsPurchaseProcess = true;
    }

    public bool NeedRestoreButton()
    {
        // True only on iOS, macOS, tvOS and the three Windows Store player targets.
        return Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer ||
                Application.platform == RuntimePlatform.tvOS ||
                Application.platform == RuntimePlatform.WSAPlayerX86 ||
                Application.platform == RuntimePlatform.WSAPlayerX64 ||
                Application.platform == RuntimePlatform.WSAPlayerARM;
    }

    public Product[] GetProducts()
    {
        return this.storeController.products.all;
    }

    public Product GetProduct(string productId)
    {
        return this.storeController.products.WithID(productId);
    }

    private void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");

        this.IsPurchaseProcess = false;

        if (onTransactionsRestored != null)
        {
            onTransactionsRestored.Invoke(success);
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized");

        this.storeController = controller;
        this.extensionProvider = extensions;

        this.IsPurchaseProcess = false;

        if (onInitialized != null)
        {
            onInitialized.Invoke();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Billing failed to initialize!");

        IsPurchaseProcess = false;

        // This switch only adds log detail per reason. Every reason, including any that is not
        // listed, still raises onInitializeFailed.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;

            case InitializationFailureReason.PurchasingUnavailable:
                Debug.LogError("Billing disabled!");
                break;

            case InitializationFailureReason.NoProductsAvailable:
                Debug.LogError("No products available for purchase!");
                break;
        }

        if (onInitializeFailed != null)
        {
            onInitializeFailed.Invoke();
        }
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("Purchase failed: " + i.definition.id);
        Debug.Log(p);

        this.IsPurchaseProcess = false;

        if (p == PurchaseFailureReason.DuplicateTransaction)
        {
            // On a duplicate transaction, the Unity/UnityPurchasing folder under
            // persistentDataPath is deleted with all its contents before subscribers are notified.
            Directory.Delete(Path.Combine(Path.Combine(Application.persistentDataPath, "Unity"), "UnityPurchasing"), true);
        }

        if (onPurchaseFailed != null)
        {
            onPurchaseFailed.Invoke(i, p);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("ProcessPurchase: " + args.purchasedProduct.definition.id);
        Debug.Log("transactionID: " + args.purchasedProduct.transactionID);
        Debug.Log("Receipt received: " + (args.purchasedProduct.receipt != null));

        // Cleared before validation so the flag is released on every return path, including an
        // invalid receipt.
        this.IsPurchaseProcess = false;

        // Receipts are checked only on macOS, iOS and Android. On other platforms the purchase
        // goes straight to onPurchaseComplete.
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            try
            {
                // Validate throws IAPSecurityException for a receipt that fails the check.
                // Otherwise, each receipt it contains is only logged.
                var result = validator.Validate(args.purchasedProduct.receipt);
                Debug.Log("Receipt is valid. Contents:");

                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);

                    GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                    if (null != google)
                    {
                        Debug.Log(google.purchaseState);
                    }

                    AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
                    if (null != apple)
                    {
                        Debug.Log(apple.originalTransactionIdentifier);
                        Debug.Log(apple.subscriptionExpirationDate);
                        Debug.Log(apple.cancellationDate);
                        Debug.Log(apple.quantity);
                    }
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                // Returning Complete closes the transaction with the store without raising
                // onPurchaseComplete, so no content is granted and the store does not deliver this
                // purchase again.
                return PurchaseProcessingResult.Complete;
            }
        }

        if (onPurchaseComplete != null)
        {
            onPurchaseComplete.Invoke(args);
        }

        // Complete tells Unity IAP the purchase is finished as soon as the synchronous event
        // returns, so subscribers must grant content inside their handlers.
        return PurchaseProcessingResult.Complete;
    }
}
