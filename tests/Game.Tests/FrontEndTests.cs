using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;
using static Game.Tests.TestScene;

/// <summary>
/// The front end's screens under FrontEndStateController, with the data scene beneath
/// ExtractionData: doomsday coming while the front end is up, the outpost screen sending its
/// helicopter to locations chosen on the globe, and the upgrade screen showing the selected gun.
/// </summary>
public class FrontEndTests
{
	private GameObject m_data;

	public FrontEndTests()
	{
		Engine.Reset();
	}

	/// <summary>
	/// The data scene: ExtractionData (which registers the signals) and the data objects the front
	/// end reads, reset for a new profile once the (here empty) tweak scene has loaded; then a stage
	/// past the tutorial is selected.
	/// </summary>
	private void BuildDataScene()
	{
		Engine.RegisterScene("TweakFilesA", () => new GameObject("TweakFiles").AddComponent<ExtractionData>());

		m_data = new GameObject("ExtractionData");
		m_data.SetActive(false);
		m_data.AddComponent<ExtractionData>();
		AddChild<TimeData>(m_data, "TimeData");
		AddChild<R2TimeSync>(m_data, "R2TimeSync");
		AddChild<TimeScaleController>(m_data, "TimeScaleController");
		AddChild<GameStateDataController>(m_data, "GameStateDataController");
		AddChild<InGameProgressionData>(m_data, "InGameProgressionData");
		GameObject player = Child(m_data, "PlayerData");
		player.AddComponent<PlayerData15>();
		player.AddComponent<SpecialOfferData>();
		AddChild<ZomberryParams>(m_data, "ZomberryParams");
		AddChild<HelicopterDataController>(m_data, "HelicopterDataController");
		GameObject globeData = Child(m_data, "GlobeDataController");
		globeData.AddComponent<GlobeDataController>();
		globeData.AddComponent<OutbreakDataController>().m_outbreakParamsNew = new OutbreakParams();
		AddChild<TowerLocationDataController>(m_data, "TowerLocationDataController");
		m_data.SetActive(true);
		Engine.Run(3);

		GameStateDataController.Instance().SelectStage(1);
	}

	/// <summary>
	/// Equipment whose data prefab the game copies: an outpost tower, or a helicopter with the
	/// default tank (1, burning 0.01 a degree of the globe).
	/// </summary>
	private static Equipment BuildOutpostEquipment()
	{
		GameObject prefab = new GameObject("OutpostTowerData");
		prefab.AddComponent<GlobeTowerData>();
		prefab.AddComponent<GlobeOutPostTowerData>();
		Equipment equipment = new GameObject("Outpost").AddComponent<Equipment>();
		equipment.gameObject.AddComponent<TowerEquipment>().m_towerDataPrefab = prefab;
		return equipment;
	}

	private static Equipment BuildHelicopterEquipment()
	{
		GameObject prefab = new GameObject("ChinookData");
		prefab.AddComponent<HelicopterData>();
		Equipment equipment = new GameObject("Chinook").AddComponent<Equipment>();
		equipment.gameObject.AddComponent<HelicopterEquipment>().m_helicopterDataPrefab = prefab;
		return equipment;
	}

	/// <summary>
	/// The front end scene's controller and its screens, each a FrontEndScreen object named for the
	/// screen, active until the controller starts.
	/// </summary>
	private static GameObject BuildFrontEnd(params string[] screenNames)
	{
		GameObject frontEnd = new GameObject("FrontEnd");
		frontEnd.SetActive(false);
		frontEnd.AddComponent<FrontEndStateController>();
		foreach (string screenName in screenNames)
		{
			AddChild<FrontEndScreen>(frontEnd, screenName);
		}
		frontEnd.SetActive(true);
		return frontEnd;
	}

	/// <summary>
	/// The front end's dialogs as DialogManager finds them, with the help overlay and the game
	/// clock it pauses, the pause button it shows, and the currency controller that takes the
	/// zomberries.
	/// </summary>
	private static FillHelicopterFuelDialog BuildDialogs()
	{
		new GameObject("FETimeManager").AddComponent<FETimeManager>();

		GameObject help = new GameObject("HelpManager");
		help.SetActive(false);
		help.AddComponent<UIPanel>();
		help.AddComponent<HelpManager>();
		AddChild<BoxCollider>(help, "Collision");
		AddChild<LineRenderer>(help, "Line");
		help.SetActive(true);

		GameObject dialogs = new GameObject("DialogManager");
		dialogs.SetActive(false);
		dialogs.AddComponent<DialogManager>();
		AddChild<YesNoDialog>(dialogs, "YesNo");
		AddChild<UILabel>(AddChild<FillSpeedUpBarDialog>(dialogs, "FillSpeedUp").gameObject, "ZomberriesLabel");
		FillHelicopterFuelDialog refuel = AddChild<FillHelicopterFuelDialog>(dialogs, "Refuel");
		AddChild<UILabel>(refuel.gameObject, "ZomberriesLabel");
		AddChild<UILabel>(AddChild<ContinueDialog>(dialogs, "Continue").gameObject, "MessageLabel");
		Child(AddChild<OptionsDialog>(dialogs, "Options").gameObject, "OptionButtonPrefab");
		AddChild<ProtectMissionSuccessDialog>(dialogs, "ProtectMissionSuccess");
		AddChild<UILabel>(AddChild<ProtectionMissionDetailsDialog>(dialogs, "ProtectionMissionDetails").gameObject, "TimeLabel");
		GameObject sideMission = AddChild<SideMissionDetailsDialog>(dialogs, "SideMissionDetails").gameObject;
		Child(sideMission, "CanAcceptState");
		Child(sideMission, "ViewOnlyState");
		AddChild<UILabel>(sideMission, "TimeLabel");
		foreach (string name in new string[] { "Character", "CharacterSmall" })
		{
			GameObject character = AddChild<CharacterDialog>(dialogs, name).gameObject;
			AddChild<UILabel>(character, "MessageLabel");
			Child(character, "ContinueButton");
			AddChild<UILabel>(Child(character, "GotoButton"), "Label");
		}
		AddChild<PauseDialog>(dialogs, "Pause");
		AddChild<HelicopterAssignDialog>(dialogs, "HelicopterAssign");
		AddChild<GroundReportDialog>(dialogs, "GroundReport");
		AddChild<UILabel>(AddChild<ConfirmQuitDialog>(dialogs, "ConfirmQuit").gameObject, "MessageLabel");
		Child(dialogs, "Shared");
		dialogs.SetActive(true);
		new GameObject("OverlayPauseButton").AddComponent<OverlayPauseButton>();

		GameObject currency = new GameObject("GameCurrency");
		currency.SetActive(false);
		currency.AddComponent<GameCurrencyController>();
		AddChild<UILabel>(AddChild<ConfirmIAPDialog>(currency, "ConfirmIAP").gameObject, "MessageLabel");
		AddChild<IAPDialog>(currency, "IAPDialog");
		Child(currency, "Shared");
		Child(currency, "GoldSuccess");
		Child(currency, "OfferWall");
		Child(currency, "Purchases");
		currency.SetActive(true);
		return refuel;
	}

	[Fact]
	public void Doomsday_StageTimeRunsOutOnTheMissionScreen_TheDoomsdayScreenOpens()
	{
		BuildDataScene();
		BuildFrontEnd("MissionScreen", "DoomsdayScreen");
		Engine.Step();
		Assert.True(FrontEndStateController.Instance().IsAtScreen("MissionScreen"));

		// The stage's 24 game hours pass.
		GameObjectUtils.SendMessageToChildren(m_data.transform, "OnApplyTimeLapse", MathUtils.HoursToSeconds(24.0f), false);

		Assert.True(FrontEndStateController.Instance().IsAtScreen("DoomsdayScreen"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void OutpostScreen_LocationsChosenOnTheGlobe_TheHelicopterIsSentAndRefuelledForTheFarOne()
	{
		BuildDataScene();
		GlobeDataController globe = GlobeDataController.Instance();
		globe.FindOrCreateGlobeLocationData(0, "Base", eLocale.CITY, new Vector2(0.0f, 0.0f), Vector3.zero);
		GlobeLocationData farm = globe.FindOrCreateGlobeLocationData(1, "Farm", eLocale.CITY, new Vector2(50.0f, 0.0f), Vector3.zero);
		GlobeLocationData town = globe.FindOrCreateGlobeLocationData(2, "Town", eLocale.CITY, new Vector2(110.0f, 0.0f), Vector3.zero);
		town.Infect();
		TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(0);
		GlobeTowerData tower = TowerLocationDataController.Instance().InstantBuildTower(0, BuildOutpostEquipment());
		HelicopterData helicopter = tower.GetComponent<GlobeOutPostTowerData>().CreateHelicopter(BuildHelicopterEquipment());

		GameObject frontEnd = BuildFrontEnd("MissionScreen", "OutPostControlScreen");
		frontEnd.transform.Find("OutPostControlScreen").gameObject.AddComponent<OutPostControlScreen>();
		FillHelicopterFuelDialog refuel = BuildDialogs();
		Engine.Step();

		// The outpost's node tapped on the mission screen.
		FrontEndStateController.Instance().SetSelectedLocation(0);
		FrontEndStateController.Instance().PushScreen("OutPostControlScreen");

		FrontEndStateController.Instance().SendCurrentScreenMessage("OnLocationNodeSelected", farm);
		Assert.True(helicopter.IsOnRouteToMission());
		Assert.Equal(1, helicopter.GetLocationID());

		// Game time as FETimeManager sends it: fifty degrees flown burn half the tank, and the town
		// is sixty degrees on.
		for (int i = 0; i < 360; ++i)
		{
			GameObjectUtils.SendMessageToChildren(m_data.transform, "OnApplyTimeLapse", 20.0f, false);
		}
		Assert.True(helicopter.IsAtLocation());

		FrontEndStateController.Instance().OnInfectedNodeSelected(town);
		Assert.Equal(1, helicopter.GetLocationID());
		Assert.True(refuel.gameObject.activeInHierarchy);

		refuel.SendMessage("OnYesClicked");
		Assert.True(helicopter.IsOnRouteToMission());
		Assert.Equal(2, helicopter.GetLocationID());

		// Twenty degrees on, with 0.8 left, a city 95 degrees back is out of reach; but while it
		// flies no location can take it, so no refuel is offered.
		GlobeLocationData city = globe.FindOrCreateGlobeLocationData(3, "City", eLocale.CITY, new Vector2(-25.0f, 0.0f), Vector3.zero);
		for (int i = 0; i < 90; ++i)
		{
			GameObjectUtils.SendMessageToChildren(m_data.transform, "OnApplyTimeLapse", 20.0f, false);
		}
		Assert.Equal(0.8f, helicopter.GetFuel(), 3);
		Assert.False(refuel.gameObject.activeInHierarchy);
		FrontEndStateController.Instance().OnInfectedNodeSelected(city);
		Assert.False(refuel.gameObject.activeInHierarchy);
		Assert.Equal(2, helicopter.GetLocationID());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void UpgradeScreen_ShowsTheSelectedGunsNameAndStatLevel()
	{
		// A gun whose damage starts at level 1, with three upgrades in its tree.
		Equipment gun = new GameObject("M4").AddComponent<Equipment>();
		GameObject damage = Child(gun.gameObject, "Damage");
		damage.AddComponent<EquipmentStat>().m_startLevel = 1;
		GameObject tree = Child(gun.gameObject, "UpgradeTree");
		for (int i = 0; i < 3; ++i)
		{
			Child(tree, "Damage" + i).AddComponent<Researchable>().m_itemToResearch = damage;
		}

		// The screen: its gun info panel with a damage bar, and the tree widget with its node prefab.
		BuildDataScene();
		GameObject screen = BuildFrontEnd("MissionScreen", "UpgradeTreeScreen").transform.Find("UpgradeTreeScreen").gameObject;
		screen.SetActive(false);
		GameObject gunInfo = Child(Child(screen, "GunInfo"), "GunStats");
		UILabel nameLabel = AddChild<UILabel>(gunInfo, "GunNameLabel");
		AddChild<StatBarWidget>(gunInfo, "DamageBar");
		UISlider slider = AddChild<UISlider>(gunInfo.transform.Find("DamageBar").gameObject, "Slider");
		gunInfo.AddComponent<GunStatsWidget>();
		GameObject node = new GameObject("UpgradeNode");
		node.SetActive(false);
		Child(node, "EquipmentIcon");
		node.AddComponent<UpgradeTreeNodeWidget>();
		AddChild<UpgradeTreeWidget>(screen, "UpgradeTree").m_nodeWidget = node;
		screen.AddComponent<UpgradeTreeScreen>();
		screen.SetActive(true);
		Engine.Step();

		FrontEndStateController.Instance().SetSelectedEquipment(gun);
		FrontEndStateController.Instance().PushScreen("UpgradeTreeScreen");
		Engine.Step();
		Assert.Equal("M4", nameLabel.text);
		Assert.Equal(1.0f / 4.0f, slider.sliderValue);
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
