using UnityEngine;

/// <summary>
/// Plays a soldier's animations on its model from what the soldier is doing: dying, striking,
/// shooting, running or standing. Hand guns and two-handed guns have their own sets of clips.
/// </summary>
public class PlayerAnimator : MonoBehaviour
{
	public enum eSetType
	{
		HAND_GUN,
		TWO_HANDED_GUN,
	}

	public string[] m_idleAnimations = new string[] { "pistol_idle", "rifle_idle" };
	public string[] m_runAnimations = new string[] { "pistol_run", "rifle_run" };
	public string[] m_shootAnimations = new string[] { "pistol_shoot", "rifle_shoot" };
	public string[] m_runShootAnimations = new string[] { "pistol_run_shoot", "rifle_run_shoot" };
	public string m_meleeAnimation = "melee";
	public string m_deathAnimation = "death";
	/// <summary>
	/// Squared speed above which the soldier counts as running.
	/// </summary>
	public float m_minRunSpeedSq = 0.1f;

	Animation m_animatedChild;
	eSetType m_setType = eSetType.TWO_HANDED_GUN;
	PlayerState m_state;
	Health m_health;
	string m_playing = string.Empty;

	void Awake()
	{
		m_state = gameObject.GetComponent<PlayerState>();
		m_health = gameObject.GetComponent<Health>();
	}

	public void SetAnimatedChild(Animation animatedChild)
	{
		m_animatedChild = animatedChild;
		m_playing = string.Empty;
	}

	public void SetAnimationSet(eSetType setType)
	{
		m_setType = setType;
	}

	void Update()
	{
		if (m_animatedChild == null)
		{
			return;
		}

		int set = (int)m_setType;
		string clip;
		if (m_health != null && m_health.IsDead())
		{
			clip = m_deathAnimation;
		}
		else if (m_state != null && m_state.m_isActuallyPerformingMelee)
		{
			clip = m_meleeAnimation;
		}
		else
		{
			bool running = rigidbody != null && rigidbody.velocity.sqrMagnitude > m_minRunSpeedSq;
			bool shooting = m_state != null && m_state.m_isActuallyShooting;
			if (running)
			{
				clip = shooting ? m_runShootAnimations[set] : m_runAnimations[set];
			}
			else
			{
				clip = shooting ? m_shootAnimations[set] : m_idleAnimations[set];
			}
		}

		// Each clip is started once when it becomes the one to play; a model without it keeps the
		// last one.
		if (clip != m_playing && m_animatedChild[clip] != null)
		{
			m_playing = clip;
			m_animatedChild.CrossFade(clip);
		}
	}
}
