/*
 * On each enable, clears and re-emits every ParticleEmitter under this object. The emitters are
 * looked up on the first enable only and then cached.
 */
using UnityEngine;

class ResetParticlesOnEnable : MonoBehaviour
{
	ParticleEmitter[] m_emitters = null;
	
	void OnEnable()
	{
		if( m_emitters == null )
		{
			m_emitters = gameObject.GetComponentsInChildren<ParticleEmitter>();
		}
		
		foreach( ParticleEmitter e in m_emitters )
		{
			if( e != null )
			{
				e.ClearParticles();			
				e.emit = true;
				e.Emit();
			}			
		}	
	}
}
