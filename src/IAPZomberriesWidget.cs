/*
 * Shows one gold pack in the purchase UI and handles buying it. It labels the pack with its amount
 * and, for packs other than the first, adds an extra-free sticker measured against pack one. A
 * successful purchase by money or gold triggers the music cue and sends OnInit back to this
 * object.
 */
using UnityEngine;


class IAPZomberriesWidget : MonoBehaviour {
    /// <summary>
    /// Must be set to a gold pack in the inspector. Awake logs an error for the default
    /// NUM_PRODUCTS or any other non-gold product.
    /// </summary>
    public Purchases.eProduct m_productID = Purchases.eProduct.NUM_PRODUCTS;

    private int m_numZomberries = 0;

    void Awake()
    {
        if (!Purchases.IsGoldPack(m_productID))
            Debug.LogError("IAPZomberriesWidget: Product ID is not a gold pack on: " + name);
    }

    void OnEnable()
    {
        // Skips all labelling when either purchase singleton is absent.
        if (Purchases.Instance() && InAppPurchaseParams.Instance())
        {
            m_numZomberries = InAppPurchaseParams.Instance().GetGoldInPack(m_productID);

            UILabel lbl = GameObjectUtils.GetChildComponent<UILabel>(transform, "Button");
            lbl.text = NGUIUtils.GetNiceNumber(m_numZomberries);

            // show extra free button
            if (m_productID != Purchases.eProduct.GOLD_PACK_1)
            {
                int packOneAmount = InAppPurchaseParams.Instance().GetGoldInPack(Purchases.eProduct.GOLD_PACK_1);
                IAPPurchaseWidget.SetExtraFreeSticker(transform, packOneAmount, Purchases.eProduct.GOLD_PACK_1, m_numZomberries, m_productID);
            }
        }
    }

    void OnBuyWithMoneyClicked()
    {
        // Real-money purchases complete asynchronously through PurchaseCallback.
        if (Purchases.IsGoldPack(m_productID))
            PurchaseController.Instance().Purchase(m_productID, PurchaseCallback);
    }

    void PurchaseCallback(Purchases.eProduct product, bool success)
    {
        // Only successful results for gold packs count as a completed purchase.
        if (success && Purchases.IsGoldPack(product))
            OnSuccessfullPurchase();
    }

    /// <summary>
    /// Completes the purchase immediately through Purchases, without going through
    /// PurchaseController.
    /// </summary>
    void OnBuyWithGoldClicked()
    {
        Purchases.Instance().ProcessPurchaseComplete(m_productID);
        OnSuccessfullPurchase();
    }

    void OnSuccessfullPurchase()
    {
        MusicManager.Instance().OnIAP();
        // OnInit goes to components on this object, letting them refresh after the purchase.
        gameObject.SendMessage("OnInit");
    }
}
