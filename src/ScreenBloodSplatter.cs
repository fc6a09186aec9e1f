/*
 * Pools blood effects on the HUD, one per configured screen position, and shows a random free one
 * when hurt. Start waits for HUDCamera, creates every effect and places it through the HUD camera.
 * Only after that does Start set the singleton, so Instance() returns null until setup finishes.
 * OnHurt moves an effect from the free list to the used list with an end time, and Update moves
 * expired effects back. TriggerScreenBloodSplatter reaches it through Instance().
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class ScreenBloodSplatter : MonoBehaviour
{
    class BloodEffect
    {
        public GameObject       m_gameObject;
        public float            m_effectEndTime;
        /// <summary>
        /// Start replaces this with every ParticleEmitter found under the effect's object.
        /// </summary>
        public ParticleEmitter[] m_emitters = new ParticleEmitter[1];
    };

    /// <summary>
    /// Positions are screen fractions in x and y; z passes through unchanged as the distance from
    /// the HUD camera for ScreenToWorldPoint.
    /// </summary>
    public Vector3[]            m_bloodSplatterPositions;
    public GameObject           m_effectPrefab;
    public float                m_effectTime = 6.0f;
    public float                m_minTimeBetweenEffects = 1.0f;

    List<BloodEffect>           m_usedEffects;
    List<BloodEffect>           m_freeEffects;
    static ScreenBloodSplatter  g_instance = null;

    /// <summary>
    /// Starts far in the past so the first hit is not held back by the spacing check.
    /// </summary>
    float                       m_timeOfLastSplatter = -1000.0f;
    
    public static ScreenBloodSplatter Instance()
    {
        return g_instance;
    }

    IEnumerator Start ()
    {
        // hack - wait until the HUD camera is initialized
        while( HUDCamera.Instance() == null )
        {
            // Yields for one frame per loop until the HUD camera exists.
            yield return 0;
        }

        m_usedEffects = new List<BloodEffect>( m_bloodSplatterPositions.Length );
        m_freeEffects = new List<BloodEffect>( m_bloodSplatterPositions.Length );

        foreach( Vector3 csplatterPos in m_bloodSplatterPositions )
        {
            GameObject effectGO = Instantiate( m_effectPrefab ) as GameObject;
            GameObjectUtils.ForceMaterialsToLoad( effectGO.transform );

            effectGO.transform.parent = transform;

            Vector3 splatterPos = csplatterPos;
            // For example, (0.5, 0.25, z) on a 1920 by 1080 screen becomes (960, 270, z) in
            // pixels; screen size is read only here, at setup.
            splatterPos.x *= Screen.width;
            splatterPos.y *= Screen.height;

            effectGO.transform.position = HUDCamera.Instance().GetCamera().ScreenToWorldPoint( splatterPos );

            BloodEffect effect = new BloodEffect();
            effect.m_gameObject = effectGO;
            effect.m_effectEndTime = 0.0f;
            effect.m_emitters = effectGO.GetComponentsInChildren<ParticleEmitter>();
            m_freeEffects.Add( effect );

            // Every pooled effect starts switched off.
            SetEffectEnabled( effect, false );
        }

        g_instance = this;
    }
	
	void Update ()
    {
        // The lists stay null until Start finishes, so Update does nothing while Start is waiting.
        if( m_usedEffects == null )
        {
            return;
        }

        // stop any effects that have expired
        for( int i = m_usedEffects.Count - 1; i >= 0; --i )
        {
            BloodEffect effect = m_usedEffects[i];

            // A paused game (timeScale 0) ends all running effects at once.
            if( ( Time.time > effect.m_effectEndTime ) || ( Time.timeScale == 0.0f ) )
            {
                // turn off the effect
                SetEffectEnabled( effect, false );

                // move the effect from the used list to the free list
                m_usedEffects.RemoveAt( i );
                m_freeEffects.Add( effect );
            }
        }
	}

    public void OnHurt( OnHurtParams info )
    {
        // A hurt message arriving before setup is ignored.
        if( m_freeEffects == null ) 
        {
            return;
        }
        
        if( ( Time.time - m_timeOfLastSplatter ) > m_minTimeBetweenEffects )
        {
            // if we have a free effect, start it up
            if( m_freeEffects.Count > 0 )
            {
                // Integer Random.Range excludes the upper bound, so any free index can be picked;
                // when every effect is in use, the hit shows nothing.
                int effectIndex = Random.Range( 0, m_freeEffects.Count );
                BloodEffect effect = m_freeEffects[effectIndex];

                m_freeEffects.RemoveAt( effectIndex );
                m_usedEffects.Add( effect );            
                
                SetEffectEnabled( effect, true );

                effect.m_effectEndTime = Time.time + m_effectTime;
                // The spacing timer restarts only when an effect actually starts.
                m_timeOfLastSplatter = Time.time;
            }
        }
    }

    public void OnKilled( bool causedByPlayer )
    {
    }

    void SetEffectEnabled( BloodEffect effect, bool state )
    {
        foreach( ParticleEmitter em in effect.m_emitters )
        {
            if( em != null )
            {
                em.enabled = state;
            }
        }

        // Emitters are toggled first, then the whole object.
        effect.m_gameObject.SetActive( state );
    }
}
