/*
 * Binds a PlusMinusWidget to a soldier's grenade count. OnSetSoldier loads the count into the
 * widget, and change messages write it back and notify the parent screen.
 */
using UnityEngine;

internal class EquipGrenadesWidget : MonoBehaviour 
{
	private SoldierData m_soldier;
	private PlusMinusWidget m_numWidget;
	public GameObject m_parentScreen;
	/// <summary>
	/// While true, changes are only forwarded to the parent screen and are not stored on the
	/// soldier.
	/// </summary>
	public bool m_settingDefault = true;

	#region unity
	private void Awake()
	{
		m_numWidget = gameObject.GetComponentInChildren<PlusMinusWidget>();
	}
	
	private void OnSetSoldier(SoldierData soldier)
	{
		m_soldier = soldier;
		UpdateView();
	}
	#endregion
	#region messages
	private void OnNumGrenadesChanged(int num)
	{
		if( m_settingDefault == false )
            m_soldier.SetNumGrenades(num);
        if (m_parentScreen != null)
            m_parentScreen.SendMessage("OnNumGrenadesChanged");
	}
	#endregion
	public void UpdateView()
	{
		// Keeps the widget's own min and max and replaces only the value.
		m_numWidget.Init(m_soldier.GetNumGrenades(), m_numWidget.m_min, m_numWidget.m_max);
	}
}
