/*
 * Asks a yes or no question, optionally with an infection-level slider. Init stores the callback,
 * writes the message, and either hides the slider or sets its value. Each button runs the callback
 * with its answer and then hides the dialog.
 */
using UnityEngine;

internal class YesNoDialog : MonoBehaviour
{
	YesNoCallback	m_callback;
	GameObject		m_infectionLevelGO;
	UISlider		m_infectionLevelSlider;

	void Awake()
	{
		m_infectionLevelGO = GameObjectUtils.FindChildGameObject(transform, "InfectionLevel");
		// The InfectionLevel child is optional; the slider is only cached when it exists.
		if (m_infectionLevelGO != null)
		{
			m_infectionLevelSlider = m_infectionLevelGO.GetComponentInChildren<UISlider>();
		}
	}

    public void Init(string message, string yesLabelString, string noLabelString, float infectionLevel, YesNoCallback callback)
    {
        m_callback = callback;

		// A negative level hides the slider, so -1 hides it and 0.4 sets it to 0.4.
		if (infectionLevel < 0.0f)
		{
			if (m_infectionLevelGO != null)
			{
				GameObjectUtils.SetActiveRecursively(m_infectionLevelGO, false);
			}
		}
		else
		{
			if (m_infectionLevelSlider != null)
			{
				m_infectionLevelSlider.sliderValue = infectionLevel;
			}
		}

        UILabel mess = GameObjectUtils.GetChildComponent<UILabel>(transform, "MessageLabel");
        mess.text = message;
    }

	void OnYesClicked()
	{
		// Unlike the other dialogs here, this one reports first and hides afterwards.
		m_callback(true);
		GameObjectUtils.SetActiveRecursively(gameObject, false);
	}

	void OnNoClicked()
	{
		m_callback(false);
        GameObjectUtils.SetActiveRecursively(gameObject, false);
    }
}
