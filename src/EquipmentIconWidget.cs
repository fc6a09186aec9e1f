/*
 * Instantiates an equipment icon prefab from Resources under this object and shows the parts that
 * match each stat's level. OnSetEquipment replaces any previous icon and builds the new one.
 * UpdateView hides the whole icon, then enables only the children named after a stat and its
 * level, plus a "Base" child. Equipment upgrade signals are received only while the object is
 * enabled, and they refresh the visible parts when they concern the displayed equipment.
 */
using System.Collections;
using UnityEngine;

class EquipmentIconWidget : MonoBehaviour
{
    private GameObject m_icon;
    private Equipment m_equipment;

    void OnEnable() 
    {
		SigslotController.RegisterSlot(this, "OnEquipmentUpgraded");
        // Re-enabling refreshes the view, which picks up upgrades made while the widget was
        // disabled and unsubscribed.
        if (m_equipment && m_icon)
            UpdateView();
    }

    void OnDisable() 
    {
		SigslotController.UnRegisterSlot(this, "OnEquipmentUpgraded");
    }
	void OnEquipmentUpgraded(Equipment equipment)
	{
		if(equipment == m_equipment) 
			UpdateView();
	}
    public void OnSetEquipmentID(string id)
    {
        OnSetEquipment(EquipmentDatabase.Instance().FindEquipment(id));
    }

    public void OnSetEquipment(Equipment equipment)
    {
        // The prefab path comes from the equipment object's name: a name "Rifle" loads
        // "FrontEnd15/EquipmentIcons/Rifle".
        Object iconResource = Resources.Load("FrontEnd15/EquipmentIcons/" + equipment.name, typeof(GameObject));
        // The old icon is destroyed before the load result is checked, so a failed load leaves no
        // icon shown.
        if (m_icon != null) Destroy(m_icon);
        m_equipment = equipment;
        if (iconResource == null)
        {
            Debug.LogWarning("Couldn't find: FrontEnd15/EquipmentIcons/" + equipment.name);
            return;
        }
        m_icon = Instantiate(iconResource) as GameObject;
        m_icon.transform.parent = transform;
        m_icon.transform.localPosition = Vector3.back;
        m_icon.transform.localRotation = Quaternion.identity;
        m_icon.transform.localScale = Vector3.one;
        UpdateView();
    }

    IEnumerator UpdateViewWithDelay()
    {
        yield return new WaitForSeconds(1.5f);
        UpdateView();
    }

    /// <summary>
    /// Requires both m_icon and m_equipment to be set.
    /// </summary>
    void UpdateView()
    {
        // Hides everything first so parts from an earlier level do not stay visible.
        GameObjectUtils.SetActiveRecursively(m_icon, false);
        m_icon.SetActive(true);
        EquipmentStat[] stats = m_equipment.gameObject.GetComponentsInChildren<EquipmentStat>();
        foreach (EquipmentStat stat in stats)
        {
            // Child names follow "<stat>_<level>": a stat "Damage" at level 2 enables "Damage_2".
            string childName = stat.name + "_" + stat.GetLevel();
            Transform statTransform = GameObjectUtils.FindChildTransform(m_icon.transform, childName);
            if (statTransform != null)
            {
                GameObjectUtils.SetActiveRecursively(statTransform.gameObject, true);
                // The direct parent is activated too, so a matching part inside a hidden group
                // still appears.
                statTransform.parent.gameObject.SetActive(true);
            }
        }

        Transform baseTransform = GameObjectUtils.FindChildTransform(m_icon.transform, "Base");
        if (baseTransform != null)
        {
            GameObjectUtils.SetActiveRecursively(baseTransform.gameObject, true);
        }
    }
}
