/*
 * Swaps the sentry's intact model for its destroyed model when an OnKilled message arrives; Awake
 * hides the destroyed model.
 */
using UnityEngine;

public class LargeEnemySentryBase : MonoBehaviour
{
	public GameObject m_activeModel;
	public GameObject m_destroyedModel;
	
	void Awake()
	{
		GameObjectUtils.SetActiveRecursively(m_destroyedModel, false);
	}
	
	void Start()
	{
	}
	
	void OnKilled(bool causedByPlayer)
	{
		GameObjectUtils.SetActiveRecursively(m_activeModel, false);
		GameObjectUtils.SetActiveRecursively(m_destroyedModel, true);
	}
}
