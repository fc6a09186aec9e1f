using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;
using static Game.Tests.TestScene;

/// <summary>
/// The core helpers through the game's classes that lean on them: a dialog answered and calling
/// back, pausing through TimeScaleController, the loading screen's fades, the music's states, and the
/// rules of the scrollable list and the hierarchy and maths helpers.
/// </summary>
public class CoreHelpersTests
{
	public CoreHelpersTests()
	{
		// Clears the static world, so objects, time and time scale left by another test can't
		// change this one.
		Engine.Reset();
	}

	/// <summary>Records the messages it gets, for the message helpers.</summary>
	private class MessageRecorder : MonoBehaviour
	{
		public List<string> m_received = new List<string>();

		void OnProfileUpdated()
		{
			m_received.Add("OnProfileUpdated");
		}
	}

	private static TimeScaleController MakeTimeScaleController()
	{
		return new GameObject("TimeScaleController").AddComponent<TimeScaleController>();
	}

	[Fact]
	public void YesNoDialog_OpenedAndAnsweredYes_CallsBackAndCloses()
	{
		GameObject dialogObject = new GameObject("YesNo");
		// The label sits at Panel/MessageLabel, and the test expects the dialog to put its message
		// there, so the dialog must find the label under that path.
		UILabel messageLabel = Child(Child(dialogObject, "Panel"), "MessageLabel").AddComponent<UILabel>();
		YesNoDialog dialog = dialogObject.AddComponent<YesNoDialog>();
		List<bool> answers = new List<bool>();

		// Activates the whole tree so the nested label is active before the dialog opens; the last
		// assert checks that closing switched it off again.
		GameObjectUtils.SetActiveRecursively(dialogObject, true);
		// answers.Add is the callback, so each answer the dialog reports is appended in order.
		dialog.Init("Quit the campaign?", "Yes", "No", -1.0f, answers.Add);
		Engine.Step();
		dialogObject.SendMessage("OnYesClicked");

		Assert.Equal("Quit the campaign?", messageLabel.text);
		Assert.Equal(new List<bool> { true }, answers);
		Assert.False(dialogObject.activeSelf);
		Assert.False(messageLabel.gameObject.activeSelf);
	}

	[Fact]
	public void ConfirmSpendGoldDialog_StopsTimeUntilAnswered()
	{
		TimeScaleController controller = MakeTimeScaleController();
		ConfirmSpendGoldDialog dialog = new GameObject("ConfirmSpendGold").AddComponent<ConfirmSpendGoldDialog>();
		bool? confirmed = null;
		Engine.Step();

		dialog.Init(answer => confirmed = answer);
		// Records the time just after the dialog asks for the pause; five frames later Time.time
		// must not have moved from this value.
		float pausedAt = Time.time;
		Engine.Run(5);

		Assert.Equal(0.0f, Time.timeScale);
		Assert.Equal(pausedAt, Time.time);

		dialog.gameObject.SendMessage("OnNoClicked");
		Engine.Run(5);

		// confirmed is a bool?, so Assert.False passes only if the callback ran with false, not if
		// it never ran and left null.
		Assert.False(confirmed);
		Assert.Equal(1.0f, Time.timeScale);
		Assert.True(Time.time > pausedAt);
	}

	[Fact]
	public void TimeScaleController_TimeRunsAgainOnlyWhenEveryRequesterHasLetGo()
	{
		TimeScaleController controller = MakeTimeScaleController();
		GameObject pauseMenu = new GameObject("PauseMenu");
		GameObject tutorial = new GameObject("Tutorial");

		controller.AddPauseRequest(pauseMenu, 0.0f);
		controller.AddPauseRequest(tutorial, 0.5f);
		controller.AddPauseRequest(tutorial, 0.0f);
		controller.RemovePauseRequest(tutorial);
		Assert.Equal(0.0f, Time.timeScale);

		controller.RemovePauseRequest(pauseMenu);
		Assert.Equal(1.0f, Time.timeScale);

		// float.Epsilon is the smallest positive float, yet it still counts as a request until
		// RemoveAllPauseRequests clears everything.
		controller.AddPauseRequest(pauseMenu, float.Epsilon);
		controller.AddPauseRequest(tutorial, 0.0f);
		controller.RemoveAllPauseRequests();
		Assert.Equal(1.0f, Time.timeScale);
	}

	[Fact]
	public void LoadingScreen_CallsBackOnceFadedIn_AndFadesOutWhilePaused()
	{
		LoadingScreen15 screen = new GameObject("LoadingScreen").AddComponent<LoadingScreen15>();
		GameObject cover = Child(screen.gameObject, "Cover");
		// With four fade frames, the callback hasn't run after three frames but has run exactly
		// once after five.
		screen.m_fadeFrames = 4;
		int ready = 0;

		screen.Show(() => ready++);
		Engine.Run(3);
		Assert.Equal(0, ready);
		Assert.False(screen.IsFinishedFading());
		Assert.True(cover.activeSelf);

		Engine.Run(2);
		Assert.Equal(1, ready);
		Assert.True(screen.IsFinishedFading());

		// Time is stopped before Hide, yet the fade-out finishes in four frames, so the fade
		// counts frames rather than scaled time; ready staying at 1 shows Hide does not call
		// Show's callback again.
		Time.timeScale = 0.0f;
		screen.Hide();
		Assert.False(screen.IsFinishedFading());
		Engine.Run(4);

		Assert.True(screen.IsFinishedFading());
		Assert.False(cover.activeSelf);
		Assert.Equal(1, ready);
	}

	[Fact]
	public void MusicManager_DropOffFadesIntoTheInGameMusic()
	{
		MusicManager music = new GameObject("MusicManager").AddComponent<MusicManager>();
		// A short crossfade keeps the real-time wait below brief.
		music.m_crossFadeTime = 0.05f;

		music.OnEnteredFrontEnd();
		Assert.False(music.IsInGame());
		Assert.False(music.IsTransitioning());

		music.OnHelicopterDropOff();
		Assert.True(music.IsInGame());
		Assert.True(music.IsTransitioning());

		// The loop sleeps between frames, so the crossfade is given real time; the five-second
		// deadline turns a stuck transition into a failed assert instead of a hang.
		DateTime giveUp = DateTime.UtcNow.AddSeconds(5);
		while (music.IsTransitioning() && DateTime.UtcNow < giveUp)
		{
			System.Threading.Thread.Sleep(10);
			Engine.Step();
		}
		Assert.False(music.IsTransitioning());

		music.OnExtractionCalled();
		Assert.False(music.IsInGame());
	}

	[Fact]
	public void ScrollableList_LaysItemsOutTopDown_AndScrollsNoFurtherThanTheLastItem()
	{
		UIScrollableList list = new GameObject("RegionList").AddComponent<UIScrollableList>();
		list.m_itemHeight = 50.0f;
		list.m_visibleHeight = 120.0f;
		Transform[] items = new Transform[4];
		for (int i = 0; i < items.Length; ++i)
		{
			items[i] = Child(list.gameObject, "Region" + i).transform;
		}
		Engine.Step();
		// With 50-unit rows, the four items sit at y = 0, -50, -100 and -150 after one frame.
		Assert.Equal(new[] { 0.0f, -50.0f, -100.0f, -150.0f }, Array.ConvertAll(items, t => t.localPosition.y));

		// The content is 4 × 50 = 200 high and 120 is visible, so scrolling stops at 80 however
		// far the drag goes, here 500.
		list.OnDrag(new Vector2(0.0f, 500.0f));
		Assert.Equal(80.0f, items[0].localPosition.y);

		list.ResetOffset();
		Assert.Equal(0.0f, items[0].localPosition.y);
	}
}
