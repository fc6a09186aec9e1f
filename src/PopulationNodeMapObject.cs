/*
 * Keeps a marker at a population node's position, scaled by its population. CheckState shows or
 * hides it to match the node's game object.
 */
using UnityEngine;

public class PopulationNodeMapObject : MonoBehaviour
{
	private PopulationNodeData m_data = null;

	public void Init(PopulationNodeData data)
	{
		m_data = data;
    }

    public void CheckState()
    {
        bool isActive = m_data.gameObject.activeInHierarchy;

        if (isActive != this.gameObject.activeInHierarchy)
        {
            GameObjectUtils.SetActiveRecursively(this.gameObject, isActive);
        }
    }

	private void LateUpdate()
	{
		Globe.Instance().SetOnGlobe(m_data.GetCurrentPosition(), transform);
		// Population 0 gives 0.5; 0.1 gives 1.0, which is the cap.
		float scaleFactor = 0.5f + 0.5f * m_data.GetPopulation() * 10.0f;
		transform.localScale = Vector3.one * Mathf.Min(scaleFactor, 1.0f);
	}
}
