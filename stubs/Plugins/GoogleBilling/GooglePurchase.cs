// Stand-in for the Google Play in-app billing plug-in (third-party): a purchase the store holds for the player.
public class GooglePurchase
{
    public enum GooglePurchaseState
    {
        purchased,
        canceled,
        refunded,
    }

    public GooglePurchase(string productId, string orderId, GooglePurchaseState purchaseState, string originalJson, string signature)
    {
        this.productId = productId;
        this.orderId = orderId;
        this.purchaseState = purchaseState;
        this.originalJson = originalJson;
        this.signature = signature;
    }

    public string productId { get; private set; }
    public string orderId { get; private set; }
    public GooglePurchaseState purchaseState { get; private set; }
    /// <summary>The purchase as the store's JSON text (orderId, productId, purchaseState).</summary>
    public string originalJson { get; private set; }
    /// <summary>The store's signature of originalJson.</summary>
    public string signature { get; private set; }

    public override string ToString()
    {
        return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, purchaseState: {2}", productId, orderId, purchaseState);
    }
}
