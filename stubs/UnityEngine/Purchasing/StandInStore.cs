// Stand-in for Unity IAP's store behind IStoreController and IExtensionProvider: every purchase is
// declined as unpaid and restoring fails, unless a test sets StandardPurchasingModule.StandInApprovePurchases.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The initialised store: its products, purchases, and the Apple restore extension.
    /// </summary>
    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        public StandInStore(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            Product[] all = new Product[definitions.Count];
            for (int i = 0; i < all.Length; ++i)
            {
                all[i] = new Product(definitions[i]);
            }
            products = new ProductCollection(all);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            if (!StandardPurchasingModule.StandInApprovePurchases)
            {
                Console.WriteLine("[iap] purchase " + product.definition.id + ": payment declined");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            Console.WriteLine("[iap] purchase " + product.definition.id + ": approved (test)");
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Console.WriteLine("[iap] restore transactions: failed");
            callback(false);
        }
    }
}
