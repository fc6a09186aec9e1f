/*
 * Holds two inspector flags about spawning and small-room placement.
 */
using UnityEngine;

public class EnemySpec : MonoBehaviour
{
    public bool m_allowSpawning = true;
    public bool m_allowInSmallRooms = true;
}
