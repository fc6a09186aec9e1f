/*
 * Keeps a marker at an infection node's position, scaled by its infection level. CheckState shows
 * or hides it to match the node's active flag.
 */
using UnityEngine;

public class InfectionNodeMapObject : MonoBehaviour
{
	private InfectionNodeData m_data = null;

	public void Init(InfectionNodeData data)
	{
		m_data = data;
	}

	public void CheckState()
	{
		bool isActive = m_data.IsActive();

		if (isActive != this.gameObject.activeInHierarchy)
		{
			GameObjectUtils.SetActiveRecursively(this.gameObject, isActive);
		}
	}

	private void LateUpdate()
	{
		Globe.Instance().SetOnGlobe(m_data.GetCurrentPosition(), transform);
		// Infection 0 gives 0.25; 0.1 gives 1.0, which is the cap.
		float scaleFactor = 0.25f + 0.75f * m_data.GetInfection() * 10.0f;
		transform.localScale = Vector3.one * Mathf.Min(scaleFactor, 1.0f);
	}
}
