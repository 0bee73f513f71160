/*
 * Stand-in for Unity IAP (UnityEngine.Purchasing, UnityEngine.Purchasing.Extension). No store
 * here: initialising reports, on a later frame, the products that the builder added, available
 * and with no price text; a purchase is declined, because the store answers unpaid. Only the tests
 * may switch it to paid, and then the purchase reaches ProcessPurchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        /// <summary>
        /// Always the same as id here; Unity IAP can map a product to a different id for each
        /// store.
        /// </summary>
        public string storeSpecificId => id;
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.all.Add(new Product { definition = new ProductDefinition { id = id, type = type }, availableToPurchase = true });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Set only by the tests: the store then takes payment.</summary>
        internal static bool paid;

        /// <summary>
        /// OnInitializeFailed is never raised here, even when no products were added.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = builder.products };
            Engine.Later(() =>
            {
                Debug.Log($"[store] initialised with {store.products.all.Count} products");
                listener.OnInitialized(store, store);
            });
        }

        class Store : IStoreController, IExtensionProvider
        {
            internal IStoreListener listener;
            public ProductCollection products { get; internal set; }
            /// <summary>
            /// Gives null for every extension, so a call such as RestoreTransactions made through
            /// it throws a NullReferenceException; Unity IAP returns the store's own extension
            /// object.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => default;

            public void InitiatePurchase(Product product)
            {
                Engine.Later(() =>
                {
                    if (!paid)
                    {
                        Debug.Log($"[store] purchase of {product.definition.id} declined");
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    Debug.Log($"[store] purchase of {product.definition.id} paid");
                    // The result is ignored here; Unity IAP keeps a Pending purchase open and
                    // delivers it again until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public interface IStoreExtension { }
}
