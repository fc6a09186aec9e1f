/*
 * Shows the number of queued messages and opens them one at a time in a continue dialog. Update
 * refreshes the label and button activation only when the count or the last-added ID changes.
 * ShowNextMessage shows the most recently added message and marks it read. The dialog's callback
 * chains to the next message while any remain.
 */
using UnityEngine;

class ShowMessagesButton : MonoBehaviour
{
	UILabel			m_label;
	int				m_numAddedMessages;
	int				m_lastMessagesID = -1;

	void OnEnable()
	{
		m_label = gameObject.GetComponentInChildren< UILabel >();
	}

	void Update()
	{
		MessageData data = MessageData.Instance();
		// Both values are compared because a read and an add in the same frame leave the count
		// unchanged but change the ID.
		if(m_lastMessagesID != data.GetLastAddedMessageID() || m_numAddedMessages != data.GetNumMessages())
		{
			m_numAddedMessages = data.GetNumMessages();
			m_lastMessagesID = data.GetLastAddedMessageID();
			NGUIUtils.ActivateButton(transform, data.GetNumMessages() > 0);
			m_label.text = "" + data.GetNumMessages();
		}
	}

	void OnClick()
	{
		ShowNextMessage();
	}

	void OnContinueClicked()
	{
		// This guard ends the chain of dialogs once no messages remain.
		if(MessageData.Instance().GetNumMessages() > 0)
		{
			ShowNextMessage();	
		}
	}

	void ShowNextMessage()
	{
		MessageData data = MessageData.Instance();
		MessageData.Message message = data.GetLastAddedMessage();

		// The count is taken before SetLastMessageRead, so "Next" appears whenever another message
		// will still be waiting.
		if(data.GetNumMessages() > 1)
		{
			if(BuildSettings.UseLocalisedStrings() == true)
			{
				DialogManager.Instance().ShowContinue(message.m_message, Localization.instance.Get("TEXT_Action_Next"), OnContinueClicked);
			}
			else
			{
				DialogManager.Instance().ShowContinue(message.m_message, "Next", OnContinueClicked);
			}
		}
		else
		{
			if(BuildSettings.UseLocalisedStrings() == true)
			{
				DialogManager.Instance().ShowContinue(message.m_message, Localization.instance.Get("TEXT_Action_Continue"), OnContinueClicked);
			}
			else
			{
				DialogManager.Instance().ShowContinue(message.m_message, "Continue", OnContinueClicked);
			}
		}
		data.SetLastMessageRead();
	}
}
