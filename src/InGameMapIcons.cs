using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marks the squad and the civilians on the in-game map while the map is open: one icon floats
/// over each living soldier and each living civilian. The icons are hidden when this is disabled.
/// </summary>
public class InGameMapIcons : MonoBehaviour
{
	public GameObject m_soldierIconPrefab;
	public GameObject m_civilianIconPrefab;
	public float m_iconHeight = 50.0f;

	GameObjectPool m_soldierIcons;
	GameObjectPool m_civilianIcons;

	void Awake()
	{
		m_soldierIcons = new GameObjectPool(m_soldierIconPrefab, transform, 4, true);
		m_civilianIcons = new GameObjectPool(m_civilianIconPrefab, transform, 8, true);
	}

	void OnDisable()
	{
		m_soldierIcons.ReturnAllToPool();
		m_civilianIcons.ReturnAllToPool();
	}

	void LateUpdate()
	{
		m_soldierIcons.ReturnAllToPool();
		m_civilianIcons.ReturnAllToPool();

		LocalSoldierController squad = LocalSoldierController.Instance();
		if (squad != null)
		{
			for (int i = 0; i < squad.GetNumSoldiers(); ++i)
			{
				if (!squad.GetSoldierHealth(i).IsDead())
				{
					PlaceIcon(m_soldierIcons, squad.GetSoldier(i).transform.position);
				}
			}
		}

		foreach (Civilian civilian in FindObjectsOfType(typeof(Civilian)))
		{
			if (civilian.gameObject.activeInHierarchy && !civilian.IsDead())
			{
				PlaceIcon(m_civilianIcons, civilian.transform.position);
			}
		}
	}

	void PlaceIcon(GameObjectPool pool, Vector3 position)
	{
		position.y = m_iconHeight;
		pool.Instantiate(position, Quaternion.identity);
	}
}
