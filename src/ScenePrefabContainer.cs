using UnityEngine;

/// <summary>
/// Holds the prefabs a screen builds its widgets from, found by name: those in m_prefabs, then
/// the (normally inactive) template objects placed under this one in the scene.
/// </summary>
public class ScenePrefabContainer : MonoBehaviour
{
	public GameObject[] m_prefabs = new GameObject[0];

	/// <summary>
	/// An active copy of the named prefab under parent, at the given local position, rotation and
	/// scale; null (with an error) if there is no prefab of that name.
	/// </summary>
	public GameObject Instantiate(string prefabName, Transform parent, Vector3 localPosition, Quaternion localRotation, Vector3 localScale)
	{
		GameObject prefab = FindPrefab(prefabName);
		if (prefab == null)
		{
			Debug.LogError("ScenePrefabContainer: no prefab called " + prefabName);
			return null;
		}

		GameObject copy = UnityEngine.Object.Instantiate(prefab) as GameObject;
		copy.name = prefabName;
		Transform t = copy.transform;
		t.parent = parent;
		t.localPosition = localPosition;
		t.localRotation = localRotation;
		t.localScale = localScale;
		copy.SetActive(true);
		return copy;
	}

	private GameObject FindPrefab(string prefabName)
	{
		foreach (GameObject prefab in m_prefabs)
		{
			if (prefab != null && prefab.name == prefabName)
			{
				return prefab;
			}
		}
		return GameObjectUtils.FindChildGameObject(transform, prefabName);
	}
}
