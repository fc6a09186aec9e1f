using UnityEngine;

/// <summary>
/// Sits beside the Equipment of a tower: how long the tower takes to build, the row shown for it in
/// the purchase list, and the prefab of the tower data created when it is built.
/// </summary>
public class TowerEquipment : MonoBehaviour
{
	public float m_minutesToBuild = 30.0f;
	public GameObject m_purchasePrefab;
	public GameObject m_towerDataPrefab;
}
