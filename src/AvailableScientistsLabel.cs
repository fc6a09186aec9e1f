/*
 * Mirrors the player's research point count into the UILabel on this object, rewriting the text
 * every frame.
 */
using UnityEngine;

internal class AvailableScientistsLabel : MonoBehaviour
{
	private UILabel m_label = null;
		
	#region unity
	private void Awake()
	{
		m_label = gameObject.GetComponent<UILabel>();
	}
	
	private void Update()
	{
	    m_label.text = PlayerData15.Instance().GetNumResearchPoints().ToString();
	}
	#endregion
}
