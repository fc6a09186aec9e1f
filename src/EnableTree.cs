/*
 * Activates or deactivates m_target's hierarchy whenever this component is enabled or disabled.
 * Nothing happens while m_target is unset.
 */
using UnityEngine;

public class EnableTree : MonoBehaviour
{	
	public GameObject m_target = null;
	
	void OnEnable()
	{
		if(m_target)
		{
			GameObjectUtils.SetActiveRecursively( m_target , true);
		}
	}
	
	void OnDisable()
	{
		if(m_target)
		{
			GameObjectUtils.SetActiveRecursively( m_target , false);
		}
	}
}
