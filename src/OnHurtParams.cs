using UnityEngine;

/// <summary>
/// What Health sends with the OnHurt message: who did it, how much, and the health left.
/// </summary>
public struct OnHurtParams
{
	public GameObject m_attacker;
	public float m_damage;
	public float m_newHealth;
}
