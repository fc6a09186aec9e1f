/*
 * Turns every EnemySight found within the radius to the player's side, in Start and again on
 * OnKilled, adding one stats hit for each.
 */
using UnityEngine;

internal class DefectantExplosion : MonoBehaviour
{
	public float m_exlosionRadius = 5f;

	private void OnKilled(bool causedByPlayer)
	{
		Explode();
	}

	private void Start()
	{
		Explode();
	}

	private void SetRadius(float radius)
	{
		m_exlosionRadius = radius;
	}

	private void Explode()
	{
		// Only explosion-affected layers are searched, so an enemy with two colliders in range is
		// converted and counted twice.
		Collider[] colliders = Physics.OverlapSphere(base.transform.position, m_exlosionRadius, (int)LayerManager.m_explosionEffectedLayers);
		foreach (Collider collider in colliders)
		{
			EnemySight enemySight = collider.GetComponentInChildren<EnemySight>();
			if (enemySight != null)
			{
				enemySight.DefectToPlayersSide();
				StatsData.Instance().OnDefectantHit();
			}
		}
	}
}
