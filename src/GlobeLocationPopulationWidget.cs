/*
 * Draws a location's population bar by posing a clip at a point proportional to current over max
 * population. It loops the evacuation icon animation while evacuating and lets it finish once
 * evacuation ends. While the location is infected and populated, it loops a background animation
 * that speeds up with population and infection. The component stays disabled from Awake until Init
 * supplies the data.
 */
using UnityEngine;

public class GlobeLocationPopulationWidget : MonoBehaviour
{
	private Animation m_animation;
	private AnimationState m_animState;

	private GlobeLocationData m_data;
	private Animation m_evacuationAnimation;
	private AnimationState m_evacuationAnimState;
	private float m_invMaxPopulation = 1f;
	private Animation m_killingAnimation;
	private AnimationState m_killingAnimState;

	/// <summary>
	/// Starts at -1, which no real population equals, so the first Update always poses the bar.
	/// </summary>
	private float m_currentPopulation = -1;

	private void Awake()
	{
		m_animation = animation;
		m_animState = m_animation["PopulationLevel_Large"];
		m_animation.clip = m_animState.clip;
		m_animation.Stop();

		m_evacuationAnimation = GameObjectUtils.GetChildComponent<Animation>(transform, "PopIconScale");
		m_evacuationAnimState = m_evacuationAnimation["PopulationIcon_Evacuation"];
		m_evacuationAnimState.time = 0f;
		m_evacuationAnimation.Stop();

		m_killingAnimation = GameObjectUtils.GetChildComponent<Animation>(transform, "PopulationLevel_Background");
		m_killingAnimState = m_killingAnimation["PopulationLevel_Background"];
		m_killingAnimation.wrapMode = WrapMode.Loop;
		m_killingAnimation.Stop();

		// Disabled so Update never runs before Init sets m_data.
		enabled = false;
	}

	public void Init(GlobeLocationData data)
	{
		m_data = data;
		// Stored as a reciprocal so Update multiplies instead of divides; a max of 1.0 gives 1.0.
		m_invMaxPopulation = 1f/m_data.GetMaxPopulation();

		enabled = true;
	}

	private void Update()
	{
		if( m_currentPopulation != m_data.GetCurrentPopulation() )
		{
			m_currentPopulation = m_data.GetCurrentPopulation();
			
			float population = m_currentPopulation*m_invMaxPopulation;

			// Play, set time, Sample and Stop poses the clip at one fraction without letting it
			// run. For example, 0.75 of a max of 1.0 samples the clip three quarters through.
			m_animation.Play();
			m_animState.time = m_animation.clip.length*population;
			m_animation.Sample();
			m_animation.Stop();
		}

			if( m_evacuationAnimation.isPlaying )
			{
				if( m_data.IsEvacuating() == false )
				{
					// Switching to Once lets the current loop finish and stop instead of cutting
					// it off.
					m_evacuationAnimState.wrapMode = WrapMode.Once;
				}
			}
			else
			{
				if(m_data.IsEvacuating() == true )
				{
					m_evacuationAnimState.wrapMode = WrapMode.Loop;
					m_evacuationAnimation.Play();
				}
			}

			if(m_currentPopulation > 0f && m_data.IsInfected())
			{
				m_killingAnimation.wrapMode = WrapMode.Loop;
				m_killingAnimation.Play();
				// Speed is 0.25 plus population fraction times infection level; 0.75 of max at
				// level 0.5 gives 0.25 + 0.375 = 0.625.
				m_killingAnimState.speed = 0.25f + (m_currentPopulation * m_invMaxPopulation * m_data.GetInfectionLevel());
			}
			else
			{
				// Switching to Once lets the current cycle end instead of stopping it abruptly.
				m_killingAnimation.wrapMode = WrapMode.Once;
			}
	}
}
