// Stand-in for the Google Play in-app billing plug-in (third-party): a product the store lists.
public class GoogleSkuInfo
{
    public GoogleSkuInfo(string productId, string price, string title)
    {
        this.productId = productId;
        this.price = price;
        this.title = title;
    }

    public string productId { get; private set; }
    /// <summary>The price as the store shows it; empty when the store gives none.</summary>
    public string price { get; private set; }
    public string title { get; private set; }
}
