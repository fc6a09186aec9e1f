/*
 * Shows an equipment's display name on this object's UILabel when an OnSetEquipment message
 * arrives.
 */
using UnityEngine;

class EquipmentNameLabel : MonoBehaviour
{
	public void OnSetEquipment(Equipment equipment)
	{
        UILabel label = gameObject.GetComponent<UILabel>();
        label.text = equipment.GetNiceName();
	}
}
