/*
 * Holds the shop's products in a list, each with price text, a title and an availability flag, and
 * answers price, title, availability and currency lookups for the purchase code. Every ID lookup
 * goes through FindProduct, which ignores letter case and any dotted prefix. It also keeps the IDs
 * of orders already consumed. These are loaded from PlayerPrefs under "consumed_orders" when a
 * product is added to an empty catalogue. Each newly consumed order saves the whole set back as
 * one semicolon-joined string.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/////////////////////////////////////////////////
/// ProductCatalogue
///
/// Keeps a record of the product IDs of all shop items and their associated properties to handle shop transactions.
///
public class ProductCatalogue
{
    /// <summary>
    /// Capacity 6 is only an initial size; the list grows as more products are added.
    /// </summary>
    private List<Product> m_products = new List<Product>(6);
    /// <summary>
    /// Order IDs whose purchases have been consumed; ConsumeOrder and ReadConsumedOrders both keep
    /// duplicates out.
    /// </summary>
    private List<string> m_consumedOrders = new List<string>();
    
    private class Product
    {
        public string   m_id;
        public string   m_price;
        public string   m_title;
        /// <summary>
        /// Starts true, so a product can be bought as soon as it is added, until
        /// SetProductAvailable turns it off.
        /// </summary>
        public bool     m_available = true;

        public Product(string id, string price, string title)
        {
            m_id = id;
            m_price = price;
            m_title = title;
        }
    }

    /// <summary>
    /// Empties the product list only; consumed order IDs stay in memory, and the next AddProduct
    /// reloads them from PlayerPrefs because the list is empty again.
    /// </summary>
    public void Clear()
    {
        m_products.Clear();
    }

    public void AddProduct(string id, string price, string title)
    {
        // Adding an ID that already exists, even in another case or with a dotted prefix, updates
        // its price and title but keeps its availability flag.
        Product product = FindProduct(id);
        if (product != null)
        {
            product.m_price = price;
            product.m_title = title;
        }
        else
        {
            // The first product added to an empty catalogue triggers loading the saved consumed
            // orders.
            if (m_products.Count == 0)
            {
                ReadConsumedOrders();
            }

            product = new Product(id, price, title);
            m_products.Add(product);
        }
    }

    public bool IsAvailableForPurchase(string id)
    {
        Product product = FindProduct(id);
        // Unknown IDs report false, so Purchase treats them as unavailable.
        return product == null ? false : product.m_available;
    }

    public string GetPrice(string id)
    {
        Product product = FindProduct(id);
        return product == null ? String.Empty : product.m_price;
    }

    public string GetTitle(string id)
    {
        Product product = FindProduct(id);
        return product == null ? String.Empty : product.m_title;
    }

    public List<string> GetProductList()
    {
        List<string> productList = new List<string>();
        foreach (Product product in m_products)
        {
            productList.Add(product.m_id);
        }

        return productList;
    }

    public void SetProductAvailable(string id, bool state)
    {
        Product product = FindProduct(id);
        if (product != null)
        {
            product.m_available = state;
        }
    }

    public string GetProductCurrencyType(string productId)
    {
        // Matches on substrings of the lower-cased ID, so "Gold_Pack_3" gives "Gold" and
        // "research_pack_1" gives null; a null productId throws here.
        productId = productId.ToLower();
        if (productId.Contains("gold_pack"))
        {
            return "Gold";
        }
        if (productId.Contains("credits_pack"))
        {
            return "Credits";
        }
        return null;
    }

    public int GetProductCurrencyAmount(string productId)
    {
        // Uses the same substring test as GetProductCurrencyType; an ID that is neither a gold nor
        // a credits pack yields 0.
        productId = productId.ToLower();
        if (productId.Contains("gold_pack"))
        {
            return InAppPurchaseParams.Instance().GetGoldInPack(Purchases.GetProductEnum(productId));
        }
        if (productId.Contains("credits_pack"))
        {
            return InAppPurchaseParams.Instance().GetCreditsInPack(Purchases.GetProductEnum(productId));
        }
        return 0;
    }
    
    // For unit testing outside of game mode.
    public void AddTestProducts()
    {
        AddProduct("gold_pack_1", "$0.99", "A few pieces");
        AddProduct("gold_pack_2", "$4.99", "Serious impact");
        AddProduct("gold_pack_3", "$9.99", "Contender");
        AddProduct("gold_pack_4", "$19.99", "Game changer");
        AddProduct("gold_pack_5", "$49.99", "Epic bundle");
        AddProduct("gold_pack_6", "$99.99", "Ultimate");

        AddProduct("research_pack_1", "$4.99", "Lab Assistant");
        AddProduct("research_pack_2", "$9.99", "Scientist");
        AddProduct("research_pack_3", "$19.99", "Brainiac");
        AddProduct("research_pack_4", "$99.99", "The Einstein");
    }

    private Product FindProduct(string id)
    {
        if (id.Contains("."))
        {
            id = id.Substring(id.LastIndexOf('.') + 1);     // Strip any package qualifier from the ID
        }

        foreach (Product product in m_products)
        {
            // Case-insensitive, so "GOLD_PACK_2" or "store.gold_pack_2" finds "gold_pack_2"; the
            // first match is returned.
            if (String.Compare(id, product.m_id, true) == 0)
            {
                return product;
            }
        }
        return null;
    }

    public void ConsumeOrder(string orderId)
    {
        // Writes to PlayerPrefs only when the order ID is new, so repeated calls for one order
        // save once.
        if (!m_consumedOrders.Contains(orderId))
        {
            m_consumedOrders.Add(orderId);
            WriteConsumedOrders();
        }
    }

    public bool IsOrderConsumed(string orderId)
    {
        return m_consumedOrders.Contains(orderId);
    }

    public void ReadConsumedOrders()
    {
        // Replaces the in-memory list with the saved one; for example "a1;b2;;a1" gives [a1, b2],
        // because empty pieces and repeats are skipped. With no key or an empty string, the
        // current list is left unchanged.
        if (PlayerPrefs.HasKey("consumed_orders"))
        {
            string orders = PlayerPrefs.GetString("consumed_orders");
            if (!String.IsNullOrEmpty(orders))
            {
                string[] orderIds = orders.Split(';');
                if (orderIds != null && orderIds.Length > 0)
                {
                    m_consumedOrders.Clear();

                    foreach (string orderId in orderIds)
                    {
                        if (!String.IsNullOrEmpty(orderId) && !m_consumedOrders.Contains(orderId))
                        {
                            m_consumedOrders.Add(orderId);
                        }
                    }
                }
            }
        }
    }

    public void WriteConsumedOrders()
    {
        // An empty list is never written, so an earlier saved string is not overwritten with an
        // empty one.
        if (m_consumedOrders.Count > 0)
        {
            string orders = String.Join(";", m_consumedOrders.ToArray());
            PlayerPrefs.SetString("consumed_orders", orders);
        }
    }
}
