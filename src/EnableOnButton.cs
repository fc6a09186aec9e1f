/*
 * Activates or deactivates a list of objects, with their children, when the NGUI event chosen by
 * m_trigger reaches this object; ENABLE activates and DISABLE deactivates.
 */
using UnityEngine;

public class EnableOnButton : MonoBehaviour
{
	public UnityEngine.GameObject[] m_objectsToEnable;
	public UIButtonMessage.Trigger m_trigger = UIButtonMessage.Trigger.OnClick;
	public eAction m_action;
	
	public enum eAction
	{
		ENABLE,
		DISABLE
	}
	
	void OnHover( bool isOver ) 
	{ 
		// Only the OnMouseOver (entering) and OnMouseOut (leaving) triggers react to hover; other
		// trigger values ignore it.
		if( (isOver && m_trigger == UIButtonMessage.Trigger.OnMouseOver) || 
			(isOver == false && m_trigger == UIButtonMessage.Trigger.OnMouseOut) )
		{
			Do();
		}
	}
	
	void OnPress( bool isPressed ) 
	{ 
		if(	(isPressed && m_trigger == UIButtonMessage.Trigger.OnPress) || 
			(isPressed == false && m_trigger == UIButtonMessage.Trigger.OnRelease) )
		{
			Do();
		}
	}
	
	void OnClick() 
	{ 
		if( m_trigger == UIButtonMessage.Trigger.OnClick )
		{
			Do();
		}
	}
	
	private void Do()
	{
		foreach( UnityEngine.GameObject go in m_objectsToEnable )
		{
			GameObjectUtils.SetActiveRecursively(go, m_action == eAction.ENABLE);
		}
	}
}
