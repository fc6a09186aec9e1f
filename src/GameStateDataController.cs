using UnityEngine;

/// <summary>
/// Controls the starting spawning and state of different scenarios in the game
/// </summary>


public class GameStateDataController : MonoBehaviour
{
	public GameObject[] m_stages;
	private GameObject m_stage;
	
	private int m_currentStage = -1;
	private int m_stageUnlocked = 0;
	
	private static GameStateDataController g_instance = null;
	
	public static GameStateDataController Instance()
	{
		return g_instance;
	}
	void Awake()
	{
		g_instance = this;
	}


	

	private void DestroyCurrentStage() {
		if(m_stage != null) {
			Debug.Log("Destroying Stage " + m_currentStage);
			m_stage.transform.parent = null;	// otherwise child gameobjects will raise messages further
			GameObjectUtils.SetActiveRecursively(m_stage,false);
			Destroy(m_stage);
			m_stage = null;
		}
	}
	
	public void OnResetProfile() {
		m_stageUnlocked = 0;
		m_currentStage = -1;
		DestroyCurrentStage();
		m_stage = null;
	}	

	
	private void OnSaveProfile(SaveProfileUtil profile) {

		profile.SerialiseValue("m_currentStage", ref m_currentStage);
		profile.SerialiseValue("m_stageUnlocked", ref m_stageUnlocked);

		// Children receive SaveToProfile only while a stage exists.
		if(m_stage != null && transform != null) {	
			GameObjectUtils.SendMessageToChildren(transform,"SaveToProfile",profile,true);
		}
	}
	

	private void OnLoadProfile(LoadProfileUtil profile) {

		
		profile.SerialiseValue("m_currentStage", ref m_currentStage);
		profile.SerialiseValue("m_stageUnlocked", ref m_stageUnlocked);
		
		// The stage must exist before LoadFromProfile is sent, so its components can receive it.
		// An index of 0 or -1 builds nothing here.
		if( m_currentStage > 0 && transform != null ){

			CreateStage();
			
			GameObjectUtils.SendMessageToChildren(transform,"LoadFromProfile",profile,true);
		}
	}
	
	
	private void OnStartScenario(){
		CreateStage();
	}
	
	private void OnResetScenario(){
		DestroyCurrentStage();
	}

	void CreateStage() {
		
		Debug.Log("Creating Stage " + m_currentStage);
		
		DestroyCurrentStage();
		
		// m_currentStage must be a valid index into m_stages.
		if(m_stages[m_currentStage] != null) {
			m_stage = Instantiate(m_stages[m_currentStage]) as GameObject;
			m_stage.transform.parent = transform;
			// Keeps the prefab's name instead of the "(Clone)" name Unity gives instances.
			m_stage.name = m_stages[m_currentStage].name;
			GameObjectUtils.SetActiveRecursively(m_stage,true);


			// This runs after activation because GetComponentsInChildren without an argument skips
			// inactive objects.
			MissionSpec[] specs = m_stage.GetComponentsInChildren<MissionSpec>();
			if(MissionSpecController.Instance() != null) {
				MissionSpecController.Instance().OverrideSpecs( specs );
			}
			
		}			
	}
	
	public bool IsTutorial() {
		return m_currentStage == 0;
	}
	public bool IsStageInProgress() {
		return m_currentStage != -1;
	}
	
	public int GetUnlockedStageIndex() {
		return m_stageUnlocked;
	}
	
	
	private void OnScenarioComplete(){
		// Unlocks at most one further stage and never beyond the one just finished plus one.
		// Example: unlocked 3, finished stage 1 gives min(2,4) = 2, so the existing 3 is kept.
		m_stageUnlocked =  Mathf.Max(m_stageUnlocked, Mathf.Min(m_currentStage+1,m_stageUnlocked+1));
		m_currentStage = -1;
	}
	
	private void OnQuitScenario() {
		m_currentStage = -1;
		DestroyCurrentStage();
	}
	
	public void SelectStage(int stageNumber) {

		m_currentStage = stageNumber;
		// The new stage is built later, by OnStartScenario.
		DestroyCurrentStage();		
	}
	
	public int GetCurrentStageIndex() {
		return m_currentStage;
	}
	
	public void DebugUnlockAllStages() {
		m_stageUnlocked = 12345;
	}
	

	private void OnApplyTimeLapse(float dt) {
		if(m_stage != null) {
			// BroadcastMessage reaches the stage and every descendant, and components without the
			// method are ignored.
			m_stage.BroadcastMessage("OnApplyTimeLapse",dt,SendMessageOptions.DontRequireReceiver);	
		}
	}
	
}
