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

	/// <summary>
	/// Enemies within the radius on the explosion layers switch to the player's side; each one is
	/// counted as a defectant hit.
	/// </summary>
	private void Explode()
	{
		Collider[] array = Physics.OverlapSphere(base.transform.position, m_exlosionRadius, (int)LayerManager.m_explosionEffectedLayers);
		Collider[] array2 = array;
		foreach (Collider collider in array2)
		{
			EnemySight componentInChildren = collider.GetComponentInChildren<EnemySight>();
			if (componentInChildren != null)
			{
				componentInChildren.DefectToPlayersSide();
				StatsData.Instance().OnDefectantHit();
			}
		}
	}
}
