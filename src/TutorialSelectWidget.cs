/*
 * A click closes all dialogues, loads stage 0 and starts the post-mission story.
 */
using UnityEngine;

internal class TutorialSelectWidget : MonoBehaviour
{
	private void OnClick()
	{
		DialogManager.Instance().CloseAll();
		ExtractionData.Instance().LoadNewStage(0);
		FlowController.Instance().LoadPostMissionStory();
	}
}
