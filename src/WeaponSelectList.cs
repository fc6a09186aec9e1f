/*
 * Fills a sorted grid with one WeaponSelectItem per weapon of the static weapon type, for the
 * soldier selected in the front end. Reset clears the grid and gathers researchable and owned
 * items from the equipment database. It then adds the soldier's own equipment that the database
 * does not list as owned, and instantiates and initialises one item for each. The list rebuilds on
 * every screen transition and, while enabled, on each research signal.
 */
using System.Collections.Generic;
using UnityEngine;

internal class WeaponSelectList : MonoBehaviour 
{
	public GameObject m_weaponItem;

	private SRUIGrid m_grid;
	/// <summary>
	/// Static, so the value set through SetWeaponType is shared by all instances and kept between
	/// rebuilds.
	/// </summary>
	private static Equipment.eType m_type = Equipment.eType.PRIMARY;

	#region unity
	public static void SetWeaponType(Equipment.eType type)
	{
		m_type = type;
	}

	private void Awake()
	{
		m_grid = gameObject.GetComponent<SRUIGrid>();
		m_grid.SetSortFunction(WeaponComparison);
		m_grid.sorted = true;
	}

	private void OnEnable()
	{
		SigslotController.RegisterSlot(this, "OnEquipmentResearched");
	}
	
	private void OnDisable()
	{
		SigslotController.UnRegisterSlot(this, "OnEquipmentResearched");
	}

	/// <summary>
	/// Orders by descending score: it returns 1 when a scores lower, which places a after b.
	/// </summary>
	private int WeaponComparison(Transform a, Transform b)
	{
		int aScore = a.GetComponent<WeaponSelectItem>().ScoreWeapon();
		int bScore = b.GetComponent<WeaponSelectItem>().ScoreWeapon();

		if( aScore < bScore)
			return 1;
		if( bScore < aScore)
			return -1;
		else
			return 0;
	}
	#endregion

	#region messages
	private void OnTransitionToScreenStarted()
	{
		Reset();
	}
	private void OnEquipmentResearched(Equipment equipment)
	{
		Reset();
	}

	public void Reset()
	{
		m_grid.DestroyItems();

		SoldierData soldier = FrontEndStateController.Instance().GetSelectedSoldier();
		EquipmentDatabase database = EquipmentDatabase.Instance();
		// 32 is only the starting capacity; the list grows as needed.
		List<Equipment> items = new List<Equipment>(32);
		database.GetResearchableItems(m_type, ref items);
        database.GetOwnedItems(m_type, ref items);

		// The soldier's own equipment is appended only when the database does not report it as
		// owned.
		for(int i = 0; i < soldier.GetNumOwnedEquipment(); ++i)
		{
			Equipment equipment = soldier.GetOwnedEquipment(i);
			if( database.IsOwned(equipment) == false )
				items.Add(equipment);
		}

		foreach(Equipment gun in items)
		{
			// Each item is cloned from the m_weaponItem prefab, which must carry a
			// WeaponSelectItem component.
			GameObject weapon = Instantiate(m_weaponItem, transform.position, transform.rotation) as GameObject;
			m_grid.AddItem(weapon.transform);
			WeaponSelectItem weaponItem = weapon.GetComponent<WeaponSelectItem>();
			weaponItem.Init(soldier, gun);
		}
		// Asks the grid to lay out again once all items are added.
		m_grid.repositionNow = true;
	}
	#endregion
}
