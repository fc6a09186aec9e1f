/*
 * Relays screen lifecycle events as named messages broadcast to this object and its children, with
 * no error when nothing handles them.
 */
using UnityEngine;


public class FrontEndScreen : MonoBehaviour 
{	
	/// <summary>
	/// Overlay screens are pushed on top while the current screen stays active, instead of being
	/// swapped in.
	/// </summary>
	public bool m_isOverlay = false;

	public void SendMessageToScreen( string message )
	{
		gameObject.BroadcastMessage( message, SendMessageOptions.DontRequireReceiver );
	}

	public void TransitionToScreenStarted()
	{
		SendMessageToScreen( "OnTransitionToScreenStarted" );
	}

	public void TransitionToScreenFinished()
	{
		SendMessageToScreen( "OnTransitionToScreenFinished" );
	}
	
	public void TransitionAwayFromScreenStarted()
	{
		SendMessageToScreen( "OnTransitionAwayFromScreenStarted" );
	}

	public void ScreenResumed()
	{
		SendMessageToScreen( "OnScreenResumed" );
	}
	
	public void TransitionAwayFromScreenFinished()
	{
		SendMessageToScreen( "OnTransitionAwayFromScreenFinished" );
	}
}
