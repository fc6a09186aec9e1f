/*
 * Registers its explosion prefab with the shared pool in Start. When killed, it hides its own
 * object and spawns a pooled explosion at its pose, sending it OnExplode.
 */
using UnityEngine;

internal class ExplodeWhenKilled : MonoBehaviour
{
	public GameObject m_explosion;

	private GameObject m_instance;

	private string m_id = string.Empty;

	private void Start()
	{
		m_id = ExplosionPoolController.Instance().CreatePool(m_explosion);
	}

	private void OnKilled(bool killedByPlayer)
	{
		GameObjectUtils.SetActiveRecursively(base.gameObject, false);
		m_instance = ExplosionPoolController.Instance().Create(m_id, base.transform.position, base.transform.rotation);
		if (m_instance != null)
		{
			m_instance.SendMessage("OnExplode");
		}
	}
}
