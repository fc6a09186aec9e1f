/*
 * Marks a location's data as a side mission, points its button at this object and switches an
 * "active" display. The display follows the data on profile updates, turns on when a mission is
 * created and turns off when one is cancelled or finished. A click shows a message while a
 * helicopter is already on its way, and otherwise passes the data to the front-end controller.
 */
using UnityEngine;

public class GlobeSideMissionLocation : MonoBehaviour 
{
	private GlobeLocationData m_data = null;
	private GameObject m_activeState = null;

	public void Awake()
	{
		m_activeState = GameObjectUtils.FindChildTransform(transform, "ActiveState").gameObject;
	}

	/// <summary>
	/// Received by SendMessage from GlobeLocation.PostLinkInit; every later handler reads m_data,
	/// so this must come first.
	/// </summary>
	private void OnInit(GlobeLocationData data)
	{
		m_data = data;
		m_data.SetLocationType( GlobeLocationData.eLocationType.SIDE_MISSION );
		
		UIButtonMessage button = gameObject.GetComponentInChildren<UIButtonMessage>();
		if( button != null )
		{
			button.target = gameObject;
		}

		// The active display starts hidden until a profile update or mission event says otherwise.
		GameObjectUtils.SetActiveRecursively( m_activeState, false );
	}

	private void OnProfileUpdated()
	{
		GameObjectUtils.SetActiveRecursively( m_activeState, m_data.IsSideMissionActive() );
	}

	private void OnMissionCreated()
	{
		GameObjectUtils.SetActiveRecursively( m_activeState, true );
	}
	
	private void OnMissionCancelled()
	{
		GameObjectUtils.SetActiveRecursively( m_activeState, false );
	}
	
	private void OnMissionFinished()
	{
		GameObjectUtils.SetActiveRecursively( m_activeState, false );
	}

	private void OnMissionClicked()
	{		
		// Blocks a second dispatch while a helicopter is already heading to this location.
		if(m_data.IsHelicopterOnRoute())
		{
			// Uses the localised text key when the build enables localised strings, and a fixed
			// English line otherwise.
			if(BuildSettings.UseLocalisedStrings())
			{
				DialogManager.Instance().ShowContinue(Localization.instance.Get("TEXT_A_Heli_En_Route"), null);
			}
			else
			{
				DialogManager.Instance().ShowContinue("A Helicopter is already on route", null);
			}
		}
		else
		{
			FrontEndStateController.Instance().OnSideMissionNodeSelected(m_data);
		}
	}
}
