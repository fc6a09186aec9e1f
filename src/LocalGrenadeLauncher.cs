using UnityEngine;

/// <summary>
/// A soldier's grenade launcher. It shows the arc a grenade would fly to the aimed spot and throws
/// grenades along it while it has any. Throws are cut short at the launcher's range.
/// </summary>
public class LocalGrenadeLauncher : MonoBehaviour
{
	public GameObject m_grenadePrefab;
	public float m_maxRange = 15.0f;
	/// <summary>
	/// Height of the top of the arc.
	/// </summary>
	public float m_arcHeight = 3.0f;
	public int m_numTrajectoryPoints = 16;

	int m_ammo = 0;
	LineRenderer m_trajectory;

	void Awake()
	{
		m_trajectory = gameObject.GetComponent<LineRenderer>();
		if (m_trajectory == null)
		{
			m_trajectory = gameObject.AddComponent<LineRenderer>();
		}
		m_trajectory.useWorldSpace = true;
		m_trajectory.enabled = false;
	}

	public int GetAmmo()
	{
		return m_ammo;
	}

	public void SetAmmo(int ammo)
	{
		m_ammo = Mathf.Max(ammo, 0);
	}

	public void SetVisible(bool visible)
	{
		m_trajectory.enabled = visible;
	}

	public void UpdateTrajectory(Vector3 target)
	{
		Vector3 start = transform.position;
		Vector3 end = ClampToRange(target);

		m_trajectory.SetVertexCount(m_numTrajectoryPoints);
		for (int i = 0; i < m_numTrajectoryPoints; ++i)
		{
			float t = (float)i / (m_numTrajectoryPoints - 1);
			m_trajectory.SetPosition(i, Grenade.CalcFlightPosition(start, end, m_arcHeight, t));
		}
	}

	/// <summary>
	/// Throws one grenade at the spot; does nothing with none left.
	/// </summary>
	public void ShootGrenade(Vector3 target)
	{
		if (m_ammo <= 0)
		{
			return;
		}

		Vector3 start = transform.position;
		Vector3 end = ClampToRange(target);

		GameObject grenadeObject = Instantiate(m_grenadePrefab, start, Quaternion.identity) as GameObject;
		Grenade grenade = grenadeObject.GetComponent<Grenade>();
		grenade.Shoot(start, end, m_arcHeight, 1.0f);

		--m_ammo;
		SetVisible(false);
	}

	/// <summary>
	/// The spot on the ground, pulled in to the launcher's range.
	/// </summary>
	Vector3 ClampToRange(Vector3 target)
	{
		Vector3 start = transform.position;
		Vector3 flat = target - start;
		flat.y = 0.0f;
		flat = Vector3.ClampMagnitude(flat, m_maxRange);
		Vector3 end = start + flat;
		end.y = target.y;
		return end;
	}
}
