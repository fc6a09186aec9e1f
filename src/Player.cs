using UnityEngine;

/// <summary>
/// Names the player a soldier object belongs to.
/// </summary>
public class Player : MonoBehaviour
{
	public string m_playerName = string.Empty;
}
