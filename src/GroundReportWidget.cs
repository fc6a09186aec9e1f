/*
 * Fills a report panel for a globe location with the name label, an infection slider and a message
 * chosen from the location's state. Each message comes from a localisation key when BuildSettings
 * asks for localised strings, and otherwise from built-in English. The ground report and
 * helicopter assignment dialogs each find one of these widgets in their children and call Init
 * with the location.
 */
using UnityEngine;

class GroundReportWidget : MonoBehaviour
{
	UnityEngine.GameObject m_infectionLevelGO;
	UISlider m_infectionLevelSlider;
	UILabel m_messageLabel;
	UILabel m_locationLabel;
	
	void Awake()
	{
		// The slider is looked up inside the InfectionLevel object so that the whole object can be
		// hidden for uninfected locations.
		m_infectionLevelGO = GameObjectUtils.FindChildGameObject(transform,"InfectionLevel");
		m_infectionLevelSlider = m_infectionLevelGO.GetComponentInChildren<UISlider>();		
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform,"ReportLabel");		
		m_locationLabel = GameObjectUtils.GetChildComponent<UILabel>(transform,"LocationLabel");
	}

	public void Init(GlobeLocationData location)
	{		
		float infectionLevel = location.GetInfectionLevel();
		
		
		// Logs the location name and level each time Init runs.
		Debug.Log(location.name + " "+infectionLevel);
		
		m_locationLabel.text = location.name;
		
		// Uninfected locations hide the slider and return early, choosing between the
		// outbreak-waiting message and the infection-free one.
		if( !location.IsInfected() )
		{
			GameObjectUtils.SetActiveRecursively( m_infectionLevelGO, false);
			
			if( location.IsOutbreakWaiting() )
			{
				if( BuildSettings.UseLocalisedStrings() )
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Partial");
				}
				else
				{
					m_messageLabel.text = "The local authorities are handling the virus here. There is a chance of an outbreak so we should be prepared.";				
				}
			}
			else
			{	
				if( BuildSettings.UseLocalisedStrings() )
				{
					// The localised text is a format string; the location name fills its {0}
					// placeholder.
					m_messageLabel.text = string.Format(Localization.instance.Get("TEXT_GroundReport_Full"), location.GetLocationName() );
				}
				else
				{
					m_messageLabel.text = location.GetLocationName()+" is free from infection.";				
				}
			}
			
			return;
		}
		
		m_infectionLevelSlider.sliderValue = infectionLevel;
		
		// Zompod bands use strict > and are checked from the top: 0.95 picks High, exactly 0.9 or
		// 0.75 picks Med, 0.5 picks Low, and 0.4 or less picks Weak.
		if( location.IsZompod() )
		{
			if(  infectionLevel > 0.9f )
			{
				if( BuildSettings.UseLocalisedStrings() )
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Zompod_High");
				}
				else
				{	
					m_messageLabel.text = "An outbreak is going crazy. We need to cut off some infections.";
				}
			}
			else if(  infectionLevel > 0.7f )
			{
				if( BuildSettings.UseLocalisedStrings() )
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Zompod_Med");
				}
				else
				{						
					m_messageLabel.text = "The Pod is attackable but ground activity is heavy. We recommend reducing the connecting infections to weaken it.";
				}
			}
			else if(  infectionLevel > 0.4f  )
			{
				if( BuildSettings.UseLocalisedStrings() )
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Zompod_Low");
				}
				else
				{						
					m_messageLabel.text = "The Pod activity is high but a strong ground team should be able to take it down.";
				}
			}
			else 
			{
				if( BuildSettings.UseLocalisedStrings() )
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Zompod_Weak");
				}
				else
				{						
					m_messageLabel.text = "The Pod is weak. A ground team should be deployed before it spreads and strengthens.";
				}
			}
		}
		else
		{
			// Infections not attached to a Zompod get the detached message whatever their level.
			if ( !location.IsAttachedToZomPod() )
			{
				if( BuildSettings.UseLocalisedStrings() )
				{
					m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Infection_Detached");
				}
				else
				{		
					m_messageLabel.text = "The infection is not being fed by a Pod. A clean up chopper could finish the infection off and prevent it from attaching to another outbreak.";
				}				
			}
			else
			{
				// Attached infections band at 0.8 and 0.5: 0.85 is High, exactly 0.8 or 0.6 is
				// Med, and 0.5 or less is Low.
				if( infectionLevel > 0.8f )
				{
					if( BuildSettings.UseLocalisedStrings() )
					{
						m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Infection_High");
					}
					else
					{	
						m_messageLabel.text = "The infection is high here. We recommend the surrounding locations are targeted first.";
					}
				}
				else if( infectionLevel > 0.5f )
				{
					if( BuildSettings.UseLocalisedStrings() )
					{
						m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Infection_Med");
					}
					else
					{						
						m_messageLabel.text = "The infection is moderate but a strong ground team should be able to win back the whole location.";
					}
				}
				else
				{
					if( BuildSettings.UseLocalisedStrings() )
					{
						m_messageLabel.text = Localization.instance.Get("TEXT_GroundReport_Infection_Low");
					}
					else
					{						
						m_messageLabel.text = "The infection is vulnerable. A ground team should be able to win back the whole location.";
					}
				}
			}
		}
	}
}
