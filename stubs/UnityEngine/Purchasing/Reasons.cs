// Stand-in for Unity IAP's outcome enums: PurchaseProcessingResult, PurchaseFailureReason and InitializationFailureReason.
namespace UnityEngine.Purchasing
{
    /// <summary>Whether the game has finished handling a purchase.</summary>
    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    /// <summary>Why a purchase failed.</summary>
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown,
    }

    /// <summary>Why initialising failed.</summary>
    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }
}
