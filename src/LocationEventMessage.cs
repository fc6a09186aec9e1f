using UnityEngine;

/// <summary>
/// Something that happened at a location, queued by FENarrativeDirector until the mission screen
/// has room to tell the player. Shown, it opens the character dialog with a link that turns the
/// globe to the location and, for a mission, opens its briefing there.
/// </summary>
public class LocationEventMessage
{
	public enum eEventType
	{
		OUTBREAK_WARNING = 0,
		SIDE_MISSION,
		PROTECTION_MISSION,
		HELICOPTER_ARRIVED
	}

	private eEventType m_eventType;
	private GlobeLocationData m_location;

	public LocationEventMessage( eEventType eventType, GlobeLocationData location )
	{
		m_eventType = eventType;
		m_location = location;
	}

	public void Show()
	{
		string locationName = m_location.GetLocationName();
		string message;
		bool localised = BuildSettings.UseLocalisedStrings();

		switch( m_eventType )
		{
		case eEventType.OUTBREAK_WARNING:
			message = localised ? string.Format( Localization.instance.Get( "TEXT_Virus_Sighted" ), locationName )
			                    : "Virus sighted in " + locationName + ".";
			break;

		case eEventType.SIDE_MISSION:
			message = localised ? string.Format( Localization.instance.Get( "TEXT_Contract_Available" ), locationName )
			                    : "Contract in " + locationName + ".";
			break;

		case eEventType.PROTECTION_MISSION:
			message = localised ? string.Format( Localization.instance.Get( "TEXT_Strategic_Uninfected" ), locationName )
			                    : "Strategic Location " + locationName + ". Keep uninfected.";
			break;

		default:
			message = "Our squad has arrived at " + locationName + ".";
			break;
		}

		string gotoText = localised ? Localization.instance.Get( "TEXT_Action_View" ) : "View";
		DialogManager.Instance().ShowCharacterGoto( message, gotoText, GoToLocation, true, 0.0f );
	}

	private void GoToLocation()
	{
		GlobeController.Instance().SetTarget( m_location.GetCoords(), 0.1f );

		if( m_eventType == eEventType.SIDE_MISSION || m_eventType == eEventType.PROTECTION_MISSION )
		{
			FENarrativeDirector.Instance().ShowMissionBreif( m_location );
		}
	}
}
