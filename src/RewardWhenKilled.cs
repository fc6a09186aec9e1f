/*
 * Grants this enemy's kill XP at its position and counts the kill, but only when the player made
 * the kill.
 */
using UnityEngine;

public class RewardWhenKilled : MonoBehaviour {
	public int		m_killXPValue = 100;
	
	void OnApplyDifficultyScale(float scale) {
	}
	private void OnKilled(bool killedByPlayer ) {
		if ( killedByPlayer ) {
			PlayerScore.Instance().OnKilledEnemy( transform.position, m_killXPValue );
			StatsData.Instance().OnEnemyKilled();
		}
	}
}
