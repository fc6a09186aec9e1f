using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;
using static Game.Tests.TestScene;

/// <summary>
/// The front end's screens under FrontEndStateController, with the data scene beneath
/// ExtractionData: doomsday coming while the front end is up, an outpost's aircraft list and its
/// helicopter on the globe, the outpost screen sending its helicopter to locations chosen on the
/// globe, the upgrade screen showing the selected gun, help opened with none of it in view, and
/// the scrollable selector's pinch zoom.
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
	/// end reads, with the equipment in the database, reset for a new profile once the (here empty)
	/// tweak scene has loaded; then a stage past the tutorial is selected.
	/// </summary>
	private void BuildDataScene(params Equipment[] equipment)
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
		m_data.AddComponent<ProfileManager>();
		AddChild<R2Settings>(m_data, "R2Settings");
		AddChild<AnalyticsTracker>(m_data, "AnalyticsTracker");
		AddChild<GPSController>(m_data, "GPSController");
		GameObject player = Child(m_data, "PlayerData");
		player.AddComponent<PlayerData15>();
		player.AddComponent<PettyData>();
		player.AddComponent<SpecialOfferData>();
		GameObject database = Child(m_data, "EquipmentDatabase");
		foreach (Equipment item in equipment)
		{
			item.transform.parent = database.transform;
		}
		database.AddComponent<EquipmentDatabase>();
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
	/// Equipment whose data prefab the game copies: an outpost tower, or a helicopter (of that model,
	/// owned unless it costs research) with the default tank (1, burning 0.01 a degree of the globe).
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

	private static Equipment BuildHelicopterEquipment(string model = "Chinook", int cost = 0, int researchPointCost = 0)
	{
		GameObject prefab = new GameObject(model + "Data");
		prefab.AddComponent<HelicopterData>().m_modelName = model;
		Equipment equipment = new GameObject(model).AddComponent<Equipment>();
		equipment.m_type = Equipment.eType.HELICOPTER;
		equipment.m_cost = cost;
		equipment.m_researchPointCost = researchPointCost;
		equipment.gameObject.AddComponent<HelicopterEquipment>().m_helicopterDataPrefab = prefab;
		return equipment;
	}

	/// <summary>
	/// An outpost built at the base, location 0 at long 0, lat 0.
	/// </summary>
	private static GlobeOutPostTowerData BuildOutpost()
	{
		GlobeDataController.Instance().FindOrCreateGlobeLocationData(0, "Base", eLocale.CITY, new Vector2(0.0f, 0.0f), Vector3.zero);
		TowerLocationDataController.Instance().FindOrCreateGlobeTowerLocationData(0);
		return TowerLocationDataController.Instance().InstantBuildTower(0, BuildOutpostEquipment()).GetComponent<GlobeOutPostTowerData>();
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

	/// <summary>
	/// The front end opening on the mission screen that takes the globe's taps (with its title and
	/// outbreak button, the globe's camera controller, the music and the purchase check), the other
	/// screens bare, and the dialogs; five frames run, so that the opening's purchase check with the
	/// billing stand-in (which answers a frame later each time) ends within the test.
	/// </summary>
	private static GameObject BuildMissionScreen(params string[] screenNames)
	{
		new GameObject("MusicManager").AddComponent<MusicManager>();
		new GameObject("Purchases").AddComponent<Purchases>();
		GameObject globeController = new GameObject("GlobeController");
		AddChild<Camera>(globeController, "GlobeCamera");
		Child(globeController, "Grid");
		globeController.AddComponent<GlobeController>();
		GameObject frontEnd = BuildFrontEnd(screenNames);
		GameObject mission = frontEnd.transform.Find("MissionScreen").gameObject;
		AddChild<UILabel>(mission, "MissionLabel");
		Child(mission, "OutbreakButton");
		mission.AddComponent<MissionScreen>();
		BuildDialogs();
		Engine.Run(5);
		return frontEnd;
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
	public void HelpDialog_NoHelpIsOnScreen_NothingShowsAndTheGameClockRunsOn()
	{
		BuildDataScene();
		BuildFrontEnd("MissionScreen");
		BuildDialogs();
		new GameObject("Camera").AddComponent<Camera>();
		new GameObject("HelpPopup").AddComponent<HelpPopup>().transform.position = new Vector3(1000.0f, 0.0f, 10.0f);
		Engine.Step();

		DialogManager.Instance().ShowHelpDialog();

		Assert.False(HelpManager.Instance().IsOpen());
		Assert.True(FETimeManager.Instance().enabled);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ScrollableSelector_PinchWithEitherFinger_ZoomFollowsTheGapBetweenThem()
	{
		GameObject selectorObject = new GameObject("Selector");
		selectorObject.SetActive(false);
		selectorObject.transform.localScale = new Vector3(10.0f, 1.0f, 10.0f);
		selectorObject.AddComponent<BoxCollider>();
		GameObject model = new GameObject("Model");
		GameObject mesh = Child(model, "Mesh");
		mesh.AddComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, new Vector3(10.0f, 0.0f, 10.0f));
		mesh.AddComponent<MeshRenderer>();
		FrontEndScrollableSelector selector = selectorObject.AddComponent<FrontEndScrollableSelector>();
		selector.m_scrollableModel = model;
		selectorObject.SetActive(true);
		Engine.Step();

		selector.BeginTouch(0, Vector3.zero);
		selector.BeginTouch(1, new Vector3(1.0f, 0.0f, 0.0f));
		selector.UpdateTouch(1, new Vector3(1.002f, 0.0f, 0.0f));
		Assert.Equal(1.2f, model.transform.localScale.x, 3);
		selector.UpdateTouch(0, new Vector3(-0.001f, 0.0f, 0.0f));
		Assert.Equal(1.3f, model.transform.localScale.x, 3);
	}

	[Fact]
	public void OutpostScreen_LocationsChosenOnTheGlobe_TheHelicopterIsSentAndRefuelledForTheFarOne()
	{
		BuildDataScene();
		GlobeOutPostTowerData outpost = BuildOutpost();
		GlobeDataController globe = GlobeDataController.Instance();
		GlobeLocationData farm = globe.FindOrCreateGlobeLocationData(1, "Farm", eLocale.CITY, new Vector2(50.0f, 0.0f), Vector3.zero);
		GlobeLocationData town = globe.FindOrCreateGlobeLocationData(2, "Town", eLocale.CITY, new Vector2(110.0f, 0.0f), Vector3.zero);
		town.Infect();
		HelicopterData helicopter = outpost.CreateHelicopter(BuildHelicopterEquipment());

		// The globe, and the route lines on it, drawn only once shown.
		new GameObject("Globe").AddComponent<Globe>();
		GameObject lines = new GameObject("HelicopterLines");
		lines.SetActive(false);
		HelicopterLineRenderer lineRenderer = lines.AddComponent<HelicopterLineRenderer>();
		lineRenderer.m_outpostMaterialPrefab = lineRenderer.m_destinationMaterialPrefab = new Material((Shader)null);
		lineRenderer.enabled = false;
		lines.SetActive(true);
		MeshRenderer destinationLine = lines.transform.Find("Destination").GetComponent<MeshRenderer>();

		GameObject frontEnd = BuildFrontEnd("MissionScreen", "OutPostControlScreen");
		frontEnd.transform.Find("OutPostControlScreen").gameObject.AddComponent<OutPostControlScreen>();
		FillHelicopterFuelDialog refuel = BuildDialogs();
		Engine.Step();

		// The outpost's node tapped on the mission screen.
		FrontEndStateController.Instance().SetSelectedLocation(0);
		FrontEndStateController.Instance().PushScreen("OutPostControlScreen");
		Assert.False(destinationLine.enabled);

		FrontEndStateController.Instance().SendCurrentScreenMessage("OnLocationNodeSelected", farm);
		Assert.True(helicopter.IsOnRouteToMission());
		Assert.Equal(1, helicopter.GetLocationID());
		Assert.True(destinationLine.enabled);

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

		// Back to the mission screen: the route lines go.
		Assert.True(destinationLine.enabled);
		FrontEndStateController.Instance().PopScreen();
		Assert.False(destinationLine.enabled);
		Assert.False(lines.transform.Find("Outpost").GetComponent<MeshRenderer>().enabled);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void HelicopterScreen_ListsTheAircraft_AnOwnedOneIsBoughtFromItsRow()
	{
		BuildDataScene(BuildHelicopterEquipment("Littlebird", 500, 10), BuildHelicopterEquipment("Chinook", 100, 0));
		GlobeOutPostTowerData outpost = BuildOutpost();

		// A row as its prefab holds it, and the screen's list of rows.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);
		GameObject row = Child(prefabs, "HelicopterRow");
		AddChild<UILabel>(row, "NameLabel");
		AddChild<UILabel>(row, "CostLabel");
		Child(row, "BuyButton");
		Child(row, "Locked");
		Child(row, "Unlocked");
		AddChild<UILabel>(Child(row, "Premium"), "PriceLabel");
		GameObject stats = Child(row, "Stats");
		AddChild<UILabel>(stats, "CapacityLabel");
		foreach (string slider in new string[] { "MaxFirepowerSlider", "CurrentFirepowerSlider", "FuelSlider", "MaxFuelSlider", "Speed" })
		{
			AddChild<UISlider>(stats, slider);
		}
		stats.AddComponent<HelicopterStatsWidget>();
		row.AddComponent<HelicopterSelectListItem>();

		GameObject screen = BuildMissionScreen("MissionScreen", "HelicopterSelectScreen", "SquadSelectScreen").transform.Find("HelicopterSelectScreen").gameObject;
		screen.AddComponent<HelicopterSelectScreen>();
		GameObject grid = Child(screen, "Grid");
		grid.AddComponent<SRUIGrid>();
		grid.AddComponent<HelicopterSelectList>().m_helicopterItem = row;

		FrontEndStateController.Instance().OnOutpostNodeSelected(GlobeDataController.Instance().GetLocationData(0));
		Engine.Step();
		Assert.True(FrontEndStateController.Instance().IsAtScreen("HelicopterSelectScreen"));
		HelicopterSelectListItem[] rows = grid.GetComponentsInChildren<HelicopterSelectListItem>();
		Assert.Equal(2, rows.Length);
		Transform chinook = System.Array.Find(rows, r => r.transform.Find("NameLabel").GetComponent<UILabel>().text == "Chinook").transform;
		Transform littlebird = System.Array.Find(rows, r => r.transform.Find("NameLabel").GetComponent<UILabel>().text == "Littlebird").transform;
		Assert.Equal(0.0f, chinook.localPosition.x);
		Assert.True(chinook.Find("BuyButton").gameObject.activeSelf);
		Assert.False(chinook.Find("Locked").gameObject.activeSelf);
		Assert.Equal(200.0f, littlebird.localPosition.x);
		Assert.False(littlebird.Find("BuyButton").gameObject.activeSelf);
		Assert.True(littlebird.Find("Locked").gameObject.activeSelf);

		int credits = PlayerData15.Instance().GetNumCredits();
		chinook.SendMessage("OnBuyClicked");
		Assert.Equal("Chinook", outpost.GetHelicopter().GetEquipmentID());
		Assert.Equal(credits - 100, PlayerData15.Instance().GetNumCredits());
		Assert.True(FrontEndStateController.Instance().IsAtScreen("SquadSelectScreen"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Globe_ABoughtHelicopterShowsOnIt_ATapOpensItsOutpost_ANewProfileTakesItAway()
	{
		Equipment chinook = BuildHelicopterEquipment();
		BuildDataScene(chinook);
		GlobeOutPostTowerData outpost = BuildOutpost();

		// The globe's scene with the helicopters on it, and the helicopter's model.
		GameObject globe = new GameObject("Globe");
		globe.AddComponent<Globe>();
		AddChild<GlobeHelicopterRenderer>(globe, "Helicopters");
		GameObject model = new GameObject("Chinook");
		model.SetActive(false);
		HelicopterMapObject modelObject = model.AddComponent<HelicopterMapObject>();
		modelObject.m_animatedChild = AddChild<Animation>(model, "Model");
		modelObject.m_chopperSound = AddChild<GlobeAudioClip>(model, "ChopperSound");
		model.AddComponent<BoxCollider>();
		Engine.RegisterPrefab("Frontend15/HelicopterModels/Chinook", model);
		BuildMissionScreen("MissionScreen", "OutPostControlScreen");

		HelicopterData helicopter = outpost.CreateHelicopter(chinook);
		Engine.Step();
		HelicopterMapObject mapObject = globe.GetComponentInChildren<HelicopterMapObject>();
		Assert.Equal(Globe.Instance().GetPosition(helicopter.GetCurrentCoords()), mapObject.transform.position);

		mapObject.SendMessage("OnHelicopterClicked");
		Assert.True(FrontEndStateController.Instance().IsAtScreen("OutPostControlScreen"));
		Assert.Equal(0, FrontEndStateController.Instance().GetSelectedLocation());

		// A new profile clears the helicopters, with no signal.
		HelicopterDataController.Instance().SendMessage("OnResetProfile");
		Engine.Run(2);
		Assert.Null(globe.GetComponentInChildren<HelicopterMapObject>());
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
