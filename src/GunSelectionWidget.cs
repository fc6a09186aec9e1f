/*
 * Shows the soldier's primary or secondary weapon name and passes the equipment to child widgets.
 * Clicking opens the weapon select screen filtered to that slot.
 */
using UnityEngine;

class GunSelectionWidget : MonoBehaviour
{
    private UILabel m_label;
	private SoldierData m_soldier;
	/// <summary>
	/// Chooses which of the soldier's two weapon slots this widget reads and writes.
	/// </summary>
	public bool m_isPrimary = true;
    
	#region unity
	private void Awake()
	{
        m_label = gameObject.GetComponentInChildren<UILabel>();
	}

    private void OnSetSoldier(SoldierData soldier)
	{
		m_soldier = soldier;
		UpdateView();
	}
    #endregion

    private Equipment GetWeapon()
    {
        string id = m_soldier.GetWeapon(m_isPrimary);
        // The id stored on the soldier is looked up in the database; a null result takes the
        // "None" branches in UpdateView.
        return EquipmentDatabase.Instance().FindEquipment(id);
    }

    private void SetWeapon(string id)
    {
        m_soldier.SetWeapon(id, m_isPrimary);
    }

    private void UpdateView()
    {
        Equipment equipment = GetWeapon();
        if (equipment != null)
        {
            m_label.text = equipment.GetNiceName();
        }
		else if (BuildSettings.UseLocalisedStrings()) 
		{
			m_label.text = Localization.instance.Get("TEXT_Selection_None");
		}
        else
        {
            m_label.text = "None";
        }
        // The equipment is sent even when it is null, so children are told about an empty slot
        // too.
        GameObjectUtils.SendMessageToChildren(transform, "OnSetEquipment", equipment, true);
    }


	#region messages
	private void OnGunClicked()
    {
        // WeaponSelectList reads this static type when it rebuilds. It is set, along with the
        // selected soldier, before the screen is pushed.
        if (m_isPrimary)
            WeaponSelectList.SetWeaponType(Equipment.eType.PRIMARY);
        else
            WeaponSelectList.SetWeaponType(Equipment.eType.SECONDARY);
		FrontEndStateController.Instance().SetSelectedSoldier(m_soldier);
		FrontEndStateController.Instance().PushScreen("WeaponSelectScreen");
	}
	#endregion
}
