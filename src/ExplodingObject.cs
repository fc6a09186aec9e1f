/*
 * Swaps its intact model for a destroyed one when killed, spawns a pooled explosion at its pose
 * with OnExplode, and removes its target icon; Reset restores the intact look.
 */
using UnityEngine;

internal class ExplodingObject : MonoBehaviour
{
	public GameObject m_activeModel;

	public GameObject m_destroyedModel;

	public GameObject m_explosion;

	private string m_explosionId = string.Empty;

	private void Awake()
	{
		GameObjectUtils.SetActiveRecursively(m_destroyedModel, false);
	}

	private void Start()
	{
		GameObjectUtils.SetActiveRecursively(m_destroyedModel, false);
		// With no explosion prefab assigned, a warning is logged and the whole object is
		// destroyed.
		if (m_explosion == null)
		{
			Debug.LogWarning("null explosion on " + base.name);
			Object.Destroy(base.gameObject);
		}
		else
		{
			m_explosionId = ExplosionPoolController.Instance().CreatePool(m_explosion);
		}
	}

	public void Reset()
	{
		// Toggling the object off and on runs its components' OnDisable and OnEnable before the
		// models are switched back.
		base.gameObject.SetActive(false);
		base.gameObject.SetActive(true);
		GameObjectUtils.SetActiveRecursively(m_destroyedModel, false);
		GameObjectUtils.SetActiveRecursively(m_activeModel, true);
	}

	private void OnKilled(bool causedByPlayer)
	{
		GameObjectUtils.SetActiveRecursively(m_activeModel, false);
		GameObjectUtils.SetActiveRecursively(m_destroyedModel, true);
		// The pool may return no instance when all of its objects are in use.
		GameObject explosion = ExplosionPoolController.Instance().Create(m_explosionId, base.transform.position, base.transform.rotation);
		if (explosion != null)
		{
			explosion.SendMessage("OnExplode");
		}
		TargetReticles.Instance().RemoveTargetIcon(base.transform, null);
	}
}
