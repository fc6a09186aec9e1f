using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;
using static Game.Tests.TestScene;

/// <summary>
/// Front-end and results widgets: the grenade counter of the squad screens and
/// the XP ticker of the results screen's soldier rows.
/// </summary>
public class WidgetTests
{
	public WidgetTests()
	{
		Engine.Reset();
	}

	/// <summary>A class internal to the game, to be added by name.</summary>
	private static System.Type GameType(string name)
	{
		return typeof(Equipment).Assembly.GetType(name);
	}

	private static void RunUntil(System.Func<bool> done)
	{
		for (int i = 0; i < 600 && !done(); ++i)
		{
			Engine.Step();
		}
	}

	/// <summary>An inactive object the screen's prefab container copies its widgets from.</summary>
	private static GameObject Template(GameObject container, string name)
	{
		GameObject template = Child(container, name);
		template.SetActive(false);
		return template;
	}

	[Fact]
	public void GrenadeCounterStartsFromTheSoldiersGrenades()
	{
		SoldierData soldier = new GameObject("Soldier").AddComponent<SoldierData>();
		soldier.SetNumGrenades(7);

		// The squad screen's grenade row: the counter sends its changes to the row.
		GameObject row = new GameObject("EquipGrenades");
		row.SetActive(false);
		GameObject counter = Child(row, "PlusMinus");
		Child(counter, "MinusButton").AddComponent<BoxCollider>();
		Child(counter, "PlusButton").AddComponent<BoxCollider>();
		UILabel numLabel = Child(counter, "NumLabel").AddComponent<UILabel>();
		PlusMinusWidget plusMinus = counter.AddComponent<PlusMinusWidget>();
		plusMinus.m_target = row;
		plusMinus.m_functionName = "OnNumGrenadesChanged";
		Component grenades = row.AddComponent(GameType("EquipGrenadesWidget"));
		grenades.GetType().GetField("m_settingDefault").SetValue(grenades, false);
		row.SetActive(true);

		row.SendMessage("OnSetSoldier", soldier);
		Assert.Equal("7", numLabel.text);

		// A press of "+" sets the counter, and so the soldier, to one more.
		counter.SendMessage("OnStartAdding");
		counter.SendMessage("OnStopAdding");
		Assert.Equal("8", numLabel.text);
		Assert.Equal(8, soldier.GetNumGrenades());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void WonMissionCreditsEverySoldiersXPAsWarPoints()
	{
		// The data scene, and a repair mission with nothing to repair won by two soldiers.
		GameObject data = new GameObject("ExtractionData15");
		data.SetActive(false);
		data.AddComponent<ExtractionData>();
		PlayerData15 player = Child(data, "PlayerData15").AddComponent<PlayerData15>();
		GameObject mission = Child(data, "CurrentMission");
		mission.AddComponent<CurrentMissionSetup>();
		mission.AddComponent<CurrentMissionResults>();
		data.SetActive(true);
		new GameObject("PlayerPreferences").AddComponent<PlayerPreferences>();
		new GameObject("MusicManager").AddComponent<MusicManager>();
		CurrentMissionResults.Instance().MissionFinished(new RepairResults(0, 0), true);
		CurrentMissionResults.Instance().AddSoldierResult(new GameObject("Soldier1").AddComponent<SoldierData>(), 1.0f, 300, 0);
		CurrentMissionResults.Instance().AddSoldierResult(new GameObject("Soldier2").AddComponent<SoldierData>(), 1.0f, 420, 0);

		// The results scene: the screen and the panels and soldier rows it builds.
		GameObject screen = new GameObject("ResultsScreen15");
		GameObject prefabs = Child(screen, "Prefabs");
		prefabs.AddComponent<ScenePrefabContainer>();
		Template(prefabs, "RepairResultsPanel").AddComponent<RepairResultsPanel>();
		Template(prefabs, "MissionResultMedal").AddComponent<MedalPanel>();
		GameObject soldiers = Template(prefabs, "SoldierResultsPanel");
		soldiers.AddComponent<SoldierResultsPanel>();
		Child(soldiers, "TrainingScreen").AddComponent<ResultsSoldierTrainingScreen>();
		GameObject row = Template(prefabs, "SoldierResultWidget");
		Child(row, "NameLabel").AddComponent<UILabel>();
		Child(row, "XPLabel").AddComponent<UILabel>();
		Child(row, "HealthBar").AddComponent<UISlider>();
		AnimationClip show = new AnimationClip();
		show.name = "Show";
		show.wrapMode = WrapMode.Loop;
		row.AddComponent<Animation>().clip = show;
		row.animation.Play();
		row.AddComponent<SoldierResultWidget>();
		Child(Child(screen, "Panel"), "List").AddComponent<ListWidget>();
		Child(screen, "ContinueButton").AddComponent<BoxCollider>();
		Child(screen, "WarPointsLabel").AddComponent<UILabel>();
		screen.AddComponent<ResultsScreen15>();

		// Each row's looping animation starts its XP ticking (4 seconds) and, once done, lets the next
		// row in: the engine stand-in plays no animation events, so they are sent here.
		for (int i = 0; i < 2; ++i)
		{
			SoldierResultWidget[] rows = null;
			RunUntil(() => (rows = screen.GetComponentsInChildren<SoldierResultWidget>()).Length > i);
			rows[i].StartXPTicking();
			Engine.Run(150);
			rows[i].OnStartNextWidget();
		}
		RunUntil(() => screen.transform.Find("ContinueButton").gameObject.activeSelf);
		Assert.True(screen.transform.Find("ContinueButton").gameObject.activeSelf);

		Assert.Equal(300 + 420, player.GetPoints());
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
