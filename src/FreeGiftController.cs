using UnityEngine;

/// <summary>
/// Hands out random zomberry rewards when a soldier levels up or research points are spent. With
/// constant values on, every event asks the pot for a reward. Otherwise each event counts down a
/// spend counter; the counter is refilled from m_numSpendsForFreeZomberry in turn, and from a
/// random value once the table runs out. The index and the counter are saved with the profile.
/// </summary>
public class FreeGiftController : MonoBehaviour {
	public int[] m_numSpendsForFreeZomberry;
	
	private int m_freeZomberryIndex;
	private int m_remainingSpendsForFreeZomberry;
		
	void Start () {
		SigslotController.RegisterSlot(this, "OnSoldierLevelledUp");	
		SigslotController.RegisterSlot(this, "OnResearchPointsSpent");	
	}
	
	private void OnResetProfile() {
		m_freeZomberryIndex = 0;
		// Needs at least one entry in m_numSpendsForFreeZomberry.
		m_remainingSpendsForFreeZomberry = m_numSpendsForFreeZomberry[0];
	}
	
	private void OnSaveProfile(SaveProfileUtil profile) {
		profile.SerialiseValue("m_freeZomberryIndex",ref m_freeZomberryIndex);
		profile.SerialiseValue("m_remainingSpendsForFreeZomberry",ref m_remainingSpendsForFreeZomberry);
	}
	
	private void OnLoadProfile(LoadProfileUtil profile) {
		profile.SerialiseValue("m_freeZomberryIndex",ref m_freeZomberryIndex);
		profile.SerialiseValue("m_remainingSpendsForFreeZomberry",ref m_remainingSpendsForFreeZomberry);
	}
	
	private void OnSoldierLevelledUp(SoldierData soldier) {
		if(RandomZomberryRewardWidget.Instance() != null) {
			CheckForFreeZomberry();
		}
		else {
			Debug.LogError("Add the RandomZomberryRewardWidget into this scene");	
		}
	}
	
	private void OnResearchPointsSpent (int num) {
		CheckForFreeZomberry();
	}
	
	private void CheckForFreeZomberry() {
		if(ZomberryPot.Instance().m_useConstantValues) {
			int numToReward = ZomberryPot.Instance().GetNumForRandomReward();
			if(numToReward > 0)
				RandomZomberryRewardWidget.Instance().Show(numToReward);
		}
		else {
			m_remainingSpendsForFreeZomberry--;
				
			// If the pot offers nothing, the counter stays at or below zero, so the next event
			// tries again.
			if(m_remainingSpendsForFreeZomberry <= 0) {
				int numToReward = ZomberryPot.Instance().GetNumForRandomReward();
				if(numToReward > 0){
					m_freeZomberryIndex++;
					if(m_freeZomberryIndex >= m_numSpendsForFreeZomberry.Length) {
						// The integer Random.Range excludes its maximum, so this gives 10 to 19.
						m_remainingSpendsForFreeZomberry = Random.Range(10,20);	
					}
					else {
						m_remainingSpendsForFreeZomberry = m_numSpendsForFreeZomberry[m_freeZomberryIndex];	
					}
					
					RandomZomberryRewardWidget.Instance().Show(numToReward);					
				}
			}
		}
	}
}
