/*
 * When a results screen sends OnShow, shows the medal object that matches the current mission
 * result. After m_displayTime seconds, it hides the whole panel.
 */
using UnityEngine;
using System.Collections;

public class MedalPanel : MonoBehaviour
{
	public GameObject m_failed;
	public GameObject m_silver;
	public GameObject m_gold;

	public float m_displayTime = 3f;
	
	private void Awake()
	{
		// All medal objects start hidden, so nothing shows before UpdateMedal picks one.
		GameObjectUtils.SetActiveRecursively(m_failed,false);
		GameObjectUtils.SetActiveRecursively(m_silver,false);
		GameObjectUtils.SetActiveRecursively(m_gold,false);
	}

	private void OnShow(ResultsScreen15 resultsScreen)
	{
		StartCoroutine(UpdateMedal(resultsScreen));
	}

	private IEnumerator UpdateMedal(ResultsScreen15 resultsScreen)
	{
		// The result depends on whether this is an unlock mission. Only FAILED, SILVER or GOLD
		// turns an object on; any other value leaves all three hidden.
		eModeResult result = CurrentMissionResults.Instance().m_modeResults.GetResult(CurrentMissionSetup.Instance().IsUnlockMission());

		GameObjectUtils.SetActiveRecursively(m_failed,result == eModeResult.FAILED);
		GameObjectUtils.SetActiveRecursively(m_silver,result == eModeResult.SILVER);
		GameObjectUtils.SetActiveRecursively(m_gold,result == eModeResult.GOLD);

		yield return new WaitForSeconds(m_displayTime);

		GameObjectUtils.SetActiveRecursively(gameObject,false);
	}
}
