// Stand-in for Unity IAP's UnityPurchasing, ConfigurationBuilder and StandardPurchasingModule: a store where nothing is paid.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>The standard store module.</summary>
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    /// <summary>The products to initialise the store with.</summary>
    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id));
            return this;
        }
    }

    /// <summary>
    /// Starts the store. Initialising succeeds at once with every product at a placeholder price;
    /// every purchase fails at once as unpaid (PaymentDeclined); restoring restores nothing.
    /// </summary>
    public static class UnityPurchasing
    {
        /// <summary>
        /// For tests only: true makes the next purchase succeed (ProcessPurchase is called). It goes
        /// back to false after that purchase.
        /// </summary>
        public static bool TestPayNext;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StoreController(listener, builder.Products.Select(definition => new Product(definition)).ToArray());
            Debug.Log("[store] initialised: " + string.Join(", ",
                controller.products.all.Select(product => product.definition.id + " " + product.metadata.localizedPriceString)));
            listener.OnInitialized(controller, new ExtensionProvider());
        }

        /// <summary>The store after initialising.</summary>
        private class StoreController : IStoreController
        {
            private readonly IStoreListener listener;

            internal StoreController(IStoreListener listener, Product[] products)
            {
                this.listener = listener;
                this.products = new ProductCollection(products);
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (!TestPayNext)
                {
                    Debug.Log("[store] purchase of " + product.definition.id + " failed: payment declined (not paid)");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                TestPayNext = false;
                Debug.Log("[store] purchase of " + product.definition.id + " paid (test)");
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
        }

        /// <summary>The extensions: restoring reports false (nothing restored).</summary>
        private class ExtensionProvider : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("[store] restore: nothing restored");
                callback(false);
            }
        }
    }
}
