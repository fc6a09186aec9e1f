// Stand-in for the Google Play in-app billing plug-in (third-party): the calls into the store. Billing is
// not rebuilt and answers unpaid: the service binds (billing supported), an inventory query lists the
// products asked about (with no price, the store giving none) and only the purchases a test recorded
// with TestRecordPurchase (none otherwise), every purchase fails, and only a recorded purchase can be
// consumed. Answers come through GoogleIABManager's events a frame later.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class GoogleIAB
{
    private static bool g_logging;
    private static bool g_bound;
    private static readonly List<GooglePurchase> g_purchases = new List<GooglePurchase>();

    public static void enableLogging(bool shouldEnable)
    {
        g_logging = shouldEnable;
    }

    /// <summary>Binds the billing service; billingSupportedEvent follows.</summary>
    public static void init(string publicKey)
    {
        Log("init");
        g_bound = true;
        GoogleIABManager.Post(GoogleIABManager.RaiseBillingSupported);
    }

    public static void unbindService()
    {
        Log("unbindService");
        g_bound = false;
    }

    /// <summary>Lists the given products and the player's purchases (queryInventorySucceededEvent).</summary>
    public static void queryInventory(string[] skus)
    {
        Log("queryInventory");
        if (!g_bound)
        {
            GoogleIABManager.Post(() => GoogleIABManager.RaiseQueryInventoryFailed("Billing service is not bound: call init first."));
            return;
        }

        List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
        if (skus != null)
        {
            foreach (string sku in skus)
            {
                skuInfos.Add(new GoogleSkuInfo(sku, string.Empty, sku));
            }
        }
        List<GooglePurchase> purchases = new List<GooglePurchase>(g_purchases);
        GoogleIABManager.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos));
    }

    /// <summary>Asks to buy a product: it is never sold here (purchaseFailedEvent).</summary>
    public static void purchaseProduct(string sku)
    {
        Log("purchaseProduct: " + sku);
        string error = g_bound ? "Purchase of " + sku + " failed: the store sells nothing here." : "Billing service is not bound: call init first.";
        GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseFailed(error));
    }

    /// <summary>Consumes a purchase the player holds, so that it can be bought again.</summary>
    public static void consumeProduct(string sku)
    {
        Log("consumeProduct: " + sku);
        GooglePurchase purchase = g_bound ? g_purchases.Find(p => p.productId == sku) : null;
        if (purchase == null)
        {
            GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
            return;
        }
        g_purchases.Remove(purchase);
        GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
    }

    /// <summary>
    /// For tests only: records a purchase as the store would hold it (unsigned, so a server that checks
    /// signatures rejects it), to be listed by the next inventory query.
    /// </summary>
    public static GooglePurchase TestRecordPurchase(string productId, string orderId)
    {
        Hashtable json = new Hashtable();
        json["orderId"] = orderId;
        json["productId"] = productId;
        json["purchaseState"] = 0;
        GooglePurchase purchase = new GooglePurchase(productId, orderId, GooglePurchase.GooglePurchaseState.purchased, MiniJSON.JsonEncode(json), string.Empty);
        g_purchases.Add(purchase);
        return purchase;
    }

    private static void Log(string message)
    {
        if (g_logging)
        {
            Debug.Log("GoogleIAB: " + message);
        }
    }
}
