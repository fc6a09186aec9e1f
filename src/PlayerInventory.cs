using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the server's copy of the player's bought gold in step. Gold bought and spent is queued as
/// inventory transactions (saved with the profile, so none are lost on a quit) and sent one at a
/// time through R2Inventory.
/// </summary>
public class PlayerInventory : MonoBehaviour
{
    public const string GOLD_ITEM = "gold";

    [Serializable]
    public class Transaction
    {
        public string m_item;
        public int m_amount;
        public bool m_consume;
    }

    private R2Inventory m_inventory = null;

    private List<Transaction> m_pending = new List<Transaction>();

    /// <summary>
    /// True while transactions are being sent.
    /// </summary>
    private bool m_sending = false;

    private static PlayerInventory g_instance = null;

    public static PlayerInventory Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;

        m_inventory = gameObject.GetComponent<R2Inventory>();
        if (m_inventory == null)
        {
            m_inventory = gameObject.AddComponent<R2Inventory>();
        }
    }

    /// <summary>
    /// Queues a purchase (or, with consume, a spend) of the item and sends the queue.
    /// </summary>
    public void AddTransaction(string item, int amount, bool consume)
    {
        Transaction transaction = new Transaction();
        transaction.m_item = item;
        transaction.m_amount = amount;
        transaction.m_consume = consume;
        m_pending.Add(transaction);

        ReadFromServer();
    }

    /// <summary>
    /// Sends the queued transactions. With none queued, an empty purchase is sent alone.
    /// </summary>
    public void ReadFromServer()
    {
        if (m_sending || R2Settings.Instance() == null)
        {
            return;
        }

        StartCoroutine(SendTransactions());
    }

    public bool IsTransactionsWaiting()
    {
        return m_sending || m_pending.Count > 0;
    }

    private IEnumerator SendTransactions()
    {
        m_sending = true;

        bool readOnly = m_pending.Count == 0;

        while (readOnly || m_pending.Count > 0)
        {
            while (m_inventory.IsBusy())
            {
                yield return 0;
            }

            bool done = false;
            bool succeeded = false;
            R2Inventory.InventoryCallback callback = delegate (bool success, Hashtable balances)
            {
                done = true;
                succeeded = success;
            };

            bool started;
            if (readOnly)
            {
                started = m_inventory.Purchase(GOLD_ITEM, 0, "USD", 0.0f, false, callback);
            }
            else if (m_pending[0].m_consume)
            {
                started = m_inventory.Consume(m_pending[0].m_item, m_pending[0].m_amount, callback);
            }
            else
            {
                // A real-money purchase; its price and receipt are checked by the store's own
                // validation (R2InAppPayments), so none is given here.
                started = m_inventory.Purchase(m_pending[0].m_item, m_pending[0].m_amount, "USD", 0.0f, true, callback);
            }

            // The inventory was idle, so a refusal means the transaction itself is invalid (an
            // amount below 1): it is dropped.
            if (!started)
            {
                if (readOnly)
                {
                    readOnly = false;
                }
                else
                {
                    m_pending.RemoveAt(0);
                }
                continue;
            }

            while (!done)
            {
                yield return 0;
            }

            // A failed send stays queued for the next ReadFromServer.
            if (!succeeded)
            {
                break;
            }

            if (readOnly)
            {
                readOnly = false;
            }
            else
            {
                m_pending.RemoveAt(0);
            }
        }

        m_sending = false;
    }

    private void OnResetProfile()
    {
        m_pending = new List<Transaction>();
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.PushPath("PlayerInventory");
        profile.SerialiseValue("m_pending", ref m_pending);
        profile.PopPath();
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.PushPath("PlayerInventory");
        profile.SerialiseValue("m_pending", ref m_pending);
        profile.PopPath();
    }
}
