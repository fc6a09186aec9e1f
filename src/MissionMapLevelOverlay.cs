using UnityEngine;

/// <summary>
/// Cover over one map level: stays drawn for levels beyond the player's progression, hidden for
/// earlier levels, and for the current level flashes once after a level-up.
/// </summary>
public class MissionMapLevelOverlay : MonoBehaviour
{
	private MeshRenderer m_mesh;
	private bool m_didUnlock;
	private float m_timer = 3f;

	/// <summary>
	/// Level is zero-based and is compared straight against the progression level.
	/// </summary>
	public void Initialise(int level, Material flashingMaterial)
	{
		// Marketing builds show the whole map.
		if (GameData.IsMarketingBuild())
		{
			m_mesh = transform.GetComponent<MeshRenderer>();
			m_mesh.enabled = false;
			return;
		}

		// Levels beyond the player's progression stay covered.
		if (level > GameData.GetPlayerData().GetProgressionLevel())
		{
			// m_mesh stays null here; Update touches it only after m_didUnlock is set, which this
			// path never sets.
			return;
		}

		m_mesh = transform.GetComponent<MeshRenderer>();
		if (level < GameData.GetPlayerData().GetProgressionLevel())
		{
			m_mesh.enabled = false;
			return;
		}

		// Flash the overlay of a freshly unlocked level before hiding it.
		if (GameData.GetPlayerData().DidProgressionLevelUp() && flashingMaterial != null)
		{
			m_mesh.material = flashingMaterial;
			m_didUnlock = true;
		}
		else
		{
			m_mesh.enabled = false;
		}
	}

	void Update()
	{
		// The first second is a delay; the flash then lasts from 2 down to 0, so the overlay
		// vanishes about three seconds after it appears.
		if (m_timer > 2f)
		{
			m_timer -= Time.deltaTime;
		}
		else if (m_didUnlock && m_timer > 0f)
		{
			m_timer -= Time.deltaTime;
			if (m_timer <= 0f)
			{
				m_mesh.enabled = false;
			}
		}
	}
}
