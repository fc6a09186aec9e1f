/*
 * Base MonoBehaviour for in-app purchasing, running the shared flow around empty virtual hooks
 * (initialise, query inventory, purchase, consume, clean up) that a subclass overrides.
 * StartupBilling moves the state from INACTIVE to INITIALISING and waits for m_billingSupported to
 * be set before querying inventory. Purchase checks that billing is active, supported and that the
 * product is available. It then starts a watcher coroutine and shows progress through
 * ShowPurchaseMessage. ShutdownBilling waits for any pending purchase callback and consume to
 * clear before resetting everything. Prices, titles and consumed orders live in a
 * ProductCatalogue, and Instance returns the last object to run Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/////////////////////////////////////////////////
/// PurchaseController
///
/// Base class for in-app purchases using various platform services.
/////////////////////////////////////////////////
public abstract class PurchaseController : MonoBehaviour
{
    /// <summary>
    /// Receives the catalogue's product IDs when billing is already active, or null when billing is
    /// reported as not supported.
    /// </summary>
    public delegate void BillingInitialised(List<string> availableProducts);
    public delegate void PurchaseComplete(Purchases.eProduct product, bool success);

    protected enum eState
    {
        INACTIVE,
        INITIALISING,
        ACTIVE
    };

    protected enum eBillingSupported
    {
        UNKNOWN,
        YES,
        NO
    };

    protected enum ePurchaseMessage
    {
        SUCCESS,
        FAILED,
        CANCELED,
        REFUNDED,
        PROCESSING,
        UNAVAILABLE,
        DELAYED,
        NONE
    }

    /// <summary>
    /// Starts INACTIVE; this class sets INITIALISING and INACTIVE and only reads ACTIVE.
    /// </summary>
    protected eState                m_state;
    /// <summary>
    /// Stays UNKNOWN until something sets it after InitialiseBilling; StartupBilling polls it every
    /// frame, so it must become YES or NO for startup to continue.
    /// </summary>
    protected eBillingSupported     m_billingSupported;
    protected bool                  m_callbacksEnabled;
    /// <summary>
    /// While true, StartupBilling waits before touching the state; ShutdownBilling clears it.
    /// </summary>
    protected bool                  m_runningPurchasesCheck;
    protected bool                  m_hasRunPurchasesCheck;
    protected BillingInitialised    m_initCallback;
    protected PurchaseComplete      m_purchaseCallback;
    /// <summary>
    /// ShutdownBilling waits until this is null, so a pending consume delays cleanup.
    /// </summary>
    protected string                m_productToConsume;
    protected string[]              m_skus = new string[] { "gold_pack_1", "gold_pack_2", "gold_pack_3", "gold_pack_4",
                                                            "gold_pack_5", "gold_pack_6", "research_pack_1", "research_pack_2",
                                                            "research_pack_3", "research_pack_4", "offer_pack_1", "offer_pack_2",
                                                            "offer_pack_3", "offer_pack_4" };
    protected ProductCatalogue      m_catalogue = new ProductCatalogue();
    protected string                m_source = String.Empty;

    protected class Transaction
    {
        public string   productId;
        public bool     finished;
        /// <summary>
        /// Negative means no success has been reported yet; TrackCurrentPurchase compares it with
        /// Time.realtimeSinceStartup, so it must be taken from that clock.
        /// </summary>
        public float    successTime = -1.0f;
    }

    protected Transaction           m_currentTransaction;


    protected PurchaseController()
    {
    }

    /// <summary>
    /// Set in Awake, where the most recent Awake wins; Instance returns null before any has run.
    /// </summary>
    private	static PurchaseController g_instance = null;

    public virtual void CheckForPurchases()
    {
    }

    protected virtual void EnableCallbacks(bool state)
    {
    }

    protected virtual void PurchaseProduct(string productId)
    {
    }

    /// <summary>
    /// The default reports success without doing anything.
    /// </summary>
    protected virtual bool ConsumeProduct(string productId, string orderId)
    {
        return true;
    }

    protected virtual void InitialiseBilling()
    {
    }

    protected virtual void CleanupBilling()
    {
    }

    protected virtual void QueryInventory()
    {
    }

    public virtual void EnterPurchaseScreen(BillingInitialised callback, string source)
    {
    }

    public virtual void ExitPurchaseScreen()
    {
    }

    public string GetPrice(string productId)
    {
        return m_catalogue.GetPrice(productId);
    }

    public string GetTitle(string productId)
    {
        return m_catalogue.GetTitle(productId);
    }

    public bool IsBillingEnabled()
    {
        return m_state == eState.ACTIVE && m_billingSupported == eBillingSupported.YES;
    }

    public virtual void Purchase(Purchases.eProduct product, PurchaseComplete callback)
    {
        // Example: an enum member named Gold_Pack_1 becomes "gold_pack_1", the lower-case form the
        // catalogue and currency lookups are given.
        string productId = product.ToString().ToLower();
        if (m_state == eState.ACTIVE && m_billingSupported == eBillingSupported.YES && m_catalogue.IsAvailableForPurchase(productId))
        {
            IABLog("PurchaseController.Purchase: " + productId);
            AnalyticsTracker.Instance().LogPurchaseStarted(
                product,
                m_catalogue.GetProductCurrencyAmount(productId),
                0,
                null,
                null);

            // StartCoroutine runs the coroutine up to its first yield at once, so
            // m_currentTransaction is already set when PurchaseProduct is called.
            StartCoroutine(TrackCurrentPurchase(productId));

            // Kept until cleared elsewhere; ShutdownBilling waits for it to become null.
            m_purchaseCallback = callback;
            PurchaseProduct(productId);
            ShowPurchaseMessage(ePurchaseMessage.PROCESSING, productId);
        }
        else
        {
            // A refused purchase reports failure to the callback straight away, and no watcher is
            // started.
            ShowPurchaseMessage(ePurchaseMessage.UNAVAILABLE, productId);
            if (callback != null)
            {
                callback(product, false);
            }
        }
    }

    /// <summary>
    /// Watches one purchase. It waits each frame until the transaction is finished or gets a
    /// success time. It then allows about five seconds from that time, checking once a second, and
    /// shows DELAYED if the transaction is still unfinished. Example: a successTime of 12.0 that is
    /// still unfinished at 17.3 shows DELAYED. A successTime of exactly zero ends the first wait
    /// but skips the delay check.
    /// </summary>
    private IEnumerator TrackCurrentPurchase(string productId)
    {
        m_currentTransaction = new Transaction();
        m_currentTransaction.productId = productId;

        while (!m_currentTransaction.finished && m_currentTransaction.successTime < 0.0f)
        {
            yield return 0;
        }

        if (m_currentTransaction.successTime > 0.0f)
        {
            float timer = Time.realtimeSinceStartup;
            while (!m_currentTransaction.finished && (timer - m_currentTransaction.successTime) < 5.0f)
            {
                yield return new WaitForSeconds(1.0f);
                timer = Time.realtimeSinceStartup;
            }

            if (!m_currentTransaction.finished)
            {
                ShowPurchaseMessage(ePurchaseMessage.DELAYED, productId);
            }
        }

        // Cleared however the watch ended.
        m_currentTransaction = null;
    }

    /// <summary>
    /// First waits for any running purchase check and any startup in progress. If billing is then
    /// ACTIVE, it just hands back the product list; otherwise it starts billing itself.
    /// </summary>
    protected IEnumerator StartupBilling(BillingInitialised callback)
    {
        while (m_runningPurchasesCheck)
        {
            yield return 0;
        }

        while (m_state == eState.INITIALISING)
        {
            yield return 0;
        }

        if (m_state == eState.ACTIVE)
        {
            if (callback != null)
            {
                callback(m_catalogue.GetProductList());
            }

            IABLog("StartupBilling: billing already started!");
            yield break;
        }

        m_state = eState.INITIALISING;

        EnableCallbacks(true);
        InitialiseBilling();

        while (m_billingSupported == eBillingSupported.UNKNOWN)
        {
            yield return 0;
        }

        // When billing is unsupported, the callback receives null instead of a product list.
        if (m_billingSupported == eBillingSupported.NO)
        {
            if (callback != null)
            {
                callback(null);
            }
        }
        else
        {
            // Stored for use after QueryInventory and not called here.
            m_initCallback = callback;
            QueryInventory();
        }
    }

    /// <summary>
    /// Returns at once if billing is INACTIVE after any initialisation ends. Otherwise it waits for
    /// the pending purchase callback and consume to clear, cleans up and disables callbacks. It
    /// then resets the state, the support flag and the purchase-check flag, so StartupBilling can
    /// start again from scratch.
    /// </summary>
    protected IEnumerator ShutdownBilling()
    {
        while (m_state == eState.INITIALISING)
        {
            yield return 0;
        }

        if (m_state == eState.INACTIVE)
        {
            yield break;
        }

        while (m_purchaseCallback != null)
        {
            yield return 0;
        }

        while (m_productToConsume != null)
        {
            yield return 0;
        }

        CleanupBilling();

        EnableCallbacks(false);

        m_state = eState.INACTIVE;
        m_runningPurchasesCheck = false;
        m_billingSupported = eBillingSupported.UNKNOWN;

        IABLog("Service shut down");
    }

    protected string GetProductId(string purchaseData)
    {
        // Parses purchaseData with MiniJSON and returns null for empty input, JSON that is not an
        // object, a missing key or a non-string value; GetOrderId does the same for "orderId".
        if (!String.IsNullOrEmpty(purchaseData))
        {
            Hashtable table = MiniJSON.JsonDecode(purchaseData) as Hashtable;
            if (table != null && table.ContainsKey("productId"))
            {
                return table["productId"] as string;
            }
        }
        return null;
    }

    protected string GetOrderId(string purchaseData)
    {
        if (!String.IsNullOrEmpty(purchaseData))
        {
            Hashtable table = MiniJSON.JsonDecode(purchaseData) as Hashtable;
            if (table != null && table.ContainsKey("orderId"))
            {
                return table["orderId"] as string;
            }
        }
        return null;
    }

    protected void ShowPurchaseMessage(ePurchaseMessage message, string productId)
    {
        // Empty when the product is unknown, which selects the generic text for the refunded,
        // unavailable and delayed messages.
        string title = m_catalogue.GetTitle(productId);

        // PROCESSING opens the busy dialog; each other message closes it with a text and a flag
        // that is true only for SUCCESS, and NONE shows nothing.
        if (message == ePurchaseMessage.PROCESSING)
        {
            BusyDialog.Instance().StartBeingBusy(Localization.instance.Get("TEXT_Store_Busy"));
        }
        else if (message == ePurchaseMessage.SUCCESS)
        {
            BusyDialog.Instance().EndBeingBusy(Localization.instance.Get("TEXT_Store_Success"), true);
        }
        else if (message == ePurchaseMessage.FAILED)
        {
            BusyDialog.Instance().EndBeingBusy(Localization.instance.Get("TEXT_Store_Fail"), false);
        }
        else if (message == ePurchaseMessage.CANCELED)
        {
            BusyDialog.Instance().EndBeingBusy(Localization.instance.Get("TEXT_Store_Cancel"), false);
        }
        else if (message == ePurchaseMessage.REFUNDED)
        {
            if (!String.IsNullOrEmpty(title))
            {
                // The localized text is used as a format string with the product title as its only
                // argument.
                BusyDialog.Instance().EndBeingBusy( String.Format(Localization.instance.Get("TEXT_Store_Refunded_Item"), title), false );
            }
            else
            {
                BusyDialog.Instance().EndBeingBusy(Localization.instance.Get("TEXT_Store_Refunded_Generic"), false);
            }
        }
        else if (message == ePurchaseMessage.UNAVAILABLE)
        {
            if (!String.IsNullOrEmpty(title))
            {
                BusyDialog.Instance().EndBeingBusy(String.Format(Localization.instance.Get("TEXT_Store_Unavailable_Item"), title), false);
            }
            else
            {
                BusyDialog.Instance().EndBeingBusy(Localization.instance.Get("TEXT_Store_Unavailable_Generic"), false);
            }
        }
        else if (message == ePurchaseMessage.DELAYED)
        {
            if (!String.IsNullOrEmpty(title))
            {
                BusyDialog.Instance().EndBeingBusy(String.Format(Localization.instance.Get("TEXT_Store_Delayed_Item"), title), false);
            }
            else
            {
                BusyDialog.Instance().EndBeingBusy(Localization.instance.Get("TEXT_Store_Delayed_Generic"), false);
            }
        }
    }

    protected void IABLog(string message)
    {
        PCLog.EVENTS("In App Billing", message);
    }

    private void Awake()
    {
        g_instance = this;
    }

    public static PurchaseController Instance()
    {
        return g_instance;
    }
}
