using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// The store: the product list read from its CSV, a purchase through Google billing (which answers
/// unpaid here), a purchase the billing stand-in holds for the player, checked with the game's
/// server (which answers unverified), and store items priced in gold.
/// </summary>
public class StoreTests : IDisposable
{
    private readonly R2Server m_server = new R2Server();
    private PlayerData15 m_player;
    private UILabel m_busyLabel;
    private UILabel m_confirmLabel;

    public StoreTests()
    {
        Engine.Reset();
        m_server.Start(0);
    }

    public void Dispose()
    {
        m_server.Stop();
    }

    /// <summary>
    /// The objects the store works with, as the scenes hold them: the server settings with analytics
    /// and location, the saved data (profile, player currencies, store tweaks) reset as for a new
    /// profile, the busy dialog, and the object with Purchases, which adds the purchase controller
    /// when it starts.
    /// </summary>
    private void BuildStoreWorld()
    {
        GameObject settingsObject = new GameObject("R2Settings");
        settingsObject.SetActive(false);
        R2Settings settings = settingsObject.AddComponent<R2Settings>();
        settings.MAIN_PRODUCTION_URL = m_server.Url;
        settings.BI_PRODUCTION_URL = m_server.Url;
        settingsObject.SetActive(true);
        settings.SetPlayerToken("store-test-player");
        settingsObject.AddComponent<AnalyticsTracker>();
        settingsObject.AddComponent<GPSController>().m_useFakeGPS = true;

        GameObject root = new GameObject("ExtractionData");
        root.AddComponent<ExtractionData>();
        ProfileManager profiles = root.AddComponent<ProfileManager>();
        GameObject data = new GameObject("PlayerData");
        data.transform.parent = root.transform;
        m_player = data.AddComponent<PlayerData15>();
        data.AddComponent<InAppPurchaseParams>();
        profiles.Reset();

        GameObject busy = new GameObject("BusyDialogPanel");
        GameObject label = new GameObject("BusyDialog");
        label.transform.parent = busy.transform;
        m_busyLabel = label.AddComponent<UILabel>();
        new GameObject("IAPTransactionSuccess").transform.parent = busy.transform;
        busy.AddComponent<BusyDialog>();

        new GameObject("Purchases").AddComponent<Purchases>();
        Engine.Step();
    }

    /// <summary>Runs frames until done, for at most the given real time.</summary>
    private static void RunUntil(Func<bool> done, double seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.Elapsed.TotalSeconds < seconds)
        {
            Engine.Step();
        }
    }

    [Fact]
    public void ProductListLoadedWithItsPrices()
    {
        GameObject store = new GameObject("Purchases");
        Purchases purchases = store.AddComponent<Purchases>();
        Engine.Step();

        Assert.Same(purchases, Purchases.Instance());
        Assert.IsType<PurchaseControllerAndroid>(PurchaseController.Instance());
        for (int i = 0; i < (int)Purchases.eProduct.NUM_PRODUCTS; i++)
        {
            Purchases.eProduct product = (Purchases.eProduct)i;
            Assert.Equal(product.ToString().ToLower(), purchases.GetProductID(product));
            Assert.NotEqual(string.Empty, purchases.GetProductTitle(product));
            Assert.NotEqual(string.Empty, purchases.GetProductDescription(product));
            Assert.True(purchases.GetProductPrice(product) > 0.0f);
        }
        Assert.Equal("A few pieces", purchases.GetProductTitle(Purchases.eProduct.GOLD_PACK_1));
        Assert.Equal(0.99f, purchases.GetProductPrice(Purchases.eProduct.GOLD_PACK_1));
        Assert.Equal(99.99f, purchases.GetProductPrice(Purchases.eProduct.RESEARCH_PACK_4));
        Assert.Equal("$", purchases.GetCurrencySymbol());
        Assert.Equal("USD", purchases.GetCurrencyCode());
    }

    [Fact]
    public void GoldPackBoughtFromTheStoreIsRefusedAndTheGoldStays()
    {
        BuildStoreWorld();
        int gold = m_player.GetNumZomberries();

        List<string> products = null;
        PurchaseController.Instance().EnterPurchaseScreen(list => products = list, "IAPDialog");
        RunUntil(() => products != null, 5.0);
        Assert.Contains("gold_pack_1", products);
        Assert.True(PurchaseController.Instance().IsBillingEnabled());

        // The store item as the dialog shows it: the shared purchase widget and the gold pack widget.
        GameObject item = new GameObject("GoldPack1");
        item.SetActive(false);
        new GameObject("Button").AddComponent<UILabel>().transform.parent = item.transform;
        item.AddComponent<IAPPurchaseWidget>().m_productID = Purchases.eProduct.GOLD_PACK_1;
        item.AddComponent<IAPZomberriesWidget>().m_productID = Purchases.eProduct.GOLD_PACK_1;
        item.SetActive(true);

        item.SendMessage("OnBuyClicked");
        Assert.Equal("TEXT_Store_Busy", m_busyLabel.text);
        RunUntil(() => m_busyLabel.text != "TEXT_Store_Busy", 5.0);

        Assert.Equal("TEXT_Store_Cancel", m_busyLabel.text);
        Assert.Equal(gold, m_player.GetNumZomberries());

        PurchaseController.Instance().ExitPurchaseScreen();
        Engine.Run(5);
        Assert.False(PurchaseController.Instance().IsBillingEnabled());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void PurchaseHeldByTheStoreIsCheckedWithTheServerAndGrantsNothingUnverified()
    {
        GoogleIAB.TestRecordPurchase("gold_pack_2", "GPA.0000-1111-2222");
        BuildStoreWorld();
        int gold = m_player.GetNumZomberries();

        // As the mission screen does on entering: purchases the store holds are checked.
        PurchaseController.Instance().CheckForPurchases();
        RunUntil(() => m_busyLabel.text == "TEXT_Store_Fail", 10.0);
        Engine.Run(5);

        Assert.Equal("TEXT_Store_Fail", m_busyLabel.text);
        Assert.Equal(gold, m_player.GetNumZomberries());
        // The server answered, so the store's purchase was consumed and its order is not sent again.
        Assert.Equal("GPA.0000-1111-2222", PlayerPrefs.GetString("consumed_orders"));
        Assert.False(PurchaseController.Instance().IsBillingEnabled());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    /// <summary>
    /// The currency dialogs as the front end holds them: the confirm prompt, the store dialog with
    /// its grid, the shared backdrop, the gold success popup, the offer wall and the purchases panel.
    /// </summary>
    private GameCurrencyController BuildCurrencyDialogs()
    {
        GameObject root = new GameObject("GameCurrency");
        root.SetActive(false);
        GameObject confirm = new GameObject("ConfirmIAP");
        confirm.transform.parent = root.transform;
        m_confirmLabel = new GameObject("MessageLabel").AddComponent<UILabel>();
        m_confirmLabel.transform.parent = confirm.transform;
        confirm.AddComponent<ConfirmIAPDialog>();
        GameObject dialog = new GameObject("IAPDialog");
        dialog.transform.parent = root.transform;
        new GameObject("Grid").AddComponent<SRUIGrid>().transform.parent = dialog.transform;
        dialog.AddComponent<IAPDialog>();
        foreach (string name in new string[] { "Shared", "GoldSuccess", "OfferWall", "Purchases" })
        {
            new GameObject(name).transform.parent = root.transform;
        }
        GameCurrencyController currency = root.AddComponent<GameCurrencyController>();
        root.SetActive(true);
        new GameObject("MusicManager").AddComponent<MusicManager>();
        return currency;
    }

    [Fact]
    public void CreditsPackBoughtWithGoldTakesItsGoldCostAndGrantsItsCredits()
    {
        BuildStoreWorld();
        BuildCurrencyDialogs();
        InAppPurchaseParams tweaks = InAppPurchaseParams.Instance();
        int gold = m_player.GetNumZomberries();
        int credits = m_player.GetNumCredits();

        // The store item as the dialog shows it, priced in gold: it is never sent to billing.
        GameObject item = new GameObject("CreditsPack2");
        item.SetActive(false);
        new GameObject("Button").AddComponent<UILabel>().transform.parent = item.transform;
        GameObject goldCost = new GameObject("GoldCost");
        goldCost.transform.parent = item.transform;
        UILabel goldCostLabel = goldCost.AddComponent<UILabel>();
        item.AddComponent<IAPPurchaseWidget>().m_productID = Purchases.eProduct.CREDITS_PACK_2;
        item.AddComponent<IAPCreditsWidget>().m_productID = Purchases.eProduct.CREDITS_PACK_2;
        item.SetActive(true);
        item.BroadcastMessage("OnInit");
        Assert.Equal(tweaks.m_creditsPack2GoldCost.ToString(), goldCostLabel.text);

        item.SendMessage("OnBuyClicked");

        Assert.Equal(gold - tweaks.m_creditsPack2GoldCost, m_player.GetNumZomberries());
        Assert.Equal(credits + tweaks.m_creditsPack2, m_player.GetNumCredits());
        Assert.Equal(0, Engine.ExceptionCount);
    }

    [Fact]
    public void CreditsPackCostingMoreGoldThanHeldGrantsNothingAndOffersGold()
    {
        BuildStoreWorld();
        GameCurrencyController currency = BuildCurrencyDialogs();
        int gold = m_player.GetNumZomberries();
        int credits = m_player.GetNumCredits();
        InAppPurchaseParams.Instance().m_creditsPack6GoldCost = gold + 1;

        GameObject item = new GameObject("CreditsPack6");
        item.SetActive(false);
        new GameObject("Button").AddComponent<UILabel>().transform.parent = item.transform;
        new GameObject("GoldCost").AddComponent<UILabel>().transform.parent = item.transform;
        item.AddComponent<IAPPurchaseWidget>().m_productID = Purchases.eProduct.CREDITS_PACK_6;
        item.AddComponent<IAPCreditsWidget>().m_productID = Purchases.eProduct.CREDITS_PACK_6;
        item.SetActive(true);
        item.BroadcastMessage("OnInit");

        Assert.False(currency.IsShowing());
        item.SendMessage("OnBuyClicked");

        Assert.Equal(gold, m_player.GetNumZomberries());
        Assert.Equal(credits, m_player.GetNumCredits());
        Assert.True(currency.IsShowing());
        Assert.Equal("TEXT_Purchase_More_Gold", m_confirmLabel.text);
        Assert.Equal(0, Engine.ExceptionCount);
    }
}
