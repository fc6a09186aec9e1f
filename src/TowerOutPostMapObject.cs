/*
 * Takes outpost tower data from OnInit. When clicked, it looks up the outpost's globe location and
 * selects it in the front end.
 */
using UnityEngine;

public class TowerOutPostMapObject : MonoBehaviour 
{
	private GlobeTowerData m_towerData = null;
	private GlobeOutPostTowerData m_outpostData = null;

	private void OnInit(GlobeTowerData data)
	{
		m_towerData = data;
		m_outpostData = data.GetComponent<GlobeOutPostTowerData>();
	}

	public GlobeTowerData GetData()
	{
		return m_towerData;
	}

	private void OnClick()
	{
		GlobeLocationData data = GlobeDataController.Instance().GetLocationData(m_outpostData.GetLocationID());
		FrontEndStateController.Instance().OnOutpostNodeSelected(data);
	}
}
