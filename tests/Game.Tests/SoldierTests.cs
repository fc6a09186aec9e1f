/*
 * Builds the persistent data tree the front end holds: an ExtractionData root with player data,
 * soldier roster, equipment database, helicopters and globe. It then drives soldiers, equipment
 * research and helicopters through the game's components and widgets. Game time reaches the data
 * objects through PassGameTime as OnApplyTimeLapse messages of at most 20 seconds, each followed
 * by a frame. Signals the data raise land in a SignalRecorder that the tests compare. Widgets and
 * the root are assembled on inactive objects and switched on when complete. The save test destroys
 * the root and calls BuildWorld again before loading, so the loaded state can only come from the
 * profile.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;
using static Game.Tests.TestScene;

/// <summary>
/// The squad, its equipment, research and helicopters through the game's classes: a recruit earning
/// XP and training a stat from the training screen's row, a grenade bought for credits, a weapon
/// researched from the research widget, a helicopter flown to a location, and the roster and
/// research saved with the profile; then the rules they rest on.
/// </summary>
public class SoldierTests
{
	/// <summary>
	/// Static, like the signal registry, so the signals are registered once per run, not once per
	/// test instance.
	/// </summary>
	private static bool g_signalsRegistered = false;

	private GameObject m_root;
	private ProfileManager m_profiles;
	private PlayerData15 m_player;
	private SoldierRoster m_roster;
	private EquipmentDatabase m_database;
	private HelicopterDataController m_helicopters;
	private GlobeDataController m_globe;
	private SignalRecorder m_signals;

	private GameObject m_soldierPrefab;
	private GameObject m_helicopterPrefab;

	public SoldierTests()
	{
		// Clears whatever the previous test left; BuildWorld then makes the tree anew for this
		// test.
		Engine.Reset();

		// The registry ExtractionData fills in Awake is static and lasts the whole run.
		if (!g_signalsRegistered)
		{
			foreach (string signal in new string[] { "OnMissionStarted", "OnMissionCancelled", "OnMissionFinished", "OnHelicopterCreated",
				"OnHelicopterRemoved", "OnHelicopterReadyForMission", "OnHelicopterBeingReassigned", "OnHelicopterReturningToBase",
				"OnHelicopterReturnedToBase", "OnSoldierLevelledUp", "OnXpBoostAwarded", "OnEquipmentResearched", "OnEquipmentUpgraded",
				"OnResearchPointsSpent", "OnResearchPointsRewarded", "OnZomberriesRewarded", "OnLocationInfectionUpdated" })
			{
				SigslotController.ResisterSignal(signal, 8);
			}
			g_signalsRegistered = true;
		}

		BuildWorld();
	}

	/// <summary>Records the signals a listener of the front end would get.</summary>
	private class SignalRecorder : MonoBehaviour
	{
		/// <summary>
		/// Each list collects, in order, the argument of every signal received under the matching
		/// method's name.
		/// </summary>
		public List<SoldierData> m_levelledUp = new List<SoldierData>();
		public List<Equipment> m_researched = new List<Equipment>();
		public List<Equipment> m_upgraded = new List<Equipment>();
		public List<int> m_readyForMission = new List<int>();

		void OnSoldierLevelledUp(SoldierData soldier) { m_levelledUp.Add(soldier); }
		void OnEquipmentResearched(Equipment equipment) { m_researched.Add(equipment); }
		void OnEquipmentUpgraded(Equipment equipment) { m_upgraded.Add(equipment); }
		void OnHelicopterReadyForMission(int helicopterID) { m_readyForMission.Add(helicopterID); }
	}

	/// <summary>
	/// The persistent data tree as the front end holds it: player data, roster, equipment database
	/// (an M4 that comes free with its upgrade tree, an M60 to research, grenades and a helicopter),
	/// helicopters and globe, all reset as for a new profile.
	/// </summary>
	private void BuildWorld()
	{
		GameObject prefabs = new GameObject("Prefabs");
		m_soldierPrefab = BuildSoldierPrefab(prefabs);
		// CreateHelicopter takes this prefab, and the Littlebird equipment's HelicopterEquipment
		// points at it.
		m_helicopterPrefab = Child(prefabs, "LittlebirdData");
		HelicopterData helicopterData = m_helicopterPrefab.AddComponent<HelicopterData>();
		helicopterData.m_modelName = "Littlebird";
		helicopterData.m_capacity = 2;

		m_root = new GameObject("ExtractionData");
		// The root stays inactive while its components are added and configured, so their start-up
		// code runs on activation with those settings already in place.
		m_root.SetActive(false);
		m_profiles = m_root.AddComponent<ProfileManager>();

		GameObject playerData = Child(m_root, "PlayerData");
		m_player = playerData.AddComponent<PlayerData15>();
		// The player starts with no zomberries, so a test that pays in zomberries must award them
		// first.
		m_player.m_startZomberries = 0;
		playerData.AddComponent<TimeData>();
		playerData.AddComponent<ZomberryParams>();

		m_roster = AddChild<SoldierRoster>(m_root, "SoldierRoster");
		m_roster.m_soldierPrefab = m_soldierPrefab;
		m_roster.m_startPrimaryWeapon = "M4";
		// One grenade to start with; the grenade test counts up from it.
		m_roster.m_startGrenades = 1;

		m_database = AddChild<EquipmentDatabase>(m_root, "EquipmentDatabase");
		BuildEquipment(m_database.gameObject);

		m_helicopters = AddChild<HelicopterDataController>(m_root, "HelicopterDataController");
		m_globe = AddChild<GlobeDataController>(m_root, "GlobeDataController");

		m_root.SetActive(true);
		// Reset runs after activation, giving every component new-profile values.
		m_profiles.Reset();

		m_signals = new GameObject("Listener").AddComponent<SignalRecorder>();
		// Only these four signals are recorded.
		foreach (string signal in new string[] { "OnSoldierLevelledUp", "OnEquipmentResearched", "OnEquipmentUpgraded", "OnHelicopterReadyForMission" })
		{
			SigslotController.RegisterSlot(m_signals, signal);
		}

		// One frame so the components' Start has run before a test begins.
		Engine.Step();
	}

	/// <summary>
	/// A soldier with its five stats: each goes to level 5, costs 1000 XP at first and trains in a
	/// quarter of a game hour.
	/// </summary>
	private static GameObject BuildSoldierPrefab(GameObject parent)
	{
		GameObject prefab = Child(parent, "Soldier");
		prefab.AddComponent<SoldierData>();
		foreach (eSoldierStat type in new eSoldierStat[] { eSoldierStat.STRENGTH, eSoldierStat.ARMOR, eSoldierStat.SPEED, eSoldierStat.GUN_SKILL, eSoldierStat.MELEE })
		{
			SoldierStat stat = AddChild<SoldierStat>(prefab, type.ToString());
			stat.m_type = type;
			// Only the first upgrade's cost of 1000 XP matters to the tests: awarding 1000 XP is
			// enough for one level.
			stat.m_xpToUpgrade.m_maxX = 5.0f;
			stat.m_xpToUpgrade.m_minY = 1000.0f;
			stat.m_xpToUpgrade.m_maxY = 5000.0f;
		}
		return prefab;
	}

	private void BuildEquipment(GameObject database)
	{
		Equipment m4 = AddChild<Equipment>(database, "M4");
		m4.m_cost = 100;
		m4.m_researchPointCost = 50;
		// The M4 is owned from the start, and the roster hands it out as the start weapon.
		m4.m_unlockFromStart = true;
		GameObject damage = Child(m4.gameObject, "Damage");
		// The stat that both damage upgrades raise.
		damage.AddComponent<EquipmentStat>();

		Equipment m60 = AddChild<Equipment>(database, "M60");
		m60.m_niceName = "M60";
		m60.m_cost = 300;
		m60.m_researchPointCost = 100;

		// M4's tree: two damage upgrades one after the other, and the M60.
		GameObject tree = Child(m4.gameObject, "UpgradeTree");
		tree.AddComponent<ResearchTree15>();
		Researchable damage1 = AddChild<Researchable>(tree, "Damage1");
		damage1.m_itemToResearch = damage;
		damage1.m_researchPoints = 50;
		// Damage2 is a child of Damage1, so it stays locked until Damage1 is researched, as the
		// upgrade tree test checks.
		Researchable damage2 = AddChild<Researchable>(damage1.gameObject, "Damage2");
		damage2.m_itemToResearch = damage;
		damage2.m_researchPoints = 80;
		Researchable m60Unlock = AddChild<Researchable>(tree, "M60Unlock");
		m60Unlock.m_itemToResearch = m60.gameObject;
		// 100 research points and 2 game hours: the research test spends 100 of 150 points and
		// passes two hours.
		m60Unlock.m_researchPoints = 100;
		m60Unlock.m_hoursToResearch = 2.0f;

		Equipment grenade = AddChild<Equipment>(database, "Grenade");
		grenade.m_type = Equipment.eType.GRENADE;
		// At 60 credits, the 100 starting credits buy one grenade but not a second.
		grenade.m_cost = 60;
		grenade.m_unlockFromStart = true;

		Equipment littlebird = AddChild<Equipment>(database, "Littlebird");
		littlebird.m_type = Equipment.eType.HELICOPTER;
		littlebird.m_niceName = "Littlebird";
		littlebird.m_cost = 500;
		// This points at the prefab BuildWorld made first, so this method must run after
		// m_helicopterPrefab is set.
		littlebird.gameObject.AddComponent<HelicopterEquipment>().m_helicopterDataPrefab = m_helicopterPrefab;
	}

	/// <summary>
	/// Game time passing as FETimeManager sends it to the data objects, at most 20 seconds a step.
	/// </summary>
	private void PassGameTime(float seconds)
	{
		while (seconds > 0.0f)
		{
			// Example: 900 seconds run as 45 steps of 20, and 50 seconds run as 20, 20 and 10.
			float dt = Mathf.Min(seconds, 20.0f);
			GameObjectUtils.SendMessageToChildren(m_root.transform, "OnApplyTimeLapse", dt, false);
			seconds -= dt;
			Engine.Step();
		}
	}

	/// <summary>A new recruit at HQ whose stats have started.</summary>
	private SoldierData Recruit()
	{
		// Recruit 0 is the ordinary recruit GetAvailableRecruits offers. The frame after creating
		// it lets the soldier's stats start.
		SoldierData soldier = m_roster.CreateNewSoldier(0, -1);
		Engine.Step();
		return soldier;
	}

	/// <summary>
	/// A stat row of the training screen: level label, upgrade button, and the level bar with its
	/// zomberries button.
	/// </summary>
	private GameObject BuildTrainingScreen(eSoldierStat type)
	{
		GameObject screen = new GameObject("SoldierTrainingScreen");
		GameObject row = Child(screen, "StatRow");
		// The row stays inactive while built, so its widgets find their labels and sliders when it
		// is switched on.
		row.SetActive(false);
		row.AddComponent<SoldierStatUpgradeWidget>().m_statType = type;
		GameObject button = Child(row, "UpgradeButton");
		AddChild<UILabel>(button, "XPLabel");
		AddChild<UILabel>(row, "LevelLabel");
		AddChild<UISlider>(AddChild<StatBarWidget>(row, "StatBar").gameObject, "Slider");
		GameObject bar = Child(row, "LevelBar");
		bar.AddComponent<SoldierLevelBarWidget>();
		AddChild<UISlider>(bar, "Slider");
		AddChild<UILabel>(bar, "LevelETALabel");
		ZomberriesButton zomberries = AddChild<ZomberriesButton>(bar, "ZomberriesButton");
		// The message the button sends once zomberries are paid; the zomberry training test relies
		// on it to finish training.
		zomberries.m_paidMessage = "OnZomberriesPaidForTraining";
		AddChild<UILabel>(zomberries.gameObject, "Label");
		row.SetActive(true);
		return screen;
	}

	/// <summary>
	/// The front end's currency controller with its dialogs, as GameCurrencyController finds them.
	/// </summary>
	private GameCurrencyController BuildCurrencyController()
	{
		GameObject currency = new GameObject("GameCurrency");
		// Inactive until every dialog child exists, so the controller's start-up finds its
		// dialogs.
		currency.SetActive(false);
		GameCurrencyController controller = currency.AddComponent<GameCurrencyController>();
		GameObject confirm = Child(currency, "ConfirmIAP");
		confirm.AddComponent<ConfirmIAPDialog>();
		AddChild<UILabel>(confirm, "MessageLabel");
		Child(currency, "IAPDialog").AddComponent<IAPDialog>();
		Child(currency, "Shared");
		Child(currency, "GoldSuccess");
		Child(currency, "OfferWall");
		Child(currency, "Purchases");
		currency.SetActive(true);
		return controller;
	}

	[Fact]
	public void RecruitEarnsXPAndTrainsAStatToTheNextLevel()
	{
		SoldierData soldier = Recruit();
		GameObject screen = BuildTrainingScreen(eSoldierStat.ARMOR);
		// OnSetSoldier goes to the row and to every widget beneath it.
		GameObjectUtils.SendMessageToChildren(screen.transform, "OnSetSoldier", soldier, true);
		GameObject row = screen.transform.GetChild(0).gameObject;

		Assert.Contains(soldier, m_roster.m_soldiers);
		Assert.Equal(0, soldier.GetLevel());
		// A recruit has no XP yet, so nothing can be upgraded.
		Assert.False(soldier.HasAvailableUpgrade());

		// XP from a mission, as the results screen awards it.
		soldier.AwardXP(1000);
		// 1000 XP is exactly the cost of the first level.
		Assert.True(soldier.HasAvailableUpgrade());

		row.SendMessage("OnUpgradeClicked");
		Assert.Equal(eSoldierStat.ARMOR, soldier.GetUpgradingStat());
		// Starting training takes the whole 1000 XP.
		Assert.Equal(0, soldier.GetAvailableXP());
		Assert.False(soldier.HasAvailableUpgrade());

		// A quarter hour is 900 seconds. Stopping 20 seconds short, at 880, leaves level 0 with
		// 880 / 900, about 98%, done.
		PassGameTime(MathUtils.HoursToSeconds(0.25f) - 20.0f);
		Assert.Equal(0, soldier.GetLevel());
		Assert.True(soldier.GetTrainingPercentage() > 0.9f);

		UISlider statBar = row.transform.Find("StatBar").GetComponentInChildren<UISlider>();
		// The bar shows level 0 until training completes.
		Assert.Equal(0.0f, statBar.sliderValue);
		// The last 20 seconds complete the training, so the soldier and the armor stat reach level
		// 1.
		PassGameTime(20.0f);
		Assert.Equal(1, soldier.GetLevel());
		Assert.Equal(1, soldier.GetStatLevel(eSoldierStat.ARMOR));
		// The open screen's bar follows the trained stat, as its level label does.
		Assert.Equal(soldier.GetStat(eSoldierStat.ARMOR).GetNormalisedLevel(), statBar.sliderValue);
		Assert.True(statBar.sliderValue > 0.0f);
		Assert.False(soldier.HasStatSelectedForTraining());
		// Exactly one levelled-up signal, carrying this soldier.
		Assert.Equal(new List<SoldierData> { soldier }, m_signals.m_levelledUp);
	}

	[Fact]
	public void GrenadeBoughtWithEnoughCreditsAndRefusedWithout()
	{
		GameCurrencyController currency = BuildCurrencyController();
		SoldierData soldier = Recruit();

		GameObject widgetObject = new GameObject("GrenadeEquipWidget");
		widgetObject.SetActive(false);
		widgetObject.AddComponent<GrenadeEquipWidget>();
		UILabel ammoLabel = AddChild<UILabel>(widgetObject, "AmmoLabel");
		AddChild<UILabel>(widgetObject, "CostLabel");
		widgetObject.SetActive(true);
		// OnSetSoldier is sent after activation, so the widget shows this soldier's grenades.
		widgetObject.SendMessage("OnSetSoldier", soldier);

		// 100 credits to start with, 60 a grenade.
		Assert.Equal(100, m_player.GetNumCredits());
		widgetObject.SendMessage("OnBuyClicked");
		// 100 - 60 leaves 40 credits, and 1 + 1 makes 2 grenades, which the ammo label shows.
		Assert.Equal(40, m_player.GetNumCredits());
		Assert.Equal(2, soldier.GetNumGrenades());
		Assert.Equal("2", ammoLabel.text);
		// With enough credits, the currency controller stays hidden.
		Assert.False(currency.IsShowing());

		widgetObject.SendMessage("OnBuyClicked");
		// 40 credits are less than the 60 needed: nothing is bought or charged, and the currency
		// controller shows instead.
		Assert.Equal(40, m_player.GetNumCredits());
		Assert.Equal(2, soldier.GetNumGrenades());
		Assert.True(currency.IsShowing());
	}

	[Fact]
	public void SoldierCarriesOnlyGunsItHasBought()
	{
		SoldierData soldier = Recruit();
		Assert.Equal("M4", soldier.GetPrimaryWeapon());

		// The M60 is not owned, so the request is ignored and the M4 stays.
		soldier.SetWeapon("M60", true);
		Assert.Equal("M4", soldier.GetPrimaryWeapon());

		soldier.BuyWeapon("M60");
		soldier.SetWeapon("M60", true);
		Assert.Equal("M60", soldier.GetWeapon(true));
		// Owned equipment is kept in order of purchase: M4 at 0 and M60 at 1.
		Assert.Equal(2, soldier.GetNumOwnedEquipment());
		Assert.Same(m_database.FindEquipment("M60"), soldier.GetOwnedEquipment(1));
	}

	[Fact]
	public void WeaponResearchedFromTheWidgetIsOwnedOnceItsTimeRunsOut()
	{
		Equipment m60 = m_database.FindEquipment("M60");
		Researchable research = m60.GetResearchable();

		GameObject widgetObject = new GameObject("ResearchableWidget");
		widgetObject.SetActive(false);
		ResearchableWidget widget = widgetObject.AddComponent<ResearchableWidget>();
		GameObject researchableState = Child(widgetObject, "ResearchableState");
		AddChild<UILabel>(researchableState, "RPLabel");
		GameObject researchingState = Child(widgetObject, "ResearchingState");
		AddChild<UISlider>(researchingState, "Slider");
		AddChild<UILabel>(researchingState, "LevelETALabel");
		AddChild<UILabel>(AddChild<ZomberriesButton>(researchingState, "ZomberriesButton").gameObject, "Label");
		widgetObject.SetActive(true);
		// Init after activation binds the widget to the M60's research.
		widget.Init(research);

		Assert.False(m60.IsUnlocked());
		Assert.True(m60.IsResearchable());
		Assert.Equal(Researchable.eState.RESEARCHABLE, research.GetState());

		m_player.AwardResearchPoints(150);
		widgetObject.SendMessage("OnResearchClicked");
		// 150 - 100 leaves 50 points.
		Assert.Equal(50, m_player.GetNumResearchPoints());
		Assert.Equal(Researchable.eState.RESEARCHING, research.GetState());
		// The started research is first in the database's active list.
		Assert.Same(research, m_database.GetResearchable(0));
		// A frame lets the widget switch to its researching state.
		Engine.Step();
		Assert.True(researchingState.activeSelf);

		PassGameTime(MathUtils.HoursToSeconds(1.0f));
		Assert.False(m60.IsUnlocked());
		// After one hour, half of the 2-hour research is done.
		Assert.Equal(0.5f, research.GetUpgradeTimePercentage(), 3);

		PassGameTime(MathUtils.HoursToSeconds(1.0f));
		Assert.True(m60.IsUnlocked());
		Assert.True(m_database.IsOwned("M60"));
		Assert.Equal(Researchable.eState.UNLOCKED, research.GetState());
		Assert.Equal(0, m_database.GetNumActiveResearchables());
		// Exactly one researched signal, for the M60.
		Assert.Equal(new List<Equipment> { m60 }, m_signals.m_researched);

		List<Equipment> owned = new List<Equipment>();
		m_database.GetOwnedItems(Equipment.eType.PRIMARY, ref owned);
		// Both primary weapons are owned now, the M4 listed first.
		Assert.Equal(new List<Equipment> { m_database.FindEquipment("M4"), m60 }, owned);
	}

	[Fact]
	public void HelicopterFliesToItsLocationBurningFuel()
	{
		// The two locations are 20 degrees apart in longitude.
		GlobeLocationData outpost = m_globe.FindOrCreateGlobeLocationData(0, "Outpost", eLocale.CITY, new Vector2(0.0f, 0.0f), Vector3.zero);
		GlobeLocationData city = m_globe.FindOrCreateGlobeLocationData(1, "City", eLocale.CITY, new Vector2(20.0f, 0.0f), Vector3.zero);
		HelicopterData helicopter = m_helicopters.CreateHelicopter("ALPHA", outpost.GetID(), outpost.GetCoords(), m_helicopterPrefab,
			m_database.FindEquipment("Littlebird"));

		SoldierData soldier = Recruit();
		soldier.SetOutpost(helicopter.GetOutpostLocationID());
		soldier.AssignToHelicopter(helicopter.GetID());
		Assert.Equal(1, m_roster.GetNumSoldiersOnHelicopter(helicopter.GetID()));
		Assert.True(helicopter.IsAtBase());
		Assert.Equal(1.0f, helicopter.GetFuel());

		// With enough fuel, the helicopter takes the city at once and the soldier counts as on a
		// mission.
		Assert.True(helicopter.SendToLocation(city, out _));
		Assert.Equal(helicopter.GetID(), city.GetHelicopterID());
		Assert.Equal(city.GetID(), helicopter.GetLocationID());
		Assert.True(helicopter.IsOnRouteToMission());
		Assert.True(soldier.IsOnMission());

		// 20 degrees at 40 degrees a game hour.
		PassGameTime(MathUtils.HoursToSeconds(0.25f));
		Assert.True(helicopter.IsOnRouteToMission());
		// Fuel falls 0.1 for every 10 degrees: 0.9 halfway and 0.8 on arrival.
		Assert.Equal(0.9f, helicopter.GetFuel(), 3);

		PassGameTime(MathUtils.HoursToSeconds(0.25f));
		Assert.True(helicopter.IsAtLocation());
		Assert.Equal(0.8f, helicopter.GetFuel(), 3);
		Assert.True(helicopter.IsReadyForGroundMission());
		Assert.Equal(new List<int> { helicopter.GetID() }, m_signals.m_readyForMission);

		// Back home it leaves the city and refuels.
		helicopter.ReturnToBase();
		// Leaving frees the city, shown by -1.
		Assert.Equal(-1, city.GetHelicopterID());
		PassGameTime(MathUtils.HoursToSeconds(0.5f));
		Assert.True(helicopter.IsAtBase());
		Assert.False(soldier.IsOnMission());
		PassGameTime(MathUtils.HoursToSeconds(1.0f));
		// After an hour at base, the fuel reads 0.85.
		Assert.Equal(0.85f, helicopter.GetFuel(), 3);
	}

	[Fact]
	public void RosterAndResearchSavedWithTheProfile()
	{
		SoldierData soldier = Recruit();
		soldier.AwardXP(1500);
		soldier.BuyWeapon("M60");
		// Training SPEED takes 1000 of the 1500 XP, leaving 500.
		soldier.StartTraining(eSoldierStat.SPEED, 1000);
		// 300 of the 900 training seconds pass, leaving 600 to be saved.
		PassGameTime(300.0f);
		m_player.AwardResearchPoints(100);
		Researchable research = m_database.FindEquipment("M60").GetResearchable();
		// The M60 research's 100 points are spent before the research starts.
		m_player.SpendResearchPoints(research);
		research.StartResearch();

		m_profiles.CreateProfile(0, "Alice");
		// The whole tree goes. BuildWorld makes a new one with an empty roster, so what follows
		// can only come from the profile.
		Object.DestroyImmediate(m_root);
		BuildWorld();
		Assert.Empty(m_roster.m_soldiers);

		Assert.True(m_profiles.Load(0));
		// A frame after Load lets the loaded soldier's components start.
		Engine.Step();

		SoldierData loaded = m_roster.FindSoldierByName(soldier.GetName());
		Assert.NotNull(loaded);
		Assert.Equal(500, loaded.GetAvailableXP());
		Assert.True(loaded.IsEquipmentOwned("M60"));
		Assert.Equal(eSoldierStat.SPEED, loaded.GetUpgradingStat());
		Assert.Equal(600.0f, loaded.GetRemainingTrainingTime(), 1);

		research = m_database.FindEquipment("M60").GetResearchable();
		Assert.Equal(Researchable.eState.RESEARCHING, research.GetState());
		// Two game hours finish both the research and the 600 seconds of training left.
		PassGameTime(MathUtils.HoursToSeconds(2.0f));
		Assert.True(m_database.IsOwned("M60"));
		Assert.Equal(1, loaded.GetLevel());
	}

	[Fact]
	public void TrainingFinishedEarlyForZomberriesOnlyWhenPaid()
	{
		SoldierData soldier = Recruit();
		GameObject screen = BuildTrainingScreen(eSoldierStat.MELEE);
		GameObjectUtils.SendMessageToChildren(screen.transform, "OnSetSoldier", soldier, true);

		soldier.AwardXP(1200);
		// 2000 is more than the 1200 available, so training is refused.
		Assert.False(soldier.StartTraining(eSoldierStat.MELEE, 2000));
		screen.transform.GetChild(0).gameObject.SendMessage("OnUpgradeClicked");
		// Training is refused while another stat trains, and the XP stays at 1200 - 1000 = 200.
		Assert.False(soldier.StartTraining(eSoldierStat.ARMOR, 0));
		Assert.Equal(200, soldier.GetAvailableXP());

		// The screen opened again while the stat trains shows the level bar with its button.
		Engine.Step();
		// After a frame the screen is given the soldier again, now in training.
		GameObjectUtils.SendMessageToChildren(screen.transform, "OnSetSoldier", soldier, true);
		Engine.Step();

		// A quarter of a game hour costs one zomberry at the acceleration bar's price.
		Assert.Equal(1, soldier.GetNumZomberriesToFinishTraining());
		ZomberriesButton button = screen.GetComponentInChildren<ZomberriesButton>();
		Assert.Equal("1", button.GetComponentInChildren<UILabel>().text);
		// The player has 0 zomberries, so this click cannot pay and training goes on.
		button.gameObject.SendMessage("OnClick");
		Assert.True(soldier.HasStatSelectedForTraining());

		m_player.AwardZomberries(3, "test");
		button.gameObject.SendMessage("OnClick");
		Assert.False(soldier.HasStatSelectedForTraining());
		Assert.Equal(1, soldier.GetStatLevel(eSoldierStat.MELEE));
		// One zomberry paid from 3 leaves 2.
		Assert.Equal(2, m_player.GetNumZomberries());
	}

	[Fact]
	public void UpgradeTreeOpensStepByStepAndRaisesTheStat()
	{
		Equipment m4 = m_database.FindEquipment("M4");
		Researchable damage1 = m4.transform.Find("UpgradeTree/Damage1").GetComponent<Researchable>();
		Researchable damage2 = damage1.transform.Find("Damage2").GetComponent<Researchable>();
		EquipmentStat damage = m4.transform.Find("Damage").GetComponent<EquipmentStat>();
		ResearchTree15 tree = m4.GetComponentInChildren<ResearchTree15>();

		Assert.Equal(Researchable.eState.LOCKED, damage2.GetState());
		// Damage2 sits locked beneath Damage1 and cannot start.
		Assert.False(damage2.StartResearch());
		Assert.False(tree.IsAnythingAffordable());
		m_player.AwardResearchPoints(50);
		Assert.True(tree.IsAnythingAffordable());
		// With 50 points only Damage1, at 50, is affordable; the M60 needs 100.
		Assert.Equal(1, m_database.GetNumUpgradableAndAffordable());

		Assert.True(damage1.StartResearch());
		// Finishing at once is refused with no zomberries and allowed once 5 are awarded.
		Assert.False(damage1.InstantFinish(true));
		m_player.AwardZomberries(5, "test");
		Assert.True(damage1.InstantFinish(true));

		Assert.Equal(1, damage.GetLevel());
		Assert.Equal(new List<Equipment> { m4 }, m_signals.m_upgraded);
		Assert.Equal(Researchable.eState.RESEARCHABLE, damage2.GetState());
		// Damage2 and the M60 are still to be researched.
		Assert.False(tree.IsFullyUnlocked());
	}

	[Fact]
	public void HelicopterWithoutFuelForTheTripStaysAtBase()
	{
		GlobeLocationData outpost = m_globe.FindOrCreateGlobeLocationData(0, "Outpost", eLocale.CITY, new Vector2(0.0f, 0.0f), Vector3.zero);
		// 150 degrees away: at the 0.01 fuel per degree seen in the flight test, a full tank
		// covers only 100.
		GlobeLocationData farCity = m_globe.FindOrCreateGlobeLocationData(1, "Far", eLocale.CITY, new Vector2(150.0f, 0.0f), Vector3.zero);
		HelicopterData helicopter = m_helicopters.CreateHelicopter("BRAVO", outpost.GetID(), outpost.GetCoords(), m_helicopterPrefab,
			m_database.FindEquipment("Littlebird"));

		bool fuelShort;
		Assert.False(helicopter.SendToLocation(farCity, out fuelShort));
		// The out flag reports the fuel shortfall, the helicopter stays at base, and the far city
		// has no helicopter assigned.
		Assert.True(fuelShort);
		Assert.True(helicopter.IsAtBase());
		Assert.Equal(-1, farCity.GetHelicopterID());
	}

	[Fact]
	public void KilledSoldiersLeaveAndRecruitLevelsFollowTraining()
	{
		SoldierData first = Recruit();
		Assert.Equal(new List<int> { 0 }, m_roster.GetAvailableRecruits());
		Assert.Equal(new List<int> { 1, 2 }, m_roster.GetAvailablePremiumRecruits());

		// Recruit 4 is created and then raised with SetHigherLevelledRecruit.
		SoldierData bought = m_roster.CreateNewSoldier(4, -1);
		bought.SetHigherLevelledRecruit();
		Assert.Equal(4, bought.GetLevel());
		// A recruit bought at level 4 does not raise the highest trained level, which stays 0.
		Assert.Equal(0, m_roster.GetMaxTrainedSoldierLevel());

		// MissionFinished with -1.0f leaves the soldier dead.
		first.MissionFinished(-1.0f);
		Assert.True(first.IsDead());
		m_roster.SoldierKilled(first);
		Assert.Null(m_roster.FindSoldierByName(first.GetName()));
		// Only the bought recruit remains on the roster.
		Assert.Single(m_roster.m_soldiers);
	}
}
