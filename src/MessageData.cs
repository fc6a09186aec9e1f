using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Messages waiting for the player. The newest one is shown first; reading it removes it, so the
/// count is the number still unread. Saved with the profile under "MessageData".
/// </summary>
public class MessageData : MonoBehaviour
{
    [Serializable]
    public class Message
    {
        public int m_id;
        public string m_message;
    }

    private List<Message> m_messages = new List<Message>();

    /// <summary>
    /// The id the last added message got; ids count up from 1 and are never reused.
    /// </summary>
    private int m_lastAddedMessageID = 0;

    private static MessageData g_instance = null;

    public static MessageData Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    public void AddMessage(string text)
    {
        Message message = new Message();
        message.m_id = ++m_lastAddedMessageID;
        message.m_message = text;
        m_messages.Add(message);
    }

    public int GetNumMessages()
    {
        return m_messages.Count;
    }

    /// <summary>
    /// The newest unread message, or null when there is none.
    /// </summary>
    public Message GetLastAddedMessage()
    {
        if (m_messages.Count == 0)
        {
            return null;
        }

        return m_messages[m_messages.Count - 1];
    }

    public int GetLastAddedMessageID()
    {
        return m_lastAddedMessageID;
    }

    /// <summary>
    /// The newest unread message has been read.
    /// </summary>
    public void SetLastMessageRead()
    {
        if (m_messages.Count > 0)
        {
            m_messages.RemoveAt(m_messages.Count - 1);
        }
    }

    private void OnResetProfile()
    {
        m_messages = new List<Message>();
        m_lastAddedMessageID = 0;
    }

    private void OnSaveProfile(SaveProfileUtil profile)
    {
        profile.PushPath("MessageData");
        profile.SerialiseValue("m_messages", ref m_messages);
        profile.SerialiseValue("m_lastAddedMessageID", ref m_lastAddedMessageID);
        profile.PopPath();
    }

    private void OnLoadProfile(LoadProfileUtil profile)
    {
        profile.PushPath("MessageData");
        profile.SerialiseValue("m_messages", ref m_messages);
        profile.SerialiseValue("m_lastAddedMessageID", ref m_lastAddedMessageID);
        profile.PopPath();
    }
}
