// Stand-in for Unity IAP's UnityEngine.Purchasing.Security: the validator has no store keys, so Validate always throws.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }

        string productID { get; }

        DateTime purchaseDate { get; }
    }

    public enum GooglePurchaseState
    {
        Purchased,
        Cancelled,
        Refunded,
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        private GooglePlayReceipt()
        {
        }

        public string transactionID { get; }

        public string productID { get; }

        public DateTime purchaseDate { get; }

        public GooglePurchaseState purchaseState { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        private AppleInAppPurchaseReceipt()
        {
        }

        public string transactionID { get; }

        public string productID { get; }

        public DateTime purchaseDate { get; }

        public string originalTransactionIdentifier { get; }

        public DateTime subscriptionExpirationDate { get; }

        public DateTime cancellationDate { get; }

        public int quantity { get; }
    }

    public class CrossPlatformValidator
    {
        /// <summary>
        /// The keys and bundle id are discarded here; Unity's validator uses them to check receipt
        /// signatures.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        // Validates nothing: no receipt is ever accepted.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("No store keys: the receipt cannot be validated");
        }
    }
}
