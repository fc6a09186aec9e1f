/*
 * Forwards OnHurt and OnKilled messages received on this object to the ScreenBloodSplatter
 * singleton, dropping them while that instance is not yet set up.
 */
using UnityEngine;

class TriggerScreenBloodSplatter : MonoBehaviour
{
	void OnHurt( OnHurtParams info )
    {
        if( ScreenBloodSplatter.Instance() == null ) return;
        ScreenBloodSplatter.Instance().OnHurt( info );
    }

    void OnKilled( bool causedByPlayer )
    {
        if( ScreenBloodSplatter.Instance() == null ) return;
        ScreenBloodSplatter.Instance().OnKilled( causedByPlayer );
    }
}
