using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Puts each helicopter's map object on the globe, the model loaded by the helicopter's model
/// name, and takes it away once its helicopter is gone, also when the helicopters are cleared
/// without a signal on a reset or a load.
/// </summary>
public class GlobeHelicopterRenderer : MonoBehaviour
{
	private List<HelicopterData> m_helicopters = new List<HelicopterData>(16);
	private List<HelicopterMapObject> m_mapObjects = new List<HelicopterMapObject>(16);

	private void Start()
	{
		HelicopterDataController helicopters = HelicopterDataController.Instance();
		for (int i = 0; i < helicopters.GetNumHelicopters(); ++i)
		{
			OnHelicopterCreated(helicopters.GetHelicopterByIndex(i));
		}

		SigslotController.RegisterSlot(this, "OnHelicopterCreated");
	}

	private void OnDestroy()
	{
		SigslotController.UnRegisterSlot(this, "OnHelicopterCreated");
	}

	private void OnHelicopterCreated(HelicopterData helicopter)
	{
		GameObject go = (GameObject)Resources.Load("Frontend15/HelicopterModels/" + helicopter.m_modelName, typeof(GameObject));
		GameObject mapObject = Instantiate(go) as GameObject;
		mapObject.transform.parent = transform;
		mapObject.transform.localScale = Vector3.one;

		HelicopterMapObject helicopterMapObject = mapObject.GetComponent<HelicopterMapObject>();
		helicopterMapObject.Init(helicopter);
		m_helicopters.Add(helicopter);
		m_mapObjects.Add(helicopterMapObject);
	}

	/// <summary>
	/// A destroyed helicopter equals null, so its map object goes however the helicopter went.
	/// </summary>
	private void LateUpdate()
	{
		for (int i = m_helicopters.Count - 1; i >= 0; --i)
		{
			if (m_helicopters[i] == null)
			{
				Destroy(m_mapObjects[i].gameObject);
				m_helicopters.RemoveAt(i);
				m_mapObjects.RemoveAt(i);
			}
		}
	}
}
