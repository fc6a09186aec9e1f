/*
 * Deactivates, through GameObjectUtils, the whole hierarchy of anything entering this trigger,
 * except the local player.
 */
using UnityEngine;

class DisableGameObjectTrigger : MonoBehaviour
{
	void OnTriggerEnter( Collider other )
	{
		if( other.gameObject != LocalPlayer.Instance().gameObject )
		{
			GameObjectUtils.SetActiveRecursively( other.gameObject, false );
		}
	}
}
