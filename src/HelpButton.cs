/*
 * Exposes the help icon through a static instance set in Awake; the icon starts hidden until
 * HelpManager enables it.
 */
using UnityEngine;

public class HelpButton : MonoBehaviour
{
	private static HelpButton g_instance = null;
	
	public static HelpButton Instance()
	{
		return g_instance;
	}
	
	private void Awake()
	{
		g_instance = this;
		
		SetIconEnabled(false);
	}
	
	public void SetIconEnabled(bool state)
	{
		GameObjectUtils.SetActiveRecursively(gameObject, state);
	}
}
