/*
 * Starts the tutorial mission when the story finishes, is skipped or Escape is pressed. It builds
 * two level-40 soldiers with fixed weapons and adds them to the mission setup. It then sets up a
 * night city tutorial using the exterminate spec, strips the pickups and loads the mission.
 */
using UnityEngine;

public class PreMissionStoryScreen : MonoBehaviour
{
	/// <summary>
	/// Finished, skip and Escape can all trigger a start, so this flag blocks repeats. It is
	/// cleared again if LoadMission returns false, so a later press can retry.
	/// </summary>
	private bool m_starting = false;
	
	public void Finished()
	{
		StartMission();
	}

	private void OnSkipClicked()
	{
		StartMission();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{	
			StartMission();
		}
	}
	
	private void StartMission()
	{
		if(m_starting)
		{
			return;
		}
		m_starting = true;
		
		//because we never are given a choice in the tutorial, the first level gap never gets set up, so we need to do it now
		SoldierData soldier0 = CreateSoldier(40, "M60", "SPAS12");
		SoldierData soldier1 = CreateSoldier(40, "M4A1", "MiniUzi");
		
		Debug.Log(soldier0.name + " " + soldier0.GetLevel());
		Debug.Log(soldier1.name + " " + soldier1.GetLevel());
		
		CurrentMissionSetup.Instance().AddSoldier(soldier0);
		CurrentMissionSetup.Instance().AddSoldier(soldier1);
		
		int levelGap = 0;
		int unlockLevelGap = 0;
		
		CurrentMissionSetup.Instance().Init(levelGap,unlockLevelGap,eLocale.CITY, eMode.TUTORIAL, eTimeOfDay.NIGHT, 
			MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE), 1.0f, null, null);

		//remove ammo pickups
		CurrentMissionSetup.Instance().GetLevelSpec().m_pickups.Clear();
		
		// A failed load leaves the soldiers and setup from this attempt in place.
		if( !FlowController.Instance().LoadMission( ) )
		{
			m_starting = false;
		}
	}
	
	/// <summary>
	/// Buys both weapons before equipping them, with the primary passed true and the secondary
	/// false.
	/// </summary>
	private SoldierData CreateSoldier(int level, string primary, string secondary)
	{
		SoldierRoster roster = SoldierRoster.Instance();
		SoldierData soldier = roster.CreateNewSoldier(level, -1 );
		
		soldier.BuyWeapon(primary);
		soldier.BuyWeapon(secondary);
		soldier.SetWeapon(primary,true);
		soldier.SetWeapon(secondary,false);
		
		return soldier;
	}
}
