/*
 * Shows timed text on three label channels, each found as a child named PrimaryMessage,
 * SecondaryMessage or TertiaryMessage and fed by its own queue of at most eight messages. The head
 * of a queue is shown on its label. Update adds frame time to that channel's timer, and once the
 * timer reaches the head's time it drops the head and shows the next, disabling the label when the
 * queue empties. The Setup methods are the single place that refreshes a label and resets its
 * timer. Secondary and tertiary messages get ids from one shared counter, so callers can later
 * rewrite their text through the Update methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class MessageManager2d : MonoBehaviour
{
    private static MessageManager2d g_instance = null;
    private UILabel m_primaryMessage;
    private float m_primaryTimer;
    /// <summary>
    /// Capacity 8 doubles as the queue limit: the Add methods refuse to add once Count reaches
    /// Capacity, so the list never grows beyond it.
    /// </summary>
    private List<StaticMessage> m_primaryQueue = new List<StaticMessage>(8);
    private UILabel m_secondaryMessage;
    private float m_secondaryTimer;
    private List<StaticMessage> m_secondaryQueue = new List<StaticMessage>(8);
    private UILabel m_tertiaryMessage;
    private float m_tertiaryTimer;
    private List<StaticMessage> m_tertiaryQueue = new List<StaticMessage>(8);
    private int m_nextMessageID;


    /// <summary>
    /// The last instance to wake becomes the one returned by Instance. Each label is set up while
    /// its queue is empty, which disables it until a message arrives.
    /// </summary>
    private void Awake()
    {
        // Singelton
        g_instance = this;

        // Primary
        Transform _primaryTrans = base.transform.FindChild("PrimaryMessage");
        if (_primaryTrans)
            m_primaryMessage = _primaryTrans.GetComponent<UILabel>();
        SetupPrimaryMessage(false);

        // Secondary
        Transform _secondaryTrans = base.transform.FindChild("SecondaryMessage");
        if (_secondaryTrans)
            m_secondaryMessage = _secondaryTrans.GetComponent<UILabel>();
        SetupSecondaryMessage(false);

        // Tertiary
        Transform _tertiaryTrans = base.transform.FindChild("TertiaryMessage");
        if (_tertiaryTrans)
            m_tertiaryMessage = _tertiaryTrans.GetComponent<UILabel>();
        SetupTertiaryMessage(false);
    }

    private void Start()
    {
        // Fonts are loaded from a Resources path built from the language, which is English unless
        // the build uses localised strings, and the same font goes to all three labels.
        string language = "English";
        if (BuildSettings.UseLocalisedStrings())
        {
            language = Localization.instance.currentLanguage;
        }
        GameObject prefab = (GameObject)Resources.Load("Fonts/" + language +"/HUDMessage_Font_with_z", typeof(GameObject));
        UIFont hudFont = prefab.GetComponent<UIFont>();
        m_primaryMessage.font = hudFont;
        m_secondaryMessage.font = hudFont;
        m_tertiaryMessage.font = hudFont;
    }

    private void Update()
    {
        // Primary
        if (m_primaryMessage != null && m_primaryQueue.Count > 0)
        {
            m_primaryTimer += Time.deltaTime;
            // The timer measures how long the current head has been shown; for example, a message
            // added with time 3 stays up until about 3 seconds of frames have accumulated.
            if (m_primaryTimer >= m_primaryQueue[0].time)
                SetupPrimaryMessage(true);
        }

        // Secondary
        if (m_secondaryMessage != null && m_secondaryQueue.Count > 0)
        {
            m_secondaryTimer += Time.deltaTime;
            if (m_secondaryTimer >= m_secondaryQueue[0].time)
                SetupSecondaryMessage(true);
        }

        // Tertiary
        if (m_tertiaryMessage != null && m_tertiaryQueue.Count > 0)
        {
            m_tertiaryTimer += Time.deltaTime;
            if (m_tertiaryTimer >= m_tertiaryQueue[0].time)
                SetupTertiaryMessage(true);
        }
    }

    public void AddPrimaryMessage(string message, float time)
    {
        // A message is dropped when the label is missing or eight messages are already queued, and
        // also when its text equals any queued one.
        if (m_primaryMessage != null && m_primaryQueue.Count < m_primaryQueue.Capacity)
        {
            // If we already have the same message in the queue, ignore it
            foreach (StaticMessage _message in m_primaryQueue)
            {
                if (_message.text == message)
                    return;
            }

            // Add new message to back of queue
            StaticMessage _msg;
            _msg.text = message;
            _msg.time = time;
            _msg.id = 0;
            m_primaryQueue.Add(_msg);
            // Only a message that lands in an empty queue is shown immediately; later ones wait
            // their turn without resetting the head's timer.
            if (m_primaryQueue.Count == 1)
                SetupPrimaryMessage(false);
        }
    }

    public int AddSecondaryMessage(string message, float time)
    {
        // The counter advances even when the message is rejected, so ids are unique but not
        // consecutive; -1 signals rejection.
        ++m_nextMessageID;
        if (m_secondaryMessage != null && m_secondaryQueue.Count < m_secondaryQueue.Capacity)
        {
            StaticMessage _msg;
            _msg.text = message;
            _msg.time = time;
            _msg.id = m_nextMessageID;
            m_secondaryQueue.Add(_msg);
            if (m_secondaryQueue.Count == 1)
                SetupSecondaryMessage(false);
            return m_nextMessageID;
        }
        return -1;
    }

    public void UpdateSecondaryMessage(int id, string message)
    {
        for (int i = 0; i < m_secondaryQueue.Count; ++i)
        {
            StaticMessage _msg = m_secondaryQueue[i];
            if (_msg.id == id)
            {
                _msg.text = message;
                m_secondaryQueue[i] = _msg;
                // Refreshing the head also resets its timer, so rewriting a message that is on
                // screen gives it its full display time again.
                if (i == 0)
                    SetupSecondaryMessage(false);
            }
        }
    }

    public int AddTertiaryMessage(string message, float time)
    {
        ++m_nextMessageID;
        if (m_tertiaryMessage != null && m_tertiaryQueue.Count < m_tertiaryQueue.Capacity)
        {
            StaticMessage _msg;
            _msg.text = message;
            _msg.time = time;
            _msg.id = m_nextMessageID;
            m_tertiaryQueue.Add(_msg);
            if (m_tertiaryQueue.Count == 1)
                SetupTertiaryMessage(false);
            return m_nextMessageID;
        }
        return -1;
    }

    public void UpdateTertiaryMessage(int id, string message)
    {
        for (int i = 0; i < m_tertiaryQueue.Count; ++i)
        {
            StaticMessage _msg = m_tertiaryQueue[i];
            if (_msg.id == id)
            {
                _msg.text = message;
                m_tertiaryQueue[i] = _msg;
                if (i == 0)
                    SetupTertiaryMessage(false);
            }
        }
    }

    private void SetupPrimaryMessage(bool next)
    {
        if (m_primaryMessage)
        {
            // With next true the head is discarded first; with false, only the label is refreshed
            // from the current head.
            if (next && m_primaryQueue.Count > 0)
                m_primaryQueue.RemoveAt(0);

            if (m_primaryQueue.Count > 0)
            {
                m_primaryMessage.text = m_primaryQueue[0].text;
                m_primaryMessage.enabled	= true;
                m_primaryTimer = 0.0f;
            }
            else
                m_primaryMessage.enabled	= false;
        }
    }

    private void SetupSecondaryMessage(bool next)
    {
        if (m_secondaryMessage)
        {
            if (next && m_secondaryQueue.Count > 0)
                m_secondaryQueue.RemoveAt(0);

            if (m_secondaryQueue.Count > 0)
            {
                m_secondaryMessage.text = m_secondaryQueue[0].text;
                m_secondaryMessage.enabled	= true;
                m_secondaryTimer = 0.0f;
            }
            else
                m_secondaryMessage.enabled	= false;
        }
    }

    private void SetupTertiaryMessage(bool next)
    {
        if (m_tertiaryMessage)
        {
            if (next && m_tertiaryQueue.Count > 0)
                m_tertiaryQueue.RemoveAt(0);

            if (m_tertiaryQueue.Count > 0)
            {
                m_tertiaryMessage.text = m_tertiaryQueue[0].text;
                m_tertiaryMessage.enabled	= true;
                m_tertiaryTimer = 0.0f;
            }
            else
                m_tertiaryMessage.enabled	= false;
        }
    }

    public Vector3 GetSecondaryMessagePosition()
    {
        return m_secondaryMessage.transform.position;
    }

    public Vector3 GetTertiaryMessagePosition()
    {
        return m_tertiaryMessage.transform.position;
    }

    /// <summary>
    /// Timers are left as they are; the next message that reaches an empty queue resets its
    /// channel's timer through the Setup call.
    /// </summary>
    public void Clear()
    {
        m_primaryMessage.enabled	= false;
        m_secondaryMessage.enabled	= false;
        m_tertiaryMessage.enabled	= false;

        m_secondaryQueue.Clear();
        m_primaryQueue.Clear();
        m_tertiaryQueue.Clear();
    }

    public void ClearTertiaryMessages()
    {
        m_tertiaryMessage.enabled	= false;
        m_tertiaryQueue.Clear();
    }

    public static MessageManager2d Instance()
    {
        return g_instance;
    }
}
