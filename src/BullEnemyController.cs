/*
 * On Awake, finds every BullEnemy in the scene and reparents each one under this object's
 * transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class BullEnemyController : MonoBehaviour 
{
	List<BullEnemy> m_enemies;

	void Awake()
	{
		BullEnemy[] bulls = FindObjectsOfType(typeof(BullEnemy)) as BullEnemy[];

		foreach(BullEnemy b in bulls)
		{
			b.transform.parent = transform;
		}
	}
	
	void Start () 
	{
	}
	
	void Update () 
	{
	}	
}
