// Stand-in for the Google Play in-app billing plug-in (third-party): the events through which the store's
// answers reach the game. The answers GoogleIAB queues are raised from this component's Update (on an
// object GoogleIAB creates and keeps), so that a caller hears them a frame after it asked, as from the store.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    private static GoogleIABManager g_instance;
    private readonly Queue<Action> m_pending = new Queue<Action>();

    /// <summary>Queues an answer to be raised on the next frame.</summary>
    internal static void Post(Action raise)
    {
        if (g_instance == null)
        {
            GameObject managerObject = new GameObject("GoogleIABManager");
            DontDestroyOnLoad(managerObject);
            g_instance = managerObject.AddComponent<GoogleIABManager>();
        }
        g_instance.m_pending.Enqueue(raise);
    }

    private void Update()
    {
        // Answers queued while raising these wait for the next frame.
        int count = m_pending.Count;
        for (int i = 0; i < count; ++i)
        {
            m_pending.Dequeue()();
        }
    }

    internal static void RaiseBillingSupported()
    {
        if (billingSupportedEvent != null) billingSupportedEvent();
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
    }

    internal static void RaiseQueryInventoryFailed(string error)
    {
        if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
    }

    internal static void RaisePurchaseFailed(string error)
    {
        if (purchaseFailedEvent != null) purchaseFailedEvent(error);
    }

    internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
    {
        if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
    }

    internal static void RaiseConsumePurchaseFailed(string error)
    {
        if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
    }
}
