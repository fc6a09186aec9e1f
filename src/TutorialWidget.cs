/*
 * Spawns one tutorial prefab at a time and pauses the game while it shows. Each Clicked handler
 * first closes any current tutorial, then instantiates its prefab and adds a zero time-scale pause
 * request under the new instance. CloseTutorial removes that request and destroys the instance.
 * HUDPanelController uses IsShowingTutorial and CloseTutorial to handle Escape.
 */
using UnityEngine;

class TutorialWidget : MonoBehaviour
{
	/// <summary>
	/// Set in the inspector; each handler instantiates its own prefab.
	/// </summary>
	public GameObject m_grenadesPrefab = null;
	public GameObject m_meleePrefab = null;
	public GameObject m_movementPrefab = null;
	public GameObject m_targetingPrefab = null;
	public GameObject m_movingTargetingPrefab = null;
	private GameObject m_currentTutorial = null;

	public bool IsShowingTutorial()
	{
		return m_currentTutorial != null;
	}

	public void CloseTutorial()
	{
		if (m_currentTutorial != null)
		{
            // Removed before the reference is cleared, because the instance itself is the object
            // passed with the pause request.
            TimeScaleController.Instance().RemovePauseRequest( m_currentTutorial );
			Destroy( m_currentTutorial );
			m_currentTutorial = null;
		}
	}


    public void OnGrenadesClicked()
	{
		// Opening a tutorial while one is showing closes the previous one first.
		CloseTutorial();
		m_currentTutorial = Instantiate( m_grenadesPrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0f );
	}

	public void OnMeleeClicked()
	{
		CloseTutorial();
		m_currentTutorial = Instantiate( m_meleePrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0f );
	}

	public void OnMovementClicked()
	{
		CloseTutorial();
		m_currentTutorial = Instantiate( m_movementPrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0f );
	}

	public void OnTargetingClicked()
	{
		CloseTutorial();
		m_currentTutorial = Instantiate( m_targetingPrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0f );
	}

	public void OnMovingTargetingClicked()
	{
		CloseTutorial();
		m_currentTutorial = Instantiate( m_movingTargetingPrefab ) as GameObject;
        TimeScaleController.Instance().AddPauseRequest( m_currentTutorial, 0f );
	}
}
