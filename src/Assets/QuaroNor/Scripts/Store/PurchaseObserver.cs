/*
 * Receives store purchase outcomes: a product id, or product and failure reason.
 */
using UnityEngine.Purchasing;

public interface PurchaseObserver
{
    void onPurchaseSuccess(string productId);

    void onPurchaseFailure(Product product, PurchaseFailureReason reason);
}
