// Stand-in for Unity IAP's UnityEngine.Purchasing API (billing stand-in): products are reported, purchases answer unpaid.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        /// <summary>
        /// Unity's ProductType also has Subscription.
        /// </summary>
        NonConsumable,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        DuplicateTransaction,
    }

    public enum PurchaseProcessingResult
    {
        /// <summary>
        /// Unity also has Pending, which holds a purchase open until it is confirmed.
        /// </summary>
        Complete,
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }

        // Set only by a paid purchase; null until then.
        public string transactionID { get; internal set; }

        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] m_Products;

        internal ProductCollection(Product[] products)
        {
            m_Products = products;
        }

        public Product[] all => m_Products;

        // null for an id that was not configured.
        public Product WithID(string id) => m_Products.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<KeyValuePair<string, ProductType>> Products = new List<KeyValuePair<string, ProductType>>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        // A second AddProduct with the same id is ignored, as in Unity.
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!Products.Any(p => p.Key == id))
                Products.Add(new KeyValuePair<string, ProductType>(id, type));
            return this;
        }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance() => s_Instance;

        // For tests only: the next InitiatePurchase (one only) answers paid and calls ProcessPurchase.
        public static void AnswerNextPurchasePaidForTest()
        {
            StandInStore.AnswerNextPurchasePaid();
        }
    }

    public static class UnityPurchasing
    {
        // Answers at once, inside this call: OnInitialized with the configured products, or
        // OnInitializeFailed(NoProductsAvailable) when none were added.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore.Initialize(listener, builder);
        }
    }
}
