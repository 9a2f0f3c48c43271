// Stand-in for Unity IAP's interfaces: IStoreListener, IStoreController, IExtensionProvider, IStoreExtension, IAppleExtensions, IPurchasingModule, and PurchaseEventArgs.
using System;

namespace UnityEngine.Purchasing
{
    /// <summary>The game's side of the store: told of initialisation and of every purchase.</summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>The initialised store: its products and purchases.</summary>
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    /// <summary>A store-specific extension.</summary>
    public interface IStoreExtension
    {
    }

    /// <summary>Gives the store-specific extensions.</summary>
    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    /// <summary>The App Store extension: restoring earlier purchases.</summary>
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    /// <summary>A store module to configure purchasing with.</summary>
    public interface IPurchasingModule
    {
    }

    /// <summary>A successful purchase, handed to IStoreListener.ProcessPurchase.</summary>
    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
