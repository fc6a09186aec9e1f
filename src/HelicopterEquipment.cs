using UnityEngine;

/// <summary>
/// Sits beside the Equipment of a helicopter: the prefab holding the HelicopterData that is created
/// when the helicopter is bought or loaded.
/// </summary>
public class HelicopterEquipment : MonoBehaviour
{
	public GameObject m_helicopterDataPrefab;
}
