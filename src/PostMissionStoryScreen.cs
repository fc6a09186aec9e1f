/*
 * On start, marks the tutorial as played and switches to front-end music. Escape or the skip
 * button then starts the meta-game tutorial and loads the front end.
 */
using UnityEngine;

public class PostMissionStoryScreen : MonoBehaviour
{
	private void Start()
	{
		PettyData.Instance().m_playedThroughTutorial = true;
		MusicManager.Instance().OnEnteredFrontEnd();
	}
	
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{	
			Finished();
		}
	}

	private void OnSkipClicked()
	{
		Finished();
	}

	public void Finished()
	{
		GameStateDataController.Instance().BroadcastMessage("OnStartMetaGameTutorial");
		FlowController.Instance().LoadFrontEnd( );
	}
}
