/*
 * Relays an OnPressed message, such as the one ColliderSelectionManager sends, to m_reciever under
 * the name m_messageName.
 */
using UnityEngine;

public class SendMessageOnPressed : MonoBehaviour
{
	public GameObject m_reciever = null;
	public string m_messageName = string.Empty;
	
	void OnPressed()
	{
		m_reciever.SendMessage( m_messageName );
	}
}
