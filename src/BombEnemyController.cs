/*
 * A singleton that, on Awake, gathers every BombEnemy in the scene under its own transform and
 * keeps them in a list, which BombEnemy.OnDisable prunes through Remove.
 */
using UnityEngine;
using System.Collections.Generic;

internal class BombEnemyController : MonoBehaviour
{
	private static BombEnemyController g_instance = null;

	List<BombEnemy> m_enemies;

	public static BombEnemyController Instance() {	return g_instance; }

	void Awake()
	{
		g_instance = this;
		BombEnemy[] bombEnemies = FindObjectsOfType(typeof(BombEnemy)) as BombEnemy[];
		m_enemies = new List<BombEnemy>(bombEnemies);		

		foreach(BombEnemy b in m_enemies)
		{
			b.transform.parent = transform;
		}
	}

	public void Remove(BombEnemy enemy)
	{
		m_enemies.Remove(enemy);
	}
}
