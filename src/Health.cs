/*
 * Tracks health from 1 (full) down, where zero or below is dead. Damage that kills pins the value
 * at -1 and sends OnKilled once, while lesser damage sends OnHurt with the new value. Revive
 * refills to 1 and sends OnRevived.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
	private const byte PICKUP_HEALTH = 0;

	private const byte DAMAGE = 1;

	private const byte DAMAGE_AND_KICK = 1;

	private float m_localDamageAmount;

	private float m_health = 1f;

	private float m_lastHealthChangeTime = -5f;

	private void Start()
	{
	}

	private void OnEnable()
	{
		// Makes GetTimeSinceLastChange read at least 1000 seconds right after enabling.
		m_lastHealthChangeTime = -1000f;
	}

	public void Revive()
	{
		m_health = 1f;
		base.enabled = true;
		base.gameObject.SetActive(true);
		base.gameObject.SendMessage("OnRevived");
	}

	public void SetHealth(float newHealth)
	{
		m_health = newHealth;
	}

	public float Damage(GameObject attackingObject, float damage, bool causedByPlayer)
	{
		if (damage > 0f)
		{
			m_localDamageAmount += damage;
			// Returns the damage actually applied, or 0 when the target was already dead.
			return DoDamageAction(attackingObject, damage, causedByPlayer);
		}
		return 0f;
	}

	public bool IsDead()
	{
		return m_health <= 0f;
	}

	private float DoDamageAction(GameObject attackingObject, float damage, bool causedByPlayer)
	{
		// When already dead there is no change and no message, so OnKilled is not sent twice.
		if (IsDead())
		{
			return 0f;
		}
		m_health -= damage;
		m_lastHealthChangeTime = Time.time;
		if (IsDead())
		{
			// E.g. health 0.3 taking 0.5 gives -0.2, which is stored as -1.
			m_health = -1f;
			base.gameObject.SendMessage("OnKilled", causedByPlayer, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			OnHurtParams onHurtParams = default(OnHurtParams);
			onHurtParams.m_damage = damage;
			onHurtParams.m_attacker = attackingObject;
			onHurtParams.m_newHealth = m_health;
			base.gameObject.SendMessage("OnHurt", onHurtParams, SendMessageOptions.DontRequireReceiver);
		}
		return damage;
	}

	public void AwardHealth(float amount)
	{
		// Capped at 1, e.g. 0.95 + 0.1 gives 1; from -1, small amounts leave the value dead.
		m_health = Mathf.Min(m_health + amount, 1f);
	}

	public float GetHealth()
	{
		return m_health;
	}

	public float GetTimeSinceLastChange()
	{
		return Time.time - m_lastHealthChangeTime;
	}
}
