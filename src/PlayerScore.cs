/*
 * Tracks XP earned during play and shows it as floating HUD messages. One instance registers
 * itself as the global accessor in Awake. Start waits frame by frame for MessageManager2d, then
 * reserves one open-ended tertiary message slot that SetChain rewrites with the current chain
 * count.
 */
using UnityEngine;

[RequireComponent(typeof(Health))]
class PlayerScore : MonoBehaviour {
	int   m_intelCollected;
	int   m_xpCollected;
	float m_money;
	int   m_numChainBonuses = 0;
	int	  m_currentChainMessageID = -1;
	
	public Vector3 m_chainBonusXPOffset = new Vector3( 0.35f, -0.25f, 0.0f );
	public Vector3 m_skillShotRewardMessageOffset = new Vector3( 0.75f, -0.25f, 0.0f );

	Color m_xpColor = new Color( 0.63f, 0.39f, 0.04f, 1.0f );
					
	public int m_xpForIntel = 100;
	public int m_intelNumXPBonus = 25;
	
	/// <summary>
	/// The last PlayerScore to wake becomes the instance; it is null before any has woken.
	/// </summary>
	static PlayerScore g_instance = null;
	public static PlayerScore Instance() {
		return g_instance;
	}

	void Awake() {
		g_instance = this;
	}
	
    System.Collections.IEnumerator Start() {
		// Yielding 0 resumes on the next frame, so the loop polls once per frame.
		while ( MessageManager2d.Instance() == null ) {
			yield return 0;
		}
		
		m_currentChainMessageID = MessageManager2d.Instance().AddTertiaryMessage( string.Empty, float.PositiveInfinity );
    }
	
	public void SetChain(int chain) {
		// Calls made before Start has reserved the slot are dropped.
		if ( m_currentChainMessageID == -1 ) {
			return;
		}
		
		if ( chain > 1 ) {
			if (BuildSettings.UseLocalisedStrings()) {
				MessageManager2d.Instance().UpdateTertiaryMessage(m_currentChainMessageID, string.Format(Localization.instance.Get("TEXT_Hud_Msg_Target_Chain"), chain));
			} else {
				MessageManager2d.Instance().UpdateTertiaryMessage(m_currentChainMessageID, "Target Chain x" + chain);
			}
		} else {
			MessageManager2d.Instance().UpdateTertiaryMessage( m_currentChainMessageID,string.Empty );
		}
	}
	
	public void AwardChainBonus(int chain) {
		if ( chain > 1 ) {
			// XP per kill rises by 5 for each chain step and stops rising at 10: chain 3 gives 25
			// x 3 = 75 XP, and chain 12 gives 60 x 12 = 720.
			int step = 10 + 5 * Mathf.Min( chain, 10 );

			int xpForChain = step * chain;
			m_xpCollected += xpForChain;

			if (BuildSettings.UseLocalisedStrings()) {
				MessageManager2d.Instance().AddPrimaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Chain_Kill"), chain), 3.0f);
				MessageManager2d.Instance().AddSecondaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Added_XP"), xpForChain), 3.0f);
			} else {
				MessageManager2d.Instance().AddPrimaryMessage( "CHAIN KILL x" + chain, 3.0f );
				MessageManager2d.Instance().AddSecondaryMessage( "+" + xpForChain + " XP", 3.0f );
			}
			m_numChainBonuses++;
		}
	}
	
	

	public float GetMoney() { return m_money; }
	public int	 GetXP() 	{ return 0; }
	public int	 GetIntel() {
		Debug.LogError("Use mission results");
		return m_intelCollected; 
	}
	public int	 GetNumChainBonuses() { return m_numChainBonuses; }
	public int	 GetCollectedXP()	  { return m_xpCollected; }

	public void OnKilledEnemy( Vector3 position, int xpValue ) {
		// The multiplier is applied and the result floored: 25 XP at 1.1 gives 27.
		xpValue = Mathf.FloorToInt(xpValue * PlayerData15.Instance().GetXPMultiplier());
		m_xpCollected += xpValue;
		MessageManager3d.Instance().AddMessage( "+" + xpValue, position, 3.0f, m_xpColor );
	}

	public void OnSkillShot( int xpForSkillShot ) {
		Debug.Log ("TODO::OnSkillShot");
	}

	public void OnResearchPickedUp( Vector3 position ) {
		int xpValue = Mathf.FloorToInt(m_xpForIntel * PlayerData15.Instance().GetXPMultiplier());
		m_xpCollected += xpValue;
		MessageManager3d.Instance().AddMessage( "+" + xpValue, position, 3.0f, m_xpColor );
		CurrentMissionResults.Instance().OnResearchPickup();
	}
	
	public void OnCreditsPickup(Vector3 position){
		CurrentMissionResults.Instance().OnCreditsPickup();
	}
	public void OnZomberryPickup(Vector3 position){
		CurrentMissionResults.Instance().OnZomberryPickup();
	}
	public void OnWarPointsPickup(Vector3 position){
		CurrentMissionResults.Instance().OnWarPointsPickup();
	}
}
