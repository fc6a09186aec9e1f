/*
 * A stage button that refreshes each time it is enabled. A stage is unlocked when its number is at
 * or below the unlocked stage index, and marketing builds unlock every stage. A click loads the
 * stage, resets the intro screen and opens m_startScreen.
 */
using UnityEngine;

internal class StageSelectWidget : MonoBehaviour
{
	public int m_stageNumber;

	public string m_startScreen = "StageIntroScreen";

	private void OnEnable()
	{
		GameObject lockedState = GameObjectUtils.FindChildGameObject(base.transform, "LockedState");
		GameObject unlockedState = GameObjectUtils.FindChildGameObject(base.transform, "UnlockedState");
		// For example, with an unlocked index of 2, stages 0–2 can be clicked and stage 3 stays
		// locked.
		bool active = m_stageNumber <= GameStateDataController.Instance().GetUnlockedStageIndex();
		active |= BuildSettings.IsMarketingBuild();
		GameObjectUtils.SetActiveRecursively(lockedState, !active);
		GameObjectUtils.SetActiveRecursively(unlockedState, active);
		// Turning off the collider on locked stages is what stops them receiving clicks.
		base.collider.enabled = active;
	}

	private void OnClick()
	{
		DialogManager.Instance().CloseAll();
		ExtractionData.Instance().LoadNewStage(m_stageNumber);
		StageIntroScreen stageIntroScreen = FrontEndStateController.Instance().FindScreen("StageIntroScreen").GetComponent<StageIntroScreen>();
		// Clearing the shown flag makes the intro briefing play again for the newly loaded stage.
		stageIntroScreen.Reset();
		FrontEndStateController.Instance().TransitionToNewScreen(m_startScreen);
	}
}
