using UnityEngine;

/// <summary>
/// A kind of protection contract, as set up in the inspector: how long a city has to be kept free
/// of infection and what it pays on payday.
/// </summary>
public class GlobeProtectionMissionData : MonoBehaviour
{
	public int m_numCredits = 1;
	public int m_numResearchPoints = 0;
	public int m_numZomberries = 0;
	/// <summary>
	/// Game hours the city has to be kept free of infection.
	/// </summary>
	public float m_protectionHours = 1.0f;

	/// <summary>
	/// The contract at the location has been paid out and ends.
	/// </summary>
	public void MissionFinished( GlobeLocationData location )
	{
		location.FinishProtectionMission();
		GlobeProtectionMissionDataController.Instance().RemoveActiveMission( location );
	}
}
