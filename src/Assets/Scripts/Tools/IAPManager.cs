using System;
using Assets.Scripts.UI;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Assets.Scripts.Tools
{
    /// <summary>
    /// The game's in-app purchases over Unity IAP: three consumable coin packs and a
    /// non-consumable that turns ads off.
    /// </summary>
    public class IAPManager : Singleton<IAPManager>, IStoreListener
    {
        private const string ProductNoAds = "remove_ads";

        private const string AdsDisabledKey = "publishing_service/are_ads_disabled";

        private static readonly string[] coinProducts =
        {
            StoreScreen.PRODUCT_SMALL_COINS, StoreScreen.PRODUCT_MEDIUM_COINS, StoreScreen.PRODUCT_BIG_COINS
        };

        private IStoreController storeController;
        private IExtensionProvider storeExtensions;

        /// <summary>
        /// Raised with the outcome of every purchase: whether it succeeded, and the product id.
        /// </summary>
        public event Action<bool, string> onPurchase;

        private bool IsInitialized()
        {
            return storeController != null && storeExtensions != null;
        }

        /// <summary>
        /// Registers the products with the store. Once initialised, the coin packs' prices are
        /// shown in the store screen.
        /// </summary>
        public void InitIapPurchases()
        {
            if (IsInitialized())
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var productId in coinProducts)
            {
                builder.AddProduct(productId, ProductType.Consumable);
            }

            builder.AddProduct(ProductNoAds, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Buys the product; onPurchase reports the outcome, a failure at once when the store is
        /// not initialised or does not know the product.
        /// </summary>
        public void Purchase(string productId)
        {
            if (!IsInitialized())
            {
                Debug.Log("IAP: purchase failed, not initialized: " + productId);
                RaisePurchase(false, productId);
                return;
            }

            var product = storeController.products.WithID(productId);
            if (product == null)
            {
                Debug.Log("IAP: purchase failed, unknown product: " + productId);
                RaisePurchase(false, productId);
                return;
            }

            storeController.InitiatePurchase(product);
        }

        public void PurchaseNoAds()
        {
            Purchase(ProductNoAds);
        }

        /// <summary>
        /// Asks the store to restore earlier purchases; the callback gets the outcome (false when
        /// not initialised). Restored products arrive through ProcessPurchase.
        /// </summary>
        public void RestoreIAP(Action<bool> onRestored)
        {
            if (!IsInitialized())
            {
                onRestored(false);
                return;
            }

            storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
            {
                Debug.Log("IAP: restore purchases result: " + result);
                onRestored(result);
            });
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            storeController = controller;
            storeExtensions = extensions;

            var storeScreen = Singleton<StoreScreen>.Instance;
            foreach (var productId in coinProducts)
            {
                var product = controller.products.WithID(productId);
                if (product != null)
                {
                    storeScreen.SetRealCostOfCoins(productId, product.metadata.localizedPriceString);
                }
            }
        }

        /// <summary>
        /// A bought or restored product. The no-ads product stores the ads-disabled flag and hides
        /// its button.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            var productId = args.purchasedProduct.definition.id;

            if (productId == ProductNoAds)
            {
                PlayerPrefs.SetInt(AdsDisabledKey, 1);
                PlayerPrefs.Save();
                Singleton<SocialWrapper>.Instance.HidePurchaseAdsButton(true);
            }

            RaisePurchase(true, productId);
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("IAP: purchase of " + product.definition.id + " failed: " + failureReason);
            RaisePurchase(false, product.definition.id);
        }

        private void RaisePurchase(bool succeed, string productId)
        {
            if (onPurchase != null) onPurchase(succeed, productId);
        }
    }
}
