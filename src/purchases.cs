/*
 * Loads the product table from a CSV resource, answers product, price and category lookups, and
 * grants the goods once a purchase is confirmed. Start adds the Android purchase controller when
 * none exists. It then parses each CSV row into a ProductData keyed by the eProduct whose name
 * matches the row id, and only after that publishes the instance. Prices are chosen by device
 * country, with a US fallback. ProcessPurchaseComplete maps a product to its award in player data,
 * using amounts from InAppPurchaseParams, and then raises m_purchaseCompleteEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Handles the in-game currency purchases of zomberries and credits.
public class Purchases : MonoBehaviour
{
    public delegate void PurchaseCompleteCallback();
    /// <summary>
    /// Raised at the end of every ProcessPurchaseComplete call, including for products that award
    /// nothing there.
    /// </summary>
    public event PurchaseCompleteCallback m_purchaseCompleteEvent = null;

    private class ProductData
    {
        public string id = string.Empty;
        public string title = string.Empty;
        public string desc = string.Empty;
        /// <summary>
        /// Prices keyed by country code, already divided by a million when loaded.
        /// </summary>
        public Dictionary<string, float> prices = new Dictionary<string, float>();
    }
    /// <summary>
    /// Holds one entry per product row of the CSV. Rows whose id matches no eProduct name share the
    /// NUM_PRODUCTS key, so the last such row wins.
    /// </summary>
    private Dictionary<eProduct, ProductData> m_products = new Dictionary<eProduct, ProductData>((int)eProduct.NUM_PRODUCTS);

    private enum eProductField
    {
        /// <summary>
        /// Column positions within a CSV row; Start reads only ID (0), LOCALE_TITLE_DESC (4) and
        /// PRICE (6).
        /// </summary>
        ID = 0,
        STATE,
        TYPE,
        AUTO_TRANS,
        LOCALE_TITLE_DESC,
        AUTO_FILL_PRICES,
        PRICE
    };

    public enum eProduct
    {
        /// <summary>
        /// Names must equal the CSV ids, ignoring case, because GetProductEnum matches on the enum
        /// name. NUM_PRODUCTS counts the products and also marks an unknown id, so new products go
        /// before it.
        /// </summary>
        GOLD_PACK_1 = 0,
        GOLD_PACK_2,
        GOLD_PACK_3,
        GOLD_PACK_4,
        GOLD_PACK_5,
        GOLD_PACK_6,
        CREDITS_PACK_1,
        CREDITS_PACK_2,
        CREDITS_PACK_3,
        CREDITS_PACK_4,
        CREDITS_PACK_5,
        CREDITS_PACK_6,
        RESEARCH_PACK_1,
        RESEARCH_PACK_2,
        RESEARCH_PACK_3,
        SOLDIER_1,
        SOLDIER_2,
        RAPIER_1,
        GRENADES_1,
        XP_BOOST_1,
        XP_BOOST_2,
        HEALTH_PACK_1,
        RESEARCH_PACK_4,
        OFFER_PACK_1,
        OFFER_PACK_2,
        OFFER_PACK_3,
        OFFER_PACK_4,
        SOLDIER_3,
        SOLDIER_4,
        NUM_PRODUCTS
    };

    public Purchases()
    {
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private void Start()
    {
        // The controller is added here as well as in PurchasePlatformInit, and only when no
        // instance exists yet.
        if (PurchaseController.Instance() == null)
        {
            gameObject.AddComponent<PurchaseControllerAndroid>();
        }

        TextAsset textResource = (TextAsset)Resources.Load("InAppPurchases/in_app_products_com_obrerel_globaloutbreak.csv", typeof(TextAsset));
        // If the resource is missing, the method returns before g_instance is set, so Instance()
        // keeps returning null.
        if (textResource == null)
        {
            return;
        }

        using (StringReader reader = new StringReader(textResource.text))
        {
            // The first line is read and discarded as the header.
            string line = reader.ReadLine();

            while ((line = reader.ReadLine()) != null)
            {
                // CsvSplit keeps commas inside quotes, so a quoted title or description stays in
                // one field.
                string[] fields = CsvSplit(line, ',');
                // The title/description field is split on semicolons. Element 0 is skipped,
                // element 1 is the title and element 2 the description, so the field needs at
                // least three parts.
                string[] descTitleAndDesc = fields[(int)eProductField.LOCALE_TITLE_DESC].Split(';');
                string[] countriesAndPrices = fields[(int)eProductField.PRICE].Split(';');

                ProductData productData = new ProductData();
                productData.id = fields[(int)eProductField.ID];
                productData.title = descTitleAndDesc[1].Trim();
                productData.desc = descTitleAndDesc[2].Trim();

                // The price field alternates country and price. For example, "US;990000;GB;790000"
                // stores US at 0.99 and GB at 0.79. An odd number of parts makes i + 1 run past
                // the end of the array.
                for (int i = 0; i < countriesAndPrices.Length; i += 2)
                {
                    string country = countriesAndPrices[i].Trim();
                    float price = float.Parse(countriesAndPrices[i + 1]) / 1000000.0f;
                    productData.prices[country] = price;
                }

                eProduct productEnum = GetProductEnum(productData.id);
                // A repeated id overwrites the earlier row.
                m_products[productEnum] = productData;
            }
        }

        g_instance = this;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public string GetProductID(eProduct product)
    {
        // NUM_PRODUCTS is answered with a placeholder before the dictionary is touched. Any other
        // product must have a CSV row, because the indexer throws KeyNotFoundException otherwise.
        if (product == eProduct.NUM_PRODUCTS)
        {
            return "UnknownID";
        }

        return m_products[product].id;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public string GetProductTitle(eProduct product)
    {
        if (product == eProduct.NUM_PRODUCTS)
        {
            return "UnknownTitle";
        }
        return m_products[product].title;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public string GetProductDescription(eProduct product)
    {
        if (product == eProduct.NUM_PRODUCTS)
        {
            return "UnknownDesc";
        }
        return m_products[product].desc;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public float GetProductPrice(eProduct product)
    {
        if (product == eProduct.NUM_PRODUCTS)
        {
            return 0.0f;
        }

        // A country missing from this product's table falls back to "US", which must then exist.
        string country = LocaleAndroid.GetCountry();
        if (!m_products[product].prices.ContainsKey(country))
        {
            country = "US";
        }
        return m_products[product].prices[country];
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public string GetCurrencySymbol()
    {
        string country = LocaleAndroid.GetCountry();
        // CREDITS_PACK_1's price table decides whether the country is priced locally. When it is
        // not, the symbol matches the US fallback used by GetProductPrice.
        return m_products[eProduct.CREDITS_PACK_1].prices.ContainsKey(country) ? LocaleAndroid.GetCurrencySymbol() : "$";
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public string GetCurrencyCode()
    {
        string country = LocaleAndroid.GetCountry();
        // Same test as GetCurrencySymbol, returning "USD" for countries without local prices.
        return m_products[eProduct.CREDITS_PACK_1].prices.ContainsKey(country) ? LocaleAndroid.GetCurrency() : "USD";
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public static eProduct GetProductEnum(string id)
    {
        // Compares the id with each enum name, ignoring case, so "gold_pack_1" yields GOLD_PACK_1.
        // A null or unmatched id is logged and returns NUM_PRODUCTS.
        for (int idx = 0; idx < (int)eProduct.NUM_PRODUCTS; ++idx)
        {
            eProduct product = (eProduct)idx;
            if (string.Compare(id, product.ToString(), true) == 0)
            {
                return product;
            }
        }
        Debug.Log("ID: " + id + " = ?");
        return eProduct.NUM_PRODUCTS;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public static bool IsABoost(eProduct product)
    {
        return product == eProduct.XP_BOOST_1 || product == eProduct.XP_BOOST_2;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public static bool IsCreditPack(eProduct product)
    {
        return product == eProduct.CREDITS_PACK_1 ||
               product == eProduct.CREDITS_PACK_2 ||
               product == eProduct.CREDITS_PACK_3 ||
               product == eProduct.CREDITS_PACK_4 ||
               product == eProduct.CREDITS_PACK_5 ||
               product == eProduct.CREDITS_PACK_6;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public static bool IsGoldPack(eProduct product)
    {
        return product == eProduct.GOLD_PACK_1 ||
               product == eProduct.GOLD_PACK_2 ||
               product == eProduct.GOLD_PACK_3 ||
               product == eProduct.GOLD_PACK_4 ||
               product == eProduct.GOLD_PACK_5 ||
               product == eProduct.GOLD_PACK_6;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public static bool IsSoldier(eProduct product)
    {
        return product == eProduct.SOLDIER_1 ||
               product == eProduct.SOLDIER_2 ||
               product == eProduct.SOLDIER_3 ||
               product == eProduct.SOLDIER_4;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public static bool IsResearchPointsPack(eProduct product)
    {
        return product == eProduct.RESEARCH_PACK_1 ||
               product == eProduct.RESEARCH_PACK_2 ||
               product == eProduct.RESEARCH_PACK_3 ||
               product == eProduct.RESEARCH_PACK_4;
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private string[] CsvSplit(string text, char seperator)
    {
        // Double quotes only toggle the in-string state and are dropped from the output, so
        // a,"b,c",d gives a, b,c and d. An empty field in the middle is kept, but a trailing empty
        // field is not: "a,b," gives two fields.
        List<string> result = new List<string>();
        string current = string.Empty;
        bool inString = false;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == '"')
            {
                inString = !inString;
            }
            else if (text[i] == seperator && !inString)
            {
                result.Add(current);
                current = string.Empty;
            }
            else
            {
                current += text[i];
            }
        }
        if (current.Length > 0)
        {
            result.Add(current);
        }
        return result.ToArray();
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public static IAPDialog.ePurchaseType GetPurchaseType(eProduct product)
    {
        switch (product)
        {
            case eProduct.CREDITS_PACK_1:
            case eProduct.CREDITS_PACK_2:
            case eProduct.CREDITS_PACK_3:
            case eProduct.CREDITS_PACK_4:
            case eProduct.CREDITS_PACK_5:
            case eProduct.CREDITS_PACK_6:
                return IAPDialog.ePurchaseType.CREDITS;

            case eProduct.GOLD_PACK_1:
            case eProduct.GOLD_PACK_2:
            case eProduct.GOLD_PACK_3:
            case eProduct.GOLD_PACK_4:
            case eProduct.GOLD_PACK_5:
            case eProduct.GOLD_PACK_6:
                return IAPDialog.ePurchaseType.ZOMBERRIES;

            case eProduct.RESEARCH_PACK_1:
            case eProduct.RESEARCH_PACK_2:
            case eProduct.RESEARCH_PACK_3:
            case eProduct.RESEARCH_PACK_4:
                return IAPDialog.ePurchaseType.RESEARCH_POINTS;

            // Every other product, including NUM_PRODUCTS, counts as a special.
            default:
                return IAPDialog.ePurchaseType.SPECIALS;
        }
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    public void ProcessPurchaseComplete(eProduct product)
    {
        // The gold/credit chain and the chain below are checked independently; because the
        // categories do not overlap, each product matches at most one branch. The OFFER_PACK
        // products and RAPIER_1 match none and only raise the event.
        if (IsGoldPack(product))
        {
            // The bonus is worked out from the base amount and both are awarded together;
            // InAppPurchaseParams then records the purchase.
            int baseAmount = InAppPurchaseParams.Instance().GetGoldInPack(product);
            int bonus = InAppPurchaseParams.Instance().GetExtraFree(product, baseAmount);
            PlayerData15.Instance().AwardIAPZomberries(baseAmount + bonus, product);
            InAppPurchaseParams.Instance().ItemPurchased(product);
        }
        else if (IsCreditPack(product))
        {
            int baseAmount = InAppPurchaseParams.Instance().GetCreditsInPack(product);
            int bonus = InAppPurchaseParams.Instance().GetExtraFree(product, baseAmount);
            PlayerData15.Instance().AwardIAPCredits(baseAmount + bonus, product);
            InAppPurchaseParams.Instance().ItemPurchased(product);
        }

        if (IsResearchPointsPack(product))
        {
            int baseAmount = InAppPurchaseParams.Instance().GetResearchPointsInPack(product);
            int bonus = InAppPurchaseParams.Instance().GetExtraFree(product, baseAmount);
            PlayerData15.Instance().AwardIAPResearchPoints(baseAmount + bonus, product);
            InAppPurchaseParams.Instance().ItemPurchased(product);
        }
        else if (product == eProduct.XP_BOOST_1 || product == eProduct.XP_BOOST_2)
        {
            PlayerData15.Instance().AwardBoost(PlayerData15.eBoostType.XP,
                                               InAppPurchaseParams.Instance().GetBoostAmount(product),
                                               InAppPurchaseParams.Instance().GetExpiryInDays(product));
        }
        else if (product == eProduct.GRENADES_1)
        {
            PlayerData15.Instance().AddBonusGrenade(InAppPurchaseParams.Instance().GetExpiryInDays(product));
        }
        else if (product == eProduct.HEALTH_PACK_1)
        {
            PlayerData15.Instance().AddHealthPacks(InAppPurchaseParams.Instance().GetNumHealthPacks(product));
        }
        else if (IsSoldier(product))
        {
            string newSoldierName = string.Empty;
            int newSoldierModelID = 0;
            // Each soldier product maps to a fixed name and model id, and the name is how an
            // earlier purchase of the same soldier is found.
            switch (product)
            {
                case Purchases.eProduct.SOLDIER_1:
                    newSoldierName = "Super Elite";
                    newSoldierModelID = 5;
                    break;

                case Purchases.eProduct.SOLDIER_2:
                    newSoldierName = "Chunk Mambo";
                    newSoldierModelID = 6;
                    break;

                case Purchases.eProduct.SOLDIER_3:
                    newSoldierName = "Army of One";
                    newSoldierModelID = 7;
                    break;

                case Purchases.eProduct.SOLDIER_4:
                    newSoldierName = "Bad Santa";
                    newSoldierModelID = 8;
                    break;
            }

            SoldierData newSoldier = (SoldierRoster.Instance() == null) ?
                                      null : SoldierRoster.Instance().FindSoldierByName(newSoldierName);

            // A first purchase creates the soldier with its level and premium missions, and buys
            // and equips both weapons. A repeat purchase only adds premium missions to the
            // existing soldier.
            if (newSoldier == null)
            {
                newSoldier = SoldierRoster.Instance().CreateNewSoldier(newSoldierName,
                                                                       InAppPurchaseParams.Instance().GetSoldierLevel(product),
                                                                       -1);
                newSoldier.SetPremiumMissions(InAppPurchaseParams.Instance().GetExpiryInMissions(product));
                newSoldier.BuyWeapon(InAppPurchaseParams.Instance().GetSoldierPrimaryWeapon(product));
                newSoldier.BuyWeapon(InAppPurchaseParams.Instance().GetSoldierSecondaryWeapon(product));
                newSoldier.SetWeapon(InAppPurchaseParams.Instance().GetSoldierPrimaryWeapon(product), true);
                newSoldier.SetWeapon(InAppPurchaseParams.Instance().GetSoldierSecondaryWeapon(product), false);
                newSoldier.SetModelID(newSoldierModelID);
            }
            else
            {
                newSoldier.AddPremiumMissions(InAppPurchaseParams.Instance().GetExpiryInMissions(product));
            }
        }

        // Listeners are notified after any award above has been applied.
        if (m_purchaseCompleteEvent != null)
        {
            m_purchaseCompleteEvent();
        }
    }

    //---------------------------------------------------------------
    //---------------------------------------------------------------
    private static Purchases g_instance = null;
    /// <summary>
    /// Set only at the end of a Start that found the CSV resource.
    /// </summary>
    public static Purchases Instance()
    {
        return g_instance;
    }
}
