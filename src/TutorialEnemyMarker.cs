/*
 * Holds three inspector flags, all false by default, tagging tutorial enemies.
 */
using UnityEngine;

public class TutorialEnemyMarker : MonoBehaviour
{
	public bool m_melleeKill = false;
	public bool m_killRoomEnemy = false;

	public bool m_grenadeEnemy = false;
}
