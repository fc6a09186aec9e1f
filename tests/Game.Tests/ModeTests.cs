using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;
using static Game.Tests.TestScene;

/// <summary>
/// The mission modes, each added as LevelBootup15 adds it once the level, the squad and the HUD are
/// in place, with the ospreys registered as the prefabs the modes load: an extermination played
/// from the landing to the results, and a rescue failed.
/// </summary>
public class ModeTests
{
	public ModeTests()
	{
		Engine.Reset();
	}

	/// <summary>
	/// The data the mission reads (as ExtractionData15 holds it, kept across scene loads), the flow
	/// and the music; the current mission at infection 0.5 with one soldier.
	/// </summary>
	private static void MakeData()
	{
		new GameObject("FlowController").AddComponent<FlowController>();
		new GameObject("MusicManager").AddComponent<MusicManager>();

		GameObject data = new GameObject("ExtractionData");
		data.SetActive(false);
		data.AddComponent<ExtractionData>();
		data.AddComponent<ProfileManager>();
		Child(data, "R2Settings").AddComponent<R2Settings>();
		Child(data, "AnalyticsTracker").AddComponent<AnalyticsTracker>();
		Child(data, "GPSController").AddComponent<GPSController>();
		Child(data, "GLExtManager").AddComponent<GLExtManager>();
		Child(data, "AtlasSwitcher").AddComponent<AtlasSwitcher>().m_atlases = new AtlasSwitcher.AtlasConfiguration[0];
		Child(data, "PlayerData").AddComponent<PlayerData15>();
		Child(data, "GameStateDataController").AddComponent<GameStateDataController>();
		Child(data, "WarPointParams").AddComponent<WarPointParams>().m_warPointsPerMissionObjective = 100;
		Child(data, "Soldier").AddComponent<SoldierData>();
		GameObject mission = Child(data, "CurrentMission");
		mission.AddComponent<LevelSpec>();
		CurrentMissionSetup setup = mission.AddComponent<CurrentMissionSetup>();
		mission.AddComponent<CurrentMissionResults>();
		data.SetActive(true);

		setup.SetInfectionLevel(0.5f);
		setup.AddSoldier(data.GetComponentInChildren<SoldierData>());
	}

	/// <summary>
	/// The ospreys as the project's prefabs hold them: the landing one drops the squad off, the outro
	/// one lands (its landing animation) and picks the squad up.
	/// </summary>
	private static void RegisterOspreys()
	{
		GameObject landing = new GameObject("LandingOsprey");
		landing.SetActive(false);
		landing.AddComponent<OspreyDropOff>().m_landingTime = 1.0f;
		Engine.RegisterPrefab("IntroOutro/LandingOsprey", landing);

		GameObject outro = new GameObject("OutroOsprey");
		outro.SetActive(false);
		AnimationClip clip = new AnimationClip();
		clip.name = "Outro_Landing";
		clip.length = 6.0f;
		outro.AddComponent<Animation>().clip = clip;
		outro.AddComponent<OspreyPickup>();
		Engine.RegisterPrefab("IntroOutro/OutroOsprey", outro);
	}

	/// <summary>
	/// The level as LevelCreator leaves it: the world grid with the player spawn block, which holds
	/// the spawn point and the extraction area; and the cameras and score LevelBootup15 adds.
	/// </summary>
	private static ExtractionArea MakeLevel()
	{
		new GameObject("PlayerScore").AddComponent<PlayerScore>();
		new GameObject("InGameCamera", typeof(Camera), typeof(InGameCamera));
		new GameObject("HUDCamera", typeof(Camera), typeof(HUDCamera));
		GameObject grid = new GameObject("WorldGrid");
		GameObject spawnBlock = Child(grid, "PlayerSpawnBlock");
		grid.AddComponent<WorldGrid>().m_playerSpawnBlocks.Add(spawnBlock.AddComponent<WorldGridBlock>());
		Child(spawnBlock, "PlayerSpawnPoint").AddComponent<PlayerSpawnPoint>();
		return Child(spawnBlock, "ExtractionArea").AddComponent<ExtractionArea>();
	}

	/// <summary>The squad of one soldier at the spawn point, as LevelBootup15 creates it.</summary>
	private static LocalSoldierController MakeSquad()
	{
		GameObject squadGO = new GameObject("LocalPlayerController");
		squadGO.SetActive(false);
		squadGO.AddComponent<SelectedTargetRotaryList>();
		LocalSoldierController squad = squadGO.AddComponent<LocalSoldierController>();
		squadGO.SetActive(true);

		GameObject soldier = Child(squadGO, "PlayerSoldier");
		soldier.AddComponent<Health>();
		soldier.AddComponent<BoxCollider>();
		soldier.AddComponent<LocalGrenadeLauncher>();
		LocalPlayer player = soldier.AddComponent<LocalPlayer>();
		player.SetData(CurrentMissionSetup.Instance().GetSoldier(0));
		squad.AddSoldier(player);
		squad.SetLeader(0);
		return squad;
	}

	/// <summary>The parts of HUD15 the modes use: the message lines, the objective, the compass and the extraction button.</summary>
	private static GameObject MakeHud()
	{
		GameObject hud = new GameObject("HUD15");
		hud.SetActive(false);
		GameObject objective = Child(hud, "Objective");
		Child(objective, "PrimaryLabel").AddComponent<UILabel>();
		foreach (string icon in new[] { "RescueIcon", "EscortIcon", "RepairIcon", "ZomPodIcon", "ReInforcementIcon", "TutorialIcon" })
		{
			Child(objective, icon);
		}
		objective.AddComponent<ObjectiveWidget>();
		GameObject messages = Child(hud, "MessageManager2d");
		foreach (string line in new[] { "PrimaryMessage", "SecondaryMessage", "TertiaryMessage" })
		{
			Child(messages, line).AddComponent<UILabel>();
		}
		messages.AddComponent<MessageManager2d>();
		GameObject compass = Child(hud, "Compass");
		Child(compass, "Marker");
		compass.AddComponent<CompassWidget>();
		GameObject extraction = Child(hud, "Extraction");
		UIButtonMessage button = Child(extraction, "ExtractionButton").AddComponent<UIButtonMessage>();
		button.target = extraction;
		button.functionName = "OnExtractionClicked";
		extraction.AddComponent<ExtractionWidget>();
		hud.SetActive(true);
		return hud;
	}

	private static void RunUntil(System.Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !done(); ++i)
		{
			Engine.Step();
		}
	}

	[Fact]
	public void ExterminationPlaysFromTheLandingToTheResults()
	{
		MakeData();
		RegisterOspreys();
		ExtractionArea area = MakeLevel();
		Health[] pods = new Health[2];
		for (int i = 0; i < pods.Length; ++i)
		{
			GameObject pod = new GameObject("ZomPod");
			pod.transform.position = new Vector3(10.0f * i, 0.0f, 20.0f);
			pods[i] = pod.AddComponent<Health>();
			pod.AddComponent<ZomPod>();
		}
		new GameObject("ZomPodController").AddComponent<ZomPodController>();
		LocalSoldierController squad = MakeSquad();
		new GameObject("LevelBootup").AddComponent<ExterminateMode>();
		GameObject hud = MakeHud();

		// The osprey lands the squad; the pods are destroyed as the squad's guns destroy them.
		RunUntil(() => GameState.Instance().HasStarted(), 60);
		Assert.True(GameState.Instance().HasStarted());
		foreach (Health pod in pods)
		{
			pod.Damage(squad.GetSoldier(0).gameObject, 2.0f, true);
		}
		Engine.Step();
		Assert.Equal(0, ZomPodController.Instance().GetNumZomPodsRemaining());

		// Back at the extraction area, the player calls the osprey with the button the HUD shows there.
		area.SendMessage("OnTriggerEnter", squad.GetSoldier(0).GetComponent<Collider>());
		GameObject button = hud.transform.Find("Extraction/ExtractionButton").gameObject;
		RunUntil(() => button.activeSelf, 900);
		button.SendMessage("OnClick");

		// The osprey lands and takes the squad; a while after take-off the results screen loads with
		// the whole infection cleared.
		RunUntil(() => Application.loadedLevelName == "ResultsScreen15", 900);
		Assert.Equal("ResultsScreen15", Application.loadedLevelName);
		Assert.Equal(FlowController.eState.RESULTS, FlowController.Instance().GetState());
		CurrentMissionResults results = CurrentMissionResults.Instance();
		Assert.True(results.IsSuccess());
		Assert.Equal(eModeResult.GOLD, results.m_modeResults.GetResult(false));
		Assert.Equal(0.0f, ((ExterminationResults)results.m_modeResults).m_endPercentage);
		Assert.Equal(1, results.GetNumSoldiers());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void RescueFailsWhenTheSquadIsKilled()
	{
		MakeData();
		CurrentMissionSetup.Instance().GetLevelSpec().m_numCivilians = 1;
		RegisterOspreys();
		MakeLevel();
		GameObject civilians = new GameObject("CivilianController");
		GameObject scientist = Child(civilians, "Scientist");
		scientist.transform.position = new Vector3(100.0f, 0.0f, 100.0f);
		scientist.AddComponent<Rigidbody>();
		scientist.AddComponent<Health>();
		scientist.AddComponent<CharacterSteering>();
		scientist.AddComponent<CharacterFollowObject>();
		scientist.AddComponent<Civilian>();
		civilians.AddComponent<CivilianController>();
		LocalSoldierController squad = MakeSquad();
		new GameObject("LevelBootup").AddComponent<SearchAndRescueMode>();
		MakeHud();

		// Landed, the squad is killed before reaching the scientist; a few seconds later the
		// mission is over.
		RunUntil(() => GameState.Instance().HasStarted(), 60);
		Assert.True(GameState.Instance().HasStarted());
		squad.GetSoldierHealth(0).Damage(null, 2.0f, false);
		RunUntil(() => Application.loadedLevelName == "ResultsScreen15", 300);

		Assert.Equal("ResultsScreen15", Application.loadedLevelName);
		CurrentMissionResults results = CurrentMissionResults.Instance();
		Assert.False(results.IsSuccess());
		RescueResults rescue = (RescueResults)results.m_modeResults;
		Assert.Equal(0, rescue.m_numSaved);
		Assert.Equal(1, rescue.m_numCivilians);
		Assert.Equal(eModeResult.FAILED, rescue.GetResult(false));
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
