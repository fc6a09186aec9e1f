/*
 * Stores a tower's data and forwards it as an OnInit message to this object's components.
 */
using UnityEngine;

public class TowerMapObject : MonoBehaviour
{
	private GlobeTowerData m_data = null;

	public void Init(GlobeTowerData data)
	{
		m_data = data;
		gameObject.SendMessage("OnInit", data);
	}

	public GlobeTowerData GetData()
	{
		return m_data;
	}
}
