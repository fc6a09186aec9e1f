/*
 * Handles OnHurt messages by asking EnemyUpdateController for a blood splatter above this object,
 * sized by damage and facing away from the attacker. Splatters are throttled to one per 0.2
 * seconds, and the timer restarts only when the controller reports that it created one.
 */
using UnityEngine;

class BloodSplatter : MonoBehaviour
{
    float m_lastEffectTime = -1.0f;

    void Start ()
    {
    }

    void OnDisable()
    {
    }

    void OnHurt( OnHurtParams info )
    {
        // early out if we're in the middle of an effect
        if( ( Time.time - m_lastEffectTime ) < 0.2f ) return;

        // Damage above 0.4 picks level 2, above 0.3 level 1, and anything else level 0; for
        // example, 0.35 gives level 1.
        if( info.m_damage > 0.4f )
        {
            CreateSplatter( 2, info.m_attacker.transform.position, info.m_attacker.transform.rotation );
        }
        else if( info.m_damage > 0.3f )
        {
            CreateSplatter( 1, info.m_attacker.transform.position, info.m_attacker.transform.rotation );
        }
        else
        {
            CreateSplatter( 0, info.m_attacker.transform.position, info.m_attacker.transform.rotation );
        }
    }

    void CreateSplatter( int level, Vector3 attackerPosition, Quaternion attackerRotation )
    {
        Vector3 dir = transform.position - attackerPosition;
        Quaternion rot;

        // When the attacker is within about 0.32 units (squared distance 0.1), the offset is too
        // short to aim along, so the attacker's own rotation is used.
        if( dir.sqrMagnitude > 0.1f )
        {
            rot = Quaternion.LookRotation( transform.position - attackerPosition );
        }
        else
        {
            rot = attackerRotation;
        }
        
        // The effect is placed 1.5 units above this object's origin.
        if( EnemyUpdateController.Instance().CreateBloodSplatter( level, transform.position + (Vector3.up * 1.5f), rot ) )
        {
            m_lastEffectTime = Time.time;
        }
    }
}
