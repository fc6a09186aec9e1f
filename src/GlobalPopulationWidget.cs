/*
 * Drives a slider from global population as a fraction of the starting population. It recomputes
 * only when population has moved by more than 0.01 since the last applied value.
 */
using UnityEngine;

class GlobalPopulationWidget : MonoBehaviour
{
	UISlider			m_slider;
	float				m_population;
	float				m_invStartPopulation;

	void Awake()
	{
		m_slider = gameObject.GetComponentInChildren< UISlider >();
		m_population = GlobeDataController.Instance().GetGlobalPopulation();
		m_invStartPopulation = 1.0f / GlobeDataController.Instance().GetGlobalStartPopulation();
	}

	void Update()
	{
		float	newPopulation = GlobeDataController.Instance().GetGlobalPopulation();
		if(Mathf.Abs(newPopulation - m_population) > 0.01f)
		{
			m_population = newPopulation;

			float	sliderValue = m_population * m_invStartPopulation;
			// This makes the rate of decline slow as we get to the end
			sliderValue -= Mathf.Min(1.0f - (sliderValue * sliderValue), sliderValue * 0.3f);

			m_slider.sliderValue = sliderValue;
		}
	}
}
