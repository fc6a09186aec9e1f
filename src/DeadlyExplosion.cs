/*
 * Applies area damage through ExplosionUtils once in Start and again whenever OnKilled arrives,
 * then adds the returned kill count to stats. Kills count as missile-drone kills when the parent
 * carries a Missile component, and as explosion kills otherwise.
 */
using UnityEngine;

internal class DeadlyExplosion : MonoBehaviour
{
	public float m_damage = 0.5f;

	public float m_exlosionRadius = 5f;

	public float m_knockBackImpulse = 1f;

	private void SetRadius(float radius)
	{
		m_exlosionRadius = radius;
	}

	private void SetDamage(float damage)
	{
		m_damage = damage;
	}

	private void OnKilled(bool causedByPlayer)
	{
		// Kill stats are updated even when the count is zero.
		int numKilled = ExplosionUtils.CreateExplosion(base.transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, causedByPlayer);
		if (base.transform.parent != null && base.transform.parent.GetComponent<Missile>() != null)
		{
			StatsData.Instance().OnMissileDroneKill(numKilled);
		}
		else
		{
			StatsData.Instance().OnExplosionKill(numKilled);
		}
	}

	private void Start()
	{
		// Start always treats the blast as player-caused. Only a positive count is reported, and
		// missile blasts return before the HUD message.
		int numKilled = ExplosionUtils.CreateExplosion(base.transform.position, m_exlosionRadius, m_damage, m_knockBackImpulse, true);
		if (numKilled > 0)
		{
			if (base.transform.parent != null && base.transform.parent.GetComponent<Missile>() != null)
			{
				StatsData.Instance().OnMissileDroneKill(numKilled);
				return;
			}
			if (BuildSettings.UseLocalisedStrings())
			{
				MessageManager2d.Instance().AddSecondaryMessage(string.Format(Localization.instance.Get("TEXT_Hud_Msg_Explosive_Kill"), numKilled), 3f);
			}
			else
			{
				MessageManager2d.Instance().AddSecondaryMessage("EXPLOSIVE KILL x" + numKilled, 3f);
			}
			StatsData.Instance().OnExplosionKill(numKilled);
		}
	}
}
