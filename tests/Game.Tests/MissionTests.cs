using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;
using static Game.Tests.TestScene;

/// <summary>
/// Missions: one set up for a location and mode, won and lost missions through the results screen
/// with what each pays and does to the globe, stage specs, hints, the boss level's credits and the
/// old mission map; then the rules of results, reward shares and stage rewards.
/// </summary>
public class MissionTests
{
	public MissionTests()
	{
		Engine.Reset();
	}

	private static WarPointParams MakeWarPointParams(int perObjective)
	{
		GameObject go = new GameObject("WarPointParams");
		go.SetActive(false);
		WarPointParams warPoints = go.AddComponent<WarPointParams>();
		warPoints.m_warPointsPerMissionObjective = perObjective;
		go.SetActive(true);
		return warPoints;
	}

	private static MissionRewards MakeRewards(int credits, int researchPoints, int zomberries, string unlock)
	{
		MissionRewards rewards = new MissionRewards();
		rewards.m_credits = credits;
		rewards.m_researchPoints = researchPoints;
		rewards.m_zomberries = zomberries;
		rewards.m_equipmentUnlock = unlock;
		return rewards;
	}

	/// <summary>The rewards RewardsPanel hands the rewards widget for the results.</summary>
	private static MissionRewards RewardsPaid(MissionRewards missionRewards, ModeResults results)
	{
		return new MissionRewards(missionRewards, results.GetRewardPercentage());
	}

	private static MissionSpec AddSpec(GameObject controller, eMode mode)
	{
		MissionSpec spec = Child(controller, mode + "Spec").AddComponent<MissionSpec>();
		spec.m_mode = mode;
		return spec;
	}

	/// <summary>
	/// The data scene (ExtractionData15) as the game boots it: the signals, the player's data and
	/// the controllers missions use, reset for a new profile once the tweak scene has loaded. The
	/// mission specs: repair, with an enemy from the start and one from progression 0.8, and
	/// extermination.
	/// </summary>
	private static GameObject MakeDataScene()
	{
		Engine.RegisterScene("TweakFilesA", () => new GameObject("TweakFiles").AddComponent<ExtractionData>());

		GameObject data = new GameObject("ExtractionData15");
		data.SetActive(false);
		data.AddComponent<ExtractionData>();
		// DifficultySettings is internal to the game: added by name, with its default curves.
		Child(data, "DifficultySettings").AddComponent(typeof(LevelSpec).Assembly.GetType("DifficultySettings"));
		InGameProgressionData progression = Child(data, "InGameProgressionData").AddComponent<InGameProgressionData>();
		progression.m_startDifficulty = 0.4f;
		Child(data, "WarPointParams").AddComponent<WarPointParams>();
		Child(data, "MetaGameParams").AddComponent<MetaGameParams>();
		Child(data, "ResearchPot").AddComponent<ResearchPot>();
		Child(data, "PlayerData15").AddComponent<PlayerData15>();

		GameObject specs = Child(data, "MissionSpecController");
		MissionSpec repair = AddSpec(specs, eMode.REPAIR);
		repair.m_minNumObjectsToRepair = 2;
		repair.m_maxNumObjectsToRepair = 4;
		repair.m_minNumRooms = 4;
		repair.m_maxNumRooms = 8;
		repair.m_timeBetweenRespawns = 3.0f;
		repair.m_enemies.Add(new MissionSpec.EnemyType { m_enemySpec = Child(specs, "Zombie").AddComponent<EnemySpec>(), m_maxCoverage = 0.3f });
		repair.m_enemies.Add(new MissionSpec.EnemyType { m_enemySpec = Child(specs, "Bull").AddComponent<EnemySpec>(), m_minProgression = 0.8f });
		repair.gameObject.AddComponent<SearchAndRepairModeSpec>();
		AddSpec(specs, eMode.EXTERMINATE);
		specs.AddComponent<MissionSpecController>();

		GameObject mission = Child(data, "CurrentMission");
		mission.AddComponent<LevelSpec>();
		mission.AddComponent<CurrentMissionSetup>();
		mission.AddComponent<CurrentMissionResults>();

		GameObject globe = Child(data, "GlobeData");
		globe.AddComponent<GlobeDataController>();
		globe.AddComponent<OutbreakDataController>().m_outbreakParamsNew = new OutbreakParams();

		data.SetActive(true);
		Engine.Run(2);
		return data;
	}

	private static void RunUntil(System.Func<bool> done, int maxFrames)
	{
		// The number tickers count on the real clock, so each frame lets a little real time pass.
		for (int i = 0; i < maxFrames && !done(); ++i)
		{
			Engine.Step();
			System.Threading.Thread.Sleep(1);
		}
	}

	private static Animation AddAnimation(GameObject go, string clipName, float length)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = clipName;
		clip.length = length;
		Animation animation = go.AddComponent<Animation>();
		animation.clip = clip;
		return animation;
	}

	private static void AddTickerLabel(GameObject parent, string name)
	{
		GameObject label = Child(parent, name);
		label.AddComponent<UILabel>();
		label.AddComponent<UILabelNumberTicker>().m_time = 0.01f;
	}

	private static GameObject Prefab(string name)
	{
		GameObject prefab = new GameObject(name);
		prefab.SetActive(false);
		return prefab;
	}

	/// <summary>
	/// The results scene as the game loads it after an extermination: the screen with its war
	/// points label, and the panels it shows (burn-down meter, medal, rewards, soldiers).
	/// </summary>
	private static ResultsScreen15 MakeResultsScreen()
	{
		new GameObject("PlayerPreferences").AddComponent<PlayerPreferences>();
		new GameObject("MusicManager").AddComponent<MusicManager>();

		GameObject burnDown = Prefab("ExterminateResultsPanel");
		ExterminateResultsPanel meter = burnDown.AddComponent<ExterminateResultsPanel>();
		meter.m_tenticleAnimations = new[] { AddAnimation(Child(burnDown, "Tentacle"), "Burn", 1.0f) };
		meter.m_explodeAnimation = AddAnimation(Child(burnDown, "Pod"), "Death", 0.5f);
		meter.m_burndownParticles = new GameObject[0];
		meter.m_explodeParticles = new GameObject[0];
		meter.m_enableOnDeath = new GameObject[0];
		meter.m_disableOnDeath = new GameObject[0];

		GameObject medal = Prefab("MissionResultMedal");
		MedalPanel medalPanel = medal.AddComponent<MedalPanel>();
		medalPanel.m_failed = Child(medal, "Failed");
		medalPanel.m_silver = Child(medal, "Silver");
		medalPanel.m_gold = Child(medal, "Gold");

		// MissionRewardsWidget is internal to the game: added by name.
		GameObject rewards = Prefab("RewardsPanel");
		rewards.AddComponent(typeof(LevelSpec).Assembly.GetType("MissionRewardsWidget"));
		rewards.AddComponent<RewardsPanel>();
		GameObject rewardsState = Child(rewards, "Rewards");
		foreach (string label in new[] { "PointsLabel", "CreditsLabel", "ResearchLabel", "R2Label" })
		{
			AddTickerLabel(rewardsState, label);
		}
		Child(rewards, "Unlock_Item");

		GameObject soldiers = Prefab("SoldierResultsPanel");
		soldiers.AddComponent<SoldierResultsPanel>();
		Child(soldiers, "ChooseSoldiersFateState");
		Child(soldiers, "TrainingScreen").AddComponent<ResultsSoldierTrainingScreen>();

		GameObject screen = new GameObject("ResultsScreen15");
		Child(screen, "Prefabs").AddComponent<ScenePrefabContainer>().m_prefabs = new[] { burnDown, medal, rewards, soldiers };
		Child(Child(screen, "Panel"), "List").AddComponent<ListWidget>();
		Child(screen, "ContinueButton").AddComponent<BoxCollider>();
		AddTickerLabel(screen, "WarPointsLabel");
		return screen.AddComponent<ResultsScreen15>();
	}

	/// <summary>An infected slum location and an extermination mission sent to it, paying 5 credits, 4 research points and 2 zomberries.</summary>
	private static GlobeLocationData SetUpExtermination()
	{
		MakeDataScene();
		GlobeLocationData location = GlobeDataController.Instance().FindOrCreateGlobeLocationData(4, "Rocinha", eLocale.SLUM, Vector2.zero, Vector3.zero);
		location.Infect();

		CurrentMissionSetup.Instance().Init(4, -1, eLocale.SLUM, eMode.EXTERMINATE, eTimeOfDay.NIGHT,
		                                    MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE),
		                                    location.GetInfectionLevel(), null, MakeRewards(5, 4, 2, string.Empty));
		return location;
	}

	private static bool MedalShown(ResultsScreen15 screen, string medal)
	{
		Transform shown = screen.transform.Find("Panel/MissionResultMedal/" + medal);
		return shown != null && shown.gameObject.activeInHierarchy;
	}

	[Fact]
	public void MissionSetUpForALocationAndModeFillsTheLevelSpec()
	{
		MakeDataScene();
		CurrentMissionSetup setup = CurrentMissionSetup.Instance();

		// As the front end sends a squad to a tower location needing repair.
		setup.SetEnemyProgression(0.2f, 1.0f);
		setup.Init(3, 1, eLocale.SWAMP, eMode.REPAIR, eTimeOfDay.DAY,
		           MissionSpecController.Instance().GetSpecForMode(eMode.REPAIR), 0.5f, null, null);

		LevelSpec level = setup.GetLevelSpec();
		Assert.Equal(eMode.REPAIR, level.m_ModeType);
		Assert.Equal("SwampLevelRepair", level.m_localeName);
		// Infection 0.5 is half way along the progression range and the spec's counts.
		Assert.Equal(0.6f, level.m_progressionLevel, 4);
		Assert.Equal(3, level.m_numObjectsToRepair);
		Assert.Equal(6, level.m_numRooms);
		// The profile's difficulty, through DifficultySettings' curves (their default eases 0 to 1).
		float curve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f)).Evaluate(0.4f);
		Assert.Equal(0.4f, level.m_difficultyScale, 4);
		Assert.Equal(curve, level.m_enemyCoverage, 4);
		Assert.Equal(3.0f * curve, level.m_timeBetweenRespawns, 4);
		// The bull joins only from enemy progression 0.8.
		Assert.Single(level.m_enemies);
		Assert.Equal(0.3f, level.m_enemies[0].m_maxCoverage);

		// The tutorial is built from the extermination spec but stays a tutorial.
		setup.Init(0, 0, eLocale.CITY, eMode.TUTORIAL, eTimeOfDay.NIGHT,
		           MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE), 1.0f, null, null);
		Assert.Equal(eMode.TUTORIAL, level.m_ModeType);
		Assert.Empty(level.m_enemies);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ExterminationWonClearsTheLocationAndPaysTheWholeReward()
	{
		GlobeLocationData location = SetUpExtermination();
		PlayerData15 player = PlayerData15.Instance();
		int credits = player.GetNumCredits();
		int zomberries = player.GetNumZomberries();

		// Every pod destroyed and the squad extracted, as ExterminateMode reports it.
		float infection = CurrentMissionSetup.Instance().GetInfectionLevel();
		CurrentMissionResults.Instance().MissionFinished(new ExterminationResults(infection, 0.0f * infection), true);
		Assert.True(CurrentMissionResults.Instance().IsSuccess());

		ResultsScreen15 screen = MakeResultsScreen();
		RunUntil(() => MedalShown(screen, "Gold"), 600);
		Assert.True(MedalShown(screen, "Gold"));
		// Each tenth of infection cleared is a mission objective's war points.
		Assert.Equal(Mathf.RoundToInt(infection / 0.1f * 100), player.GetPoints());

		RunUntil(() => screen.transform.Find("ContinueButton").gameObject.activeSelf, 1200);
		Assert.Equal(credits + 5, player.GetNumCredits());
		Assert.Equal(4, player.GetNumResearchPoints());
		Assert.Equal(zomberries + 2, player.GetNumZomberries());

		// Continue: the results reach the globe and the mission is over.
		CurrentMissionResults.Instance().ApplyResults();
		Assert.False(location.IsInfected());
		Assert.Equal(0.0f, location.GetInfectionLevel());
		Assert.Equal(-1.0f, CurrentMissionSetup.Instance().GetInfectionLevel());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void ExterminationLostLeavesTheInfectionAndPaysNoReward()
	{
		GlobeLocationData location = SetUpExtermination();
		PlayerData15 player = PlayerData15.Instance();
		int credits = player.GetNumCredits();
		int zomberries = player.GetNumZomberries();

		// Four pods in ten destroyed, then the squad was wiped out.
		float infection = CurrentMissionSetup.Instance().GetInfectionLevel();
		CurrentMissionResults.Instance().MissionFinished(new ExterminationResults(infection, 0.6f * infection), false);
		Assert.False(CurrentMissionResults.Instance().IsSuccess());

		ResultsScreen15 screen = MakeResultsScreen();
		RunUntil(() => MedalShown(screen, "Failed"), 600);
		Assert.True(MedalShown(screen, "Failed"));
		// The pods destroyed still count for war points.
		Assert.Equal(Mathf.RoundToInt(0.4f * infection / 0.1f * 100), player.GetPoints());

		RunUntil(() => screen.transform.Find("ContinueButton").gameObject.activeSelf, 1200);
		Assert.Equal(credits, player.GetNumCredits());
		Assert.Equal(0, player.GetNumResearchPoints());
		Assert.Equal(zomberries, player.GetNumZomberries());

		CurrentMissionResults.Instance().ApplyResults();
		Assert.True(location.IsInfected());
		Assert.Equal(infection, location.GetInfectionLevel());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void StageSpecsOverrideTheControllersWhileTheStagePlays()
	{
		GameObject data = MakeDataScene();
		MissionSpec ownExterminate = MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE);

		// A stage prefab with its own extermination spec.
		GameObject stagePrefab = new GameObject("Stage1");
		stagePrefab.SetActive(false);
		AddSpec(stagePrefab, eMode.EXTERMINATE).m_maxNumPods = 40;
		GameObject stages = Child(data, "GameStateData");
		stages.SetActive(false);
		GameStateDataController state = stages.AddComponent<GameStateDataController>();
		state.m_stages = new[] { null, stagePrefab };
		stages.SetActive(true);

		state.SelectStage(1);
		stages.SendMessage("OnStartScenario");
		MissionSpec stageSpec = MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE);
		Assert.NotSame(ownExterminate, stageSpec);
		Assert.Equal(40, stageSpec.m_maxNumPods);
		// Modes the stage has no spec for keep the controller's.
		Assert.Equal(eMode.REPAIR, MissionSpecController.Instance().GetSpecForMode(eMode.REPAIR).m_mode);

		stages.SendMessage("OnQuitScenario");
		Engine.Step();
		Assert.Same(ownExterminate, MissionSpecController.Instance().GetSpecForMode(eMode.EXTERMINATE));
	}

	[Fact]
	public void FinishingAStageUnlocksTheNextAndAReplayLocksNoneAgain()
	{
		GameStateDataController state = new GameObject("GameStateData").AddComponent<GameStateDataController>();
		state.SelectStage(1);
		state.SendMessage("OnScenarioComplete");
		state.SelectStage(1);
		state.SendMessage("OnScenarioComplete");
		Assert.Equal(2, state.GetUnlockedStageIndex());

		state.SelectStage(0);
		state.SendMessage("OnScenarioComplete");
		Assert.Equal(2, state.GetUnlockedStageIndex());
		Assert.False(state.IsStageInProgress());
	}

	[Fact]
	public void HintsComeOnTheHintBarOneAtATimeWhileEnabled()
	{
		// The HUD's hint bar: a label with its ticker and the pop-up animation.
		GameObject bar = new GameObject("HintBar");
		AnimationClip popUp = new AnimationClip();
		popUp.name = "SmallPopUpAnim";
		popUp.length = 0.25f;
		bar.AddComponent<Animation>().AddClip(popUp, popUp.name);
		GameObject label = new GameObject("Label");
		label.transform.parent = bar.transform;
		label.AddComponent<UILabel>();
		UILabelTicker ticker = label.AddComponent<UILabelTicker>();
		bar.AddComponent<HintBar>();
		Engine.Step();
		Assert.False(HintBar.Instance().IsShowingMessage());

		GameObject squad = new GameObject("LocalSoldierController");
		squad.SetActive(false);
		Hints hints = squad.AddComponent<Hints>();
		hints.m_hints = new[] { "Tap an enemy to shoot", "Drag to move the squad" };
		hints.m_timeBetweenHints = 2.0f;
		hints.m_hintBarTime = 1.0f;
		squad.SetActive(true);

		Engine.Run(50);
		Assert.False(HintBar.Instance().IsShowingMessage());
		Engine.Run(20);
		Assert.True(HintBar.Instance().IsShowingMessage());
		Assert.Equal("Tap an enemy to shoot", ticker.GetText());

		// Disabled (as BossMode does) the second hint never comes.
		hints.enabled = false;
		Engine.Run(150);
		Assert.False(HintBar.Instance().IsShowingMessage());
		Assert.Equal("Tap an enemy to shoot", ticker.GetText());

		hints.enabled = true;
		Engine.Run(70);
		Assert.Equal("Drag to move the squad", ticker.GetText());
	}

	[Fact]
	public void EndCreditsRollOnceThePlayerWalksIntoTheOffice()
	{
		GameObject office = new GameObject("Office");
		office.SetActive(false);
		office.AddComponent<BoxCollider>().isTrigger = true;
		CreditsManager credits = office.AddComponent<CreditsManager>();
		credits.m_credits = Child(office, "Credits");
		credits.m_rollTime = 2.0f;
		office.SetActive(true);
		Assert.False(credits.m_credits.activeSelf);

		// The physics engine reports who comes in: an enemy does not start the credits.
		office.SendMessage("OnTriggerEnter", new GameObject("Zombie").AddComponent<BoxCollider>());
		Engine.Run(90);
		Assert.False(credits.IsFinished());
		Assert.False(credits.m_credits.activeSelf);

		GameObject player = new GameObject("Player");
		player.AddComponent<LocalPlayer>();
		office.SendMessage("OnTriggerEnter", player.AddComponent<BoxCollider>());
		Engine.Run(30);
		Assert.True(credits.m_credits.activeSelf);
		// Half way through the roll, half way up.
		Assert.InRange(credits.m_credits.transform.localPosition.y, -50.0f, 50.0f);
		Assert.False(credits.IsFinished());

		Engine.Run(31);
		Assert.True(credits.IsFinished());
		Assert.False(credits.m_credits.activeSelf);
	}

	[Fact]
	public void MissionMapNodesEachShowOneMissionOnceTheControllerIsReady()
	{
		string[] blips = { "Rescue", "Escort", "Repair", "Exterminate", "Reinforcement" };

		// As MissionMap builds the map: a node with a blip for each mission, then the controller.
		GameObject map = new GameObject("MissionMap");
		List<MissionMapNode> nodes = new List<MissionMapNode>();
		for (int n = 0; n < 4; ++n)
		{
			GameObject nodeGO = new GameObject("Unselected");
			nodeGO.transform.parent = map.transform;
			MissionMapNode node = nodeGO.AddComponent<MissionMapNode>();
			node.m_xpLevel = n;
			node.m_locale = eLocaleOld.SWAMP;
			foreach (string blip in blips)
			{
				new GameObject(blip).transform.parent = nodeGO.transform;
			}
			nodes.Add(node);
		}
		map.AddComponent<MissionMapNodeController>();

		Assert.False(MissionMapNodeController.Instance().IsReady());
		Engine.Step();
		Assert.True(MissionMapNodeController.Instance().IsReady());

		foreach (MissionMapNode node in nodes)
		{
			int shown = 0;
			foreach (string blip in blips)
			{
				if (node.transform.Find(blip).gameObject.activeSelf)
				{
					++shown;
				}
			}
			Assert.Equal(1, shown);
		}
	}

	[Fact]
	public void RepairMissionWonWithEveryInstallationRepairedEarnsGoldAndTheWholeReward()
	{
		MakeWarPointParams(120);
		ModeResults results = new RepairResults(3, 3);

		Assert.Equal(eModeResult.GOLD, results.GetResult(false));
		Assert.Equal(eModeResult.GOLD, results.GetResult(true));

		MissionRewards paid = RewardsPaid(MakeRewards(5, 4, 2, "GunTurretL2Tower"), results);
		Assert.Equal(5, paid.m_credits);
		Assert.Equal(4, paid.m_researchPoints);
		Assert.Equal(2, paid.m_zomberries);
		Assert.Equal("GunTurretL2Tower", paid.m_equipmentUnlock);

		// Each repaired installation is a mission objective's war points on the repair panel.
		Assert.Equal(120, ((RepairResults)results).GetWarPointsPerRepaired());
		List<string> panels = new List<string>();
		results.GetPanelsList(ref panels);
		Assert.Equal(new[] { "RepairResultsPanel" }, panels);
	}

	[Fact]
	public void RescueMissionLostWithNobodySavedFailsAndPaysNothing()
	{
		ModeResults results = new RescueResults(0, 3);

		Assert.Equal(eModeResult.FAILED, results.GetResult(false));
		Assert.Equal(0.0f, results.GetRewardPercentage());

		MissionRewards paid = RewardsPaid(MakeRewards(5, 4, 2, string.Empty), results);
		Assert.False(paid.HasRewards());
		Assert.Equal(0, paid.m_credits + paid.m_researchPoints + paid.m_zomberries);
	}

	[Fact]
	public void PartOfTheObjectiveEarnsSilverAndItsShareButNoUnlock()
	{
		ModeResults results = new RescueResults(2, 3);

		Assert.Equal(eModeResult.SILVER, results.GetResult(false));
		// An unlock mission gives its equipment only for the whole objective.
		Assert.Equal(eModeResult.FAILED, results.GetResult(true));

		MissionRewards paid = RewardsPaid(MakeRewards(6, 3, 1, string.Empty), results);
		Assert.Equal(4, paid.m_credits);
		Assert.Equal(2, paid.m_researchPoints);
		Assert.Equal(1, paid.m_zomberries);

		// A third saved is below silver: failed, nothing paid.
		ModeResults tooFew = new RescueResults(1, 3);
		Assert.Equal(eModeResult.FAILED, tooFew.GetResult(false));
		Assert.Equal(0, RewardsPaid(MakeRewards(6, 3, 1, string.Empty), tooFew).m_credits);
	}

	[Fact]
	public void MissionWithoutAnythingToSaveOrRepairCountsAsComplete()
	{
		Assert.Equal(eModeResult.GOLD, new RescueResults(0, 0).GetResult(true));
		Assert.Equal(1.0f, new RepairResults(0, 0).GetRewardPercentage());
	}

	[Fact]
	public void StageRewardsPayForTheShareOfCitiesAndPeopleSaved()
	{
		GameObject stage = new GameObject("Stage");
		stage.SetActive(false);
		StageRewards rewards = stage.AddComponent<StageRewards>();
		rewards.m_pointsForAllCities = 1000;
		rewards.m_shareOfPointsForAllCities = 0.5f;
		rewards.m_pointsForAllPopulation = 2000;
		rewards.m_shareOfPointsForAllPopulation = 0.0f;
		stage.SetActive(true);

		// Half the cities: half of 1000 plus half of the 400 points held.
		Assert.Equal(600, rewards.GetPointsForCities(5.0f / 10.0f, 400));
		Assert.Equal(1500, rewards.GetPointsForPopulation(0.75f, 400));
		// A stage without cities gives 0/0, which pays nothing.
		Assert.Equal(0, rewards.GetPointsForCities(0.0f / 0.0f, 400));
	}
}
