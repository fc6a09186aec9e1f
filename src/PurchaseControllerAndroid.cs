/*
 * Drives Android in-app billing through the GoogleIAB plugin on top of the PurchaseController
 * base, whose shared state (m_state, m_catalogue, callbacks, current transaction and flags) these
 * methods read and write. Store results arrive as plugin events that EnableCallbacks subscribes.
 * An inventory query rebuilds the catalogue and passes each owned purchase to ProcessPurchaseData,
 * which sends it to R2InAppPayments for server validation. ServerPurchaseCallback then consumes
 * the store item, awards the product through Purchases and reports to the UI and analytics. A
 * one-time startup check reuses this path for earlier purchases and counts them down before
 * leaving the purchase screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PurchaseControllerAndroid : PurchaseController
{
    private R2InAppPayments m_r2Payments = null;
    /// <summary>
    /// Number of owned purchases from the startup inventory query still waiting for an outcome.
    /// cbQueryInventorySucceededEvent resets it and counts it up. During the startup check,
    /// ProcessPurchaseData and ServerPurchaseCallback count it down, and reaching zero calls
    /// ExitPurchaseScreen.
    /// </summary>
    private int m_oldPurchasesToProcess = 0;

    public PurchaseControllerAndroid()
    {
    }

    /// <summary>
    /// The source label is kept in m_source so that the cancel and confirm analytics events logged
    /// later can report it.
    /// </summary>
    public override void EnterPurchaseScreen(BillingInitialised callback, string source)
    {
        m_source = source;
        StartCoroutine(StartupBilling(callback));
    }

    public override void ExitPurchaseScreen()
    {
        StartCoroutine(ShutdownBilling());
    }

    protected override void InitialiseBilling()
    {
        // Plugin logging is switched on only for non-release builds.
        if (!BuildSettings.IsRelease())
        {
            GoogleIAB.enableLogging(true);
        }
        GoogleIAB.init(R2Settings.Instance().PublicKey());
        // The validation component is created on the first initialisation and reused afterwards,
        // so repeated calls do not stack several R2InAppPayments components on this object.
        if (m_r2Payments == null)
        {
            m_r2Payments = gameObject.AddComponent<R2InAppPayments>();
        }
    }

    protected override void CleanupBilling()
    {
        GoogleIAB.unbindService();
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public override void CheckForPurchases()
    {
        // The flag is checked here and again inside the coroutine, because the coroutine may wait
        // several frames before it starts the check.
        if (!m_hasRunPurchasesCheck)
        {
            StartCoroutine(RunPurchasesCheck());
        }
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private IEnumerator RunPurchasesCheck()
    {
        // Waits one frame at a time until m_state is INACTIVE, so the check starts only from the
        // INACTIVE state that it then leaves.
        while (m_state != eState.INACTIVE)
        {
            yield return 0;
        }

        if (m_hasRunPurchasesCheck)
        {
            yield break; // we don't need to run this if check has already been ran since app start-up.
        }

        m_state = eState.INITIALISING;

        // Both flags are set before billing starts. Later callbacks therefore treat their results
        // as part of the startup check, and any further CheckForPurchases call does nothing.
        m_runningPurchasesCheck = true;
        m_hasRunPurchasesCheck = true;
        EnableCallbacks(true);
        InitialiseBilling();

        // m_billingSupported is changed only by cbBillingSupportedEvent or
        // cbBillingNotSupportedEvent, which EnableCallbacks has just subscribed.
        while (m_billingSupported == eBillingSupported.UNKNOWN)
        {
            yield return 0;
        }

        // When billing is not supported, no query is made, so no inventory callback follows and
        // the check ends here.
        if (m_billingSupported == eBillingSupported.YES)
        {
            GoogleIAB.queryInventory(m_skus);
        }
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    protected override void QueryInventory()
    {
        GoogleIAB.queryInventory(m_skus);
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    protected override bool ConsumeProduct(string productId, string orderId)
    {
        // Both ids are required; an empty one returns false, which ServerPurchaseCallback treats
        // as a failed purchase.
        if (string.IsNullOrEmpty(productId) || string.IsNullOrEmpty(orderId))
        {
            return false;
        }

        m_productToConsume = productId;
        // The store is asked to consume the product before the duplicate check, so a repeated
        // order is still consumed with the store. Either consume callback clears
        // m_productToConsume again.
        GoogleIAB.consumeProduct(productId);

        // An order already recorded in the catalogue returns false, so ServerPurchaseCallback
        // takes its failure branch and the same order is never awarded twice. Otherwise the order
        // is recorded and true is returned.
        if (m_catalogue.IsOrderConsumed(orderId))
        {
            return false;
        }

        m_catalogue.ConsumeOrder(orderId);
        return true;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    protected override void PurchaseProduct(string productId)
    {
        GoogleIAB.purchaseProduct(productId);
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    protected override void EnableCallbacks(bool state)
    {
        // Returning when nothing changes keeps each handler subscribed at most once, since adding
        // a delegate twice would make it run twice per event.
        if (m_callbacksEnabled == state)
        {
            return; // nothing to do so return now.
        }

        m_callbacksEnabled = state;
        IABLog("EnableCallbacks: " + state);

        if (m_callbacksEnabled)
        {
            GoogleIABManager.billingSupportedEvent += cbBillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent += cbBillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent += cbQueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent += cbQueryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += cbPurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += cbPurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent += cbPurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent += cbConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent += cbConsumePurchaseFailedEvent;
        }
        else
        {
            GoogleIABManager.billingSupportedEvent -= cbBillingSupportedEvent;
            GoogleIABManager.billingNotSupportedEvent -= cbBillingNotSupportedEvent;
            GoogleIABManager.queryInventorySucceededEvent -= cbQueryInventorySucceededEvent;
            GoogleIABManager.queryInventoryFailedEvent -= cbQueryInventoryFailedEvent;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= cbPurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent -= cbPurchaseSucceededEvent;
            GoogleIABManager.purchaseFailedEvent -= cbPurchaseFailedEvent;
            GoogleIABManager.consumePurchaseSucceededEvent -= cbConsumePurchaseSucceededEvent;
            GoogleIABManager.consumePurchaseFailedEvent -= cbConsumePurchaseFailedEvent;
        }
    }

    //---------------------------------------------------------------
    // Handler Methods for when an Async callback is generated.
    //---------------------------------------------------------------
    private void cbBillingSupportedEvent()
    {
        m_billingSupported = eBillingSupported.YES;
        IABLog("cbBillingSupportedEvent");
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void cbBillingNotSupportedEvent(string error)
    {
        m_billingSupported = eBillingSupported.NO;
        IABLog("cbBillingNotSupportedEvent: " + error);

        Dictionary<string, string> paramsDict = AnalyticsTracker.Instance().GetParamsDictionary();
        // An empty or null error is logged as the text "null", so the analytics parameter is
        // always present.
        if (!string.IsNullOrEmpty(error))
        {
            paramsDict.Add("error", error);
        }
        else
        {
            paramsDict.Add("error", "null");
        }

        AnalyticsTracker.Instance().LogEvent("billing_not_supported", paramsDict);
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void cbQueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        IABLog("cbQueryInventorySucceededEvent: purchases: " + purchases.Count + ", skus: " + skus.Count);

        // The catalogue is rebuilt from scratch on each successful query, so products the store no
        // longer returns drop out of it.
        m_catalogue.Clear();

        foreach (GoogleSkuInfo sku in skus)
        {
            m_catalogue.AddProduct(sku.productId, sku.price, sku.title);
        }

        // Only purchases in the purchased state are validated and counted; each one starts its own
        // ProcessPurchaseData coroutine.
        m_oldPurchasesToProcess = 0;
        foreach (GooglePurchase purchase in purchases)
        {
            if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.purchased)
            {
                IABLog("Inventory Purchase: " + purchase.productId);
                StartCoroutine(ProcessPurchaseData(purchase.originalJson, purchase.signature));
                m_oldPurchasesToProcess++;
            }
        }

        // The init callback receives the product list once and is then cleared, so a later query
        // does not call it again.
        if (m_initCallback != null)
        {
            m_initCallback.Invoke(m_catalogue.GetProductList());
            m_initCallback = null;
        }

        m_state = eState.ACTIVE;

        // With nothing owned, no ServerPurchaseCallback will come to count down, so the startup
        // check leaves the purchase screen right away.
        if (m_runningPurchasesCheck && m_oldPurchasesToProcess == 0)
        {
            ExitPurchaseScreen();
        }
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void cbQueryInventoryFailedEvent(string error)
    {
        // A null product list tells the init callback that the query failed; the state still
        // becomes ACTIVE, as it does on success.
        if (m_initCallback != null)
        {
            m_initCallback.Invoke(null);
            m_initCallback = null;
        }

        IABLog("cbQueryInventoryFailedEvent: " + error);
        m_state = eState.ACTIVE;
        if (m_runningPurchasesCheck)
        {
            ExitPurchaseScreen();
        }
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void cbPurchaseSucceededEvent(GooglePurchase purchase)
    {
        // The success time is stamped only when the purchase matches the product of the
        // transaction in progress.
        if ((m_currentTransaction != null) && (purchase.productId == m_currentTransaction.productId))
        {
            m_currentTransaction.successTime = Time.realtimeSinceStartup;
        }

        // The product stays unavailable until cbConsumePurchaseSucceededEvent marks it available
        // again after consumption.
        m_catalogue.SetProductAvailable(purchase.productId, false);
        IABLog("cbPurchaseSucceededEvent:" + purchase.ToString());
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void cbPurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        IABLog("cbPurchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);

        // Marking the matching transaction finished happens before validation starts; the award
        // itself waits for ServerPurchaseCallback.
        if (m_currentTransaction != null)
        {
            string productId = GetProductId(purchaseData);
            if (productId == m_currentTransaction.productId)
            {
                m_currentTransaction.finished = true;
            }
        }

        StartCoroutine(ProcessPurchaseData(purchaseData, signature));
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void cbPurchaseFailedEvent(string error)
    {
        // A null product id is passed to the message when no transaction is in progress.
        ShowPurchaseMessage(ePurchaseMessage.CANCELED, (m_currentTransaction != null) ? m_currentTransaction.productId : null);
        if (m_currentTransaction != null)
        {
            AnalyticsTracker.Instance().LogPurchaseCancelled(Purchases.GetProductEnum(m_currentTransaction.productId),
                                                             m_catalogue.GetProductCurrencyAmount(m_currentTransaction.productId),
                                                             0,
                                                             m_source);
        }

        if (m_currentTransaction != null)
        {
            m_currentTransaction.finished = true;
        }

        // The purchase callback reports failure once and is then cleared.
        if (m_purchaseCallback != null)
        {
            m_purchaseCallback.Invoke(Purchases.GetProductEnum(m_currentTransaction.productId), false);
        }
        m_purchaseCallback = null;

        IABLog("cbPurchaseFailedEvent: " + error);
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void cbConsumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        // Successful consumption makes the product purchasable again.
        m_catalogue.SetProductAvailable(purchase.productId, true);
        m_productToConsume = null;
        IABLog("cbConsumePurchaseSucceededEvent: " + purchase);
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void cbConsumePurchaseFailedEvent(string error)
    {
        // On a failed consume the pending product is cleared, but availability is left as it was.
        m_productToConsume = null;
        IABLog("cbConsumePurchaseFailedEvent: " + error);
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    protected IEnumerator ProcessPurchaseData(string purchaseData, string signature)
    {
        string productId = GetProductId(purchaseData);

        // Purchase data without a product id cannot be validated. During the startup check it
        // still counts as handled, so the countdown can reach zero.
        if (string.IsNullOrEmpty(productId))
        {
            if (m_runningPurchasesCheck)
            {
                --m_oldPurchasesToProcess;
                if (m_oldPurchasesToProcess == 0)
                {
                    ExitPurchaseScreen();
                }
            }
            yield break;
        }

        // The product is marked unavailable while validation runs.
        m_catalogue.SetProductAvailable(productId, false);

        string m_inGameCurrencyType = m_catalogue.GetProductCurrencyType(productId);
        int inGameCurrencyAmount = m_catalogue.GetProductCurrencyAmount(productId);
        // The in-game currency type and amount come from the catalogue and are sent with the store
        // data; ServerPurchaseCallback receives the result.
        m_r2Payments.StartValidation(purchaseData,
                                     signature,
                                     productId,
                                     m_inGameCurrencyType,
                                     inGameCurrencyAmount,
                                     ServerPurchaseCallback);
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void ServerPurchaseCallback(bool success, bool valid, string purchaseData, string productId)
    {
        // success means that the server replied with a verdict, and valid is that verdict, as set
        // in R2InAppPayments.DoServerValidation.
        Purchases.eProduct product = Purchases.GetProductEnum(productId);

        // Consumption depends only on the server replying, not on valid. A purchase the server
        // marks invalid is therefore still consumed and its order recorded, while the failure
        // branch below awards nothing. After this line, success also requires that the order had
        // not been consumed before.
        if (success == true)
        {
            success = ConsumeProduct(productId, GetOrderId(purchaseData));
        }

        // Each validated purchase from the startup check counts down once, whatever the outcome,
        // and the last one leaves the purchase screen.
        if (m_runningPurchasesCheck)
        {
            m_oldPurchasesToProcess -= 1;
            if (m_oldPurchasesToProcess == 0)
            {
                ExitPurchaseScreen();
            }
        }

        Dictionary<string, string> paramsDict = new Dictionary<string, string>();
        paramsDict.Add("DeviceModel", AnalyticsTracker.GetDeviceDesc());
        paramsDict.Add("AppVersion", BuildSettings.GameVersion());
        paramsDict.Add("PlayerName", ProfileManager.Instance().GetPlayerName());
        paramsDict.Add("R2Validated", valid.ToString());
        paramsDict.Add("ServerReplied", success.ToString());
        // Both a positive verdict and a successful consume are needed. Otherwise the caller, the
        // busy dialog and analytics are told of a failure, and the method returns before any
        // award.
        if ((valid == false) || (success == false))
        {
            if (m_purchaseCallback != null)
            {
                m_purchaseCallback.Invoke(product, false);
                m_purchaseCallback = null;
            }

            if (BusyDialog.Instance() != null)
            {
                BusyDialog.Instance().EndBeingBusy(Localization.instance.Get("TEXT_Store_Fail"), false);
            }
            paramsDict.Add("Success", "False");
            paramsDict.Add("Orders", purchaseData);
            AnalyticsTracker.Instance().LogEvent("GooglePlayIAB", paramsDict);
            AnalyticsTracker.Instance().LogPurchaseCancelled(product,
                                                             m_catalogue.GetProductCurrencyAmount(productId),
                                                             0,
                                                             m_source);
            return;
        }

        paramsDict.Add("Order_1productId", productId);

        // Award the player with their product
        Purchases.Instance().ProcessPurchaseComplete(product);
        // The caller is told only after Purchases has applied the award.
        if (m_purchaseCallback != null)
        {
            m_purchaseCallback.Invoke(product, true);
            m_purchaseCallback = null;
        }

        if (BusyDialog.Instance() != null)
        {
            BusyDialog.Instance().EndBeingBusy(Localization.instance.Get("TEXT_Store_Success"), true);
        }

        if (ProfileManager.Instance() != null)
        {
            ProfileManager.Instance().Save(true);
        }

        paramsDict.Add("Success", "True");
        AnalyticsTracker.Instance().LogEvent("GooglePlayIAB", paramsDict);
        AnalyticsTracker.Instance().LogPurchaseConfirmed(product,
                                                         m_catalogue.GetProductCurrencyAmount(productId),
                                                         0,
                                                         m_source);
    }
}
