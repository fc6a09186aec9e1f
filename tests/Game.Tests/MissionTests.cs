using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// Missions judged after play: the medal and reward share each mode's results give, the rewards
/// the results screen pays from them, the war points of a finished stage, and the old mission
/// map's nodes.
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
}
