// Stand-in for Unity IAP's outcome enums: PurchaseProcessingResult and PurchaseFailureReason.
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
}
