// Stand-in for the store behind Unity IAP: every purchase answers unpaid unless a test has asked for one paid answer.
using System;
using System.Linq;

namespace UnityEngine.Purchasing
{
    internal sealed class StandInStore : IStoreController, IExtensionProvider
    {
        // Every product shows this price text; there is no store to ask for real prices.
        private const string PriceString = "0.99 USD";

        private static bool s_AnswerNextPaid;

        private readonly IStoreListener m_Listener;

        private StandInStore(IStoreListener listener, ProductCollection products)
        {
            m_Listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        internal static void AnswerNextPurchasePaid()
        {
            s_AnswerNextPaid = true;
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.Products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }

            Product[] all = builder.Products
                .Select(p => new Product(new ProductDefinition(p.Key), new ProductMetadata(PriceString)))
                .ToArray();
            var store = new StandInStore(listener, new ProductCollection(all));
            listener.OnInitialized(store, store);
        }

        // Answers at once, inside this call.
        public void InitiatePurchase(Product product)
        {
            if (s_AnswerNextPaid)
            {
                s_AnswerNextPaid = false;
                string transactionId = Guid.NewGuid().ToString("N");
                product.transactionID = transactionId;
                product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"\"}";
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
                return;
            }

            m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }
}
