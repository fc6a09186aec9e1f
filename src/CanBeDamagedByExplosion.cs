using UnityEngine;

/// <summary>
/// Lets blasts hurt the Health on this object or a parent. ExplosionUtils scales the blast damage
/// by the factor for whoever caused it, the player or an enemy.
/// </summary>
public class CanBeDamagedByExplosion : MonoBehaviour
{
	public float m_damagedByPlayerScale = 1.0f;
	public float m_damagedByEnemyScale = 1.0f;
}
