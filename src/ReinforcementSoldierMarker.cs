/*
 * Empty marker component whose only meaning is its presence; the gizmo hook draws nothing.
 */
using UnityEngine;

internal class ReinforcementSoldierMarker : MonoBehaviour 
{
	void OnDrawGizmos()
	{
	}
}
