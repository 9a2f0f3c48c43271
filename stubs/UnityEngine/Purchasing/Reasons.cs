// Stand-in for Unity IAP's outcome enums: PurchaseProcessingResult, PurchaseFailureReason and InitializationFailureReason.
namespace UnityEngine.Purchasing
{
    /// <summary>Whether the game has finished handling a purchase.</summary>
    public enum PurchaseProcessingResult
    {
        Complete,
    }

    /// <summary>Why a purchase failed.</summary>
    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }

    /// <summary>Why initialising failed.</summary>
    public enum InitializationFailureReason
    {
    }
}
