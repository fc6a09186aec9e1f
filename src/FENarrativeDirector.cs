/*
 * Turns gameplay signals into messages for the player. Outbreak-created, mission-created, sign-up
 * and helicopter-ready signals queue location event messages, which ShowPrimaryMessage then shows
 * oldest first. An outbreak start instead shows a notice at once, with a View action that aims the
 * globe at the outbreak. Equipment, soldier-level and mission-finished signals record equipment
 * and rebuild the lists of soldiers and equipment with upgrades available. The same ten slots are
 * registered in Start and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

internal class FENarrativeDirector : MonoBehaviour
{
	/// <summary>
	/// Each Awake overwrites this, so the most recently awakened director is the one returned.
	/// </summary>
	private static FENarrativeDirector g_instance = null;
	public static FENarrativeDirector Instance()
    {
        return g_instance;
    }

	/// <summary>
	/// Kept because the View callback takes no arguments. A later outbreak start overwrites it, so
	/// View then targets the newer location.
	/// </summary>
	private GlobeLocationData m_lastOutbreakLocation;

    /// <summary>
    /// Works as a first-in, first-out queue: handlers append at the end, and ShowPrimaryMessage
    /// removes from index 0.
    /// </summary>
    private List<LocationEventMessage> m_primaryLocationEvents = new List<LocationEventMessage>(16);
    private List<SoldierData> m_soldiersWithUpgrades = new List<SoldierData>(32);
    private List<Equipment> m_equipmentWithUpgrades = new List<Equipment>(64);
    private List<Equipment> m_upgradedEquipment = new List<Equipment>(64);
    /// <summary>
    /// Holds no repeats, and it never includes the equipment selected in the front end when the
    /// research signal arrived.
    /// </summary>
    private List<Equipment> m_researchedEquipment = new List<Equipment>(64);

    // Use this for initialization
    void Awake()
	{
		g_instance = this;
    }

	// Use this for initialization
	void Start()
	{
		// Internal messages
		SigslotController.RegisterSlot(this, "OnOutbreakCreated");
		SigslotController.RegisterSlot(this, "OnOutbreakStarted");
		SigslotController.RegisterSlot(this, "OnLocationSignedUp");
		SigslotController.RegisterSlot(this, "OnLocationPaydayReady");
		SigslotController.RegisterSlot(this, "OnMissionCreated");
		SigslotController.RegisterSlot(this, "OnMissionFinished");
		SigslotController.RegisterSlot(this, "OnEquipmentResearched");
		SigslotController.RegisterSlot(this, "OnEquipmentUpgraded");
		SigslotController.RegisterSlot(this, "OnSoldierLevelledUp");
        SigslotController.RegisterSlot(this, "OnHelicopterReadyForMission");
	}

	void OnDestroy()
	{
		// Internal messages
		SigslotController.UnRegisterSlot(this, "OnOutbreakCreated");
		SigslotController.UnRegisterSlot(this, "OnOutbreakStarted");
		SigslotController.UnRegisterSlot(this, "OnLocationSignedUp");
		SigslotController.UnRegisterSlot(this, "OnLocationPaydayReady");
		SigslotController.UnRegisterSlot(this, "OnMissionCreated");
		SigslotController.UnRegisterSlot(this, "OnMissionFinished");
		SigslotController.UnRegisterSlot(this, "OnEquipmentResearched");
		SigslotController.UnRegisterSlot(this, "OnEquipmentUpgraded");
		SigslotController.UnRegisterSlot(this, "OnSoldierLevelledUp");
        SigslotController.UnRegisterSlot(this, "OnHelicopterReadyForMission");
	}

	/// <summary>
	/// Drops queued events that were never shown when a scenario resets.
	/// </summary>
	private void OnResetScenario()
	{
		m_primaryLocationEvents.Clear();
	}

	/// <summary>
	/// Shows and removes the oldest event; an empty queue does nothing.
	/// </summary>
	public void ShowPrimaryMessage()
	{
		if(m_primaryLocationEvents.Count > 0)
		{
			m_primaryLocationEvents[0].Show();
			m_primaryLocationEvents.RemoveAt(0);
		}
	}

	public void ShowSecondaryMessage()
	{
		
	}

	private void OnOutbreakCreated(GlobeLocationData location)
	{
        // Warnings are queued only after more than 360 of TimeData's elapsed time. An outbreak at
        // 300 queues nothing, and one at 400 queues a warning.
        if (TimeData.Instance().GetTimePassed() > 360.0f)
        {
            LocationEventMessage message = new LocationEventMessage(LocationEventMessage.eEventType.OUTBREAK_WARNING, location);
            m_primaryLocationEvents.Add(message);
        }
	}

	private void OnMissionCreated(GlobeLocationData location)
	{
		LocationEventMessage message = new LocationEventMessage(LocationEventMessage.eEventType.SIDE_MISSION, location);
		m_primaryLocationEvents.Add(message);
	}

	private void OnOutbreakStarted(GlobeLocationData location)
	{
		m_lastOutbreakLocation = location;

        // First Large Infection
        if( !PettyData.Instance().m_shownBreakDownInfectionsHint && OutbreakDataController.Instance().GetLastTargetNumLinksToInfect() > 3)
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                // The localised text takes the location name through String.Format, whereas the
                // fallback concatenates the text.
                string message = String.Format(Localization.instance.Get("TEXT_First_Large_Outbreak"), location.GetLocationName());
                DialogManager.Instance().ShowCharacterGoto(message, "View", new ContinueCallback(GoToOutbreak), true, 0.0f);
            }
            else
            {
                DialogManager.Instance().ShowCharacterGoto("A large outbreak has started in " + location.GetLocationName() + ".\nOnce the infection slows down we may need to kill the surrounding infections before going into the Pod.",
                    "View", new ContinueCallback(GoToOutbreak), true, 0.0f);
            }
            PettyData.Instance().m_shownBreakDownInfectionsHint = true;
        }
        // Outbreak for new locations
        else
        {
            if (BuildSettings.UseLocalisedStrings())
            {
                // Both small-notice variants use the upper-cased location name, and both hand the
                // same GoToOutbreak callback to the battle log.
                string message = String.Format(Localization.instance.Get("TEXT_Outbreak_In_Location"), location.GetLocationName().ToUpper());
                BattleLogWidget.Instance().ShowSmallCharacterGoto(message,
                    Localization.instance.Get("TEXT_Action_View"), new ContinueCallback(GoToOutbreak), false, 3.0f);
            }
            else
            {
                BattleLogWidget.Instance().ShowSmallCharacterGoto("OUTBREAK IN " + location.GetLocationName().ToUpper(), 
                    "View", new ContinueCallback(GoToOutbreak), false, 3.0f);
            }
        }
    }

    private void GoToOutbreak()
    {
        GlobeController.Instance().SetTarget(m_lastOutbreakLocation.GetCoords(), 0.1f);
    }

    private void OnLocationSignedUp(GlobeLocationData location)
	{
		LocationEventMessage message = new LocationEventMessage(LocationEventMessage.eEventType.PROTECTION_MISSION, location);
		m_primaryLocationEvents.Add(message);
	}

	private void OnLocationPaydayReady(GlobeLocationData location)
	{

	}

	private void OnHelicopterReadyForMission(int helicopterID)
	{
		// The helicopter's current location ID is resolved to location data so the arrival event
		// is queued against that place.
		HelicopterData helicopter = HelicopterDataController.Instance().GetHelicopter(helicopterID);

        GlobeLocationData location = GlobeDataController.Instance().GetLocationData(helicopter.GetLocationID());
		LocationEventMessage message = new LocationEventMessage(LocationEventMessage.eEventType.HELICOPTER_ARRIVED, location);
		m_primaryLocationEvents.Add(message);
	}

	private void OnMissionFinished(GlobeLocationData location)
	{
		RefreshUnlockables();
	}


	private void OnEquipmentResearched(Equipment equipment)
	{
		// Equipment selected in the front end is not recorded as newly researched, and the
		// Contains check keeps a second signal for the same item from adding it twice.
		if(FrontEndStateController.Instance().GetSelectedEquipment() != equipment)
		{
			if(m_researchedEquipment.Contains(equipment) == false)
			{
				m_researchedEquipment.Add(equipment);
			}
		}

		RefreshUnlockables();
	}

	private void OnEquipmentUpgraded(Equipment equipment)
	{
		if(FrontEndStateController.Instance().GetSelectedEquipment() != equipment)
		{
			// Unlike the research list, this one has no Contains check, so repeated upgrades of
			// one item add one entry per signal.
			m_upgradedEquipment.Add(equipment);
		}

		RefreshUnlockables();
	}

	private void OnSoldierLevelledUp(SoldierData soldier)
	{
		RefreshUnlockables();
	}

	public void ShowMissionBreif(GlobeLocationData location)
	{
		// Runs the brief as a coroutine so it can wait for the globe to finish moving.
		StartCoroutine(ShowMissionBreifCoroutine(location));
	}

	private IEnumerator ShowMissionBreifCoroutine(GlobeLocationData location)
	{
		// Polls once per frame until the globe reports it has reached its target.
		while(GlobeController.Instance().IsAtTarget() == false)
		{
			yield return 0;
		}

		// A side mission takes priority; a protection mission gets details only when no side
		// mission is active. If neither applies, nothing is shown.
		if(location.IsSideMissionActive())
		{
			DialogManager.Instance().ShowSideMissionBrief(location, null);
			yield break;
		}

		if(location.IsProtectionMission())
		{
			DialogManager.Instance().ShowProtectionMissionDetails(location);
			yield break;
		}
	}

	private void TrainSoldier()
	{
		// Pushes rather than transitions, so the previous screen stays on the stack for the Back
		// key to pop.
		FrontEndStateController.Instance().PushScreen("SoldierTrainingScreen");
	}

	private void UpgradeEquipment()
	{
		FrontEndStateController.Instance().PushScreen("UpgradeTreeScreen");
	}

	/// <summary>
	/// Rebuilds both lists from scratch on each call. Soldiers are kept if they have an upgrade
	/// available, and primary then secondary equipment items are appended to the same list through
	/// the ref parameter.
	/// </summary>
	private void RefreshUnlockables()
	{
		m_soldiersWithUpgrades.Clear();
		List<SoldierData> roster = SoldierRoster.Instance().m_soldiers;
		foreach(SoldierData soldier in roster)
		{
			if(soldier.HasAvailableUpgrade())
			{
				m_soldiersWithUpgrades.Add(soldier);
			}
		}

		m_equipmentWithUpgrades.Clear();
		EquipmentDatabase.Instance().GetUpgradableAndAffordableItems(Equipment.eType.PRIMARY, ref m_equipmentWithUpgrades);
		EquipmentDatabase.Instance().GetUpgradableAndAffordableItems(Equipment.eType.SECONDARY, ref m_equipmentWithUpgrades);
	}
}
