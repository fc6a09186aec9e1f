/*
 * Deactivates this object and everything under it through GameObjectUtils on Start.
 */
using UnityEngine;

class DisableRecursiveOnStart : MonoBehaviour
{
	void Start()
	{
		GameObjectUtils.SetActiveRecursively( gameObject, false );
	}
}
