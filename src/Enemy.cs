/*
 * Common enemy component. It registers itself with EnemyUpdateController while enabled and records
 * its starting position as the spawn point. It passes a difficulty scale once to sibling
 * components through the OnApplyDifficultyScale message. It also rate-limits flashes and reports
 * kills to the controller.
 */
using UnityEngine;

public class Enemy : MonoBehaviour 
{
	public UpdateInRangePerFrameCallback 				m_inRangeCallback;
	public UpdateOwnedRoundRobinCallback 				m_roundRobinCallback;
	public EnemyUpdateController.EnemySpawnSpec			m_spawnSpec;
	
	public bool											m_allowRespawning = true;	
	public float 										m_dangerLevel = 0.1f;
	public bool											m_forceInRangeUpdate = false;

	bool												m_appliedDifficultyScale;
	float												m_timeLastFlashed = -1000.0f;	
	Vector3												m_spawnPoint = Vector3.zero;
	
	void Start()
	{		
		m_spawnPoint = transform.position;
	}

	void OnEnable()
	{
		EnemyUpdateController.Instance().AddEnemy(this);
	}

	void OnDisable()
	{
		EnemyUpdateController.Instance().RemoveEnemy(this);
	}

	public void ApplyDifficultyScale( float difficultyScale )
	{		
		// Only the first call has an effect, so scaling is never compounded by repeated calls.
		if(!m_appliedDifficultyScale)
		{
			gameObject.SendMessage("OnApplyDifficultyScale", difficultyScale, SendMessageOptions.DontRequireReceiver);
			m_appliedDifficultyScale = true;
		}
	}

	public bool NeedsToFlash()
	{	
		// Flashing is needed again once more than 3 s have passed since the last flash.
		return Time.time - m_timeLastFlashed > 3.0f;
	}

	public Vector3 GetSpawnPoint()
	{
		return m_spawnPoint;
	}

	public void Flash()
	{
		EnemyFlash flash = GetComponentInChildren<EnemyFlash>();
		// The flash time is recorded only when an EnemyFlash child exists, so enemies without one
		// always report that they need to flash.
		if(flash)
		{
			m_timeLastFlashed = Time.time;
			flash.Play();
		}
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(m_spawnPoint, 1.0f);
	}

	void OnKilled(bool causedByPlayer)
	{
		// Remove icon
		TargetIcon icon = GameObjectUtils.GetComponentInChildrenInactive<TargetIcon>(transform);		
		if(icon != null)
		{
			icon.RemoveIcon();
		}
		
		// Reports the kill after the target icon is removed.
		EnemyUpdateController.Instance().OnEnemyKilled(this);
	}
}
