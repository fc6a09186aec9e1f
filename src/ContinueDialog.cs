/*
 * Shows a message with one continue button: Init sets the label text and keeps a callback, which
 * the click invokes, if set, after hiding the dialog, so the callback is free to show another.
 */
using UnityEngine;
 
/// Simple module for displaying error messages
class ContinueDialog : MonoBehaviour 
{
	private UILabel m_messageLabel;
	
	private ContinueCallback m_callback;
	
		
	void Awake()
	{
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");		
	}
	
	/// Initializes warning for errors
	public void Init( string message, string buttonString, ContinueCallback callback )
	{
		m_messageLabel.text = message;
		
		m_callback = callback;
	}
		
	void OnContinueClicked()
	{
		GameObjectUtils.SetActiveRecursively(this.gameObject, false);	
		
		if( m_callback != null )
		{
			m_callback();
		}
	}	
}
