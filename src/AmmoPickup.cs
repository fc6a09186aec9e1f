using UnityEngine;

/// <summary>
/// A box of ammo on the ground. When the squad's leader comes within reach every living soldier
/// picks up ammo and the box is gone.
/// </summary>
public class AmmoPickup : MonoBehaviour
{
	public float m_pickupRadius = 1.5f;

	void Update()
	{
		LocalPlayer leader = LocalPlayer.Instance();
		LocalSoldierController squad = LocalSoldierController.Instance();
		if (leader == null || squad == null || !leader.gameObject.activeInHierarchy)
		{
			return;
		}

		Vector3 toLeader = leader.transform.position - transform.position;
		toLeader.y = 0.0f;
		if (toLeader.sqrMagnitude <= m_pickupRadius * m_pickupRadius)
		{
			squad.PickupAmmo();
			GameObjectUtils.SetActiveRecursively(gameObject, false);
		}
	}
}
