/*
 * Drives the time acceleration bar: holding the button runs accelerated time, releasing stops it,
 * and an empty bar opens the refill dialog. Each frame Update mirrors TimeData into the
 * remaining-time label, the two sliders, the on/off states, the looping audio and the replenish
 * panel. A coroutine started on enable shows a recharge bolt while the available amount is ahead
 * of the displayed amount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class TimeAcceleratorWidget : MonoBehaviour
{
	private UILabel m_timeLabel;

	private UISlider m_timeBar = null;
	private UISlider m_rechargeBar = null;

	/// <summary>
	/// Last acceleration state applied by UpdateView. Update compares it with TimeData to detect
	/// changes.
	/// </summary>
	private bool m_isAccelerationOn = false;

	private GameObject m_accelerationOnState = null;
	private GameObject m_accelerationOffState = null;

	private GameObject m_replenishState = null;

	private GameObject m_recharging = null;
	private ScrollingUVs m_scrollingUVs = null;	
	
	private UILabel m_replenishTimeLabel = null;
	private ZomberriesButton m_zomberryButton = null;

	private void Awake()
	{
		m_timeLabel = transform.GetChildComponent<UILabel>("TimeLabel");
		m_timeBar = transform.GetChildComponent<UISlider>("TimeBar");
		m_rechargeBar = transform.GetChildComponent<UISlider>("TimeBarRecharge");
		
		m_accelerationOnState 	= GameObjectUtils.FindChildGameObject(transform, "AccelerationOnState");	
		m_accelerationOffState 	= GameObjectUtils.FindChildGameObject(transform, "AccelerationOffState");	

		m_recharging = GameObjectUtils.FindChildGameObject(transform, "RechargingBolt");	
		m_scrollingUVs = m_recharging.GetComponentInChildren<ScrollingUVs>();

		m_replenishState = GameObjectUtils.FindChildGameObject(transform, "ReplenishState");
		m_replenishTimeLabel = m_replenishState.transform.GetChildComponent<UILabel>("ReplenishLabel");
		m_zomberryButton = m_replenishState.GetComponentInChildren<ZomberriesButton>();

		GameObjectUtils.SetActiveRecursively(m_replenishState, false);

		GameObjectUtils.SetActiveRecursively(m_accelerationOnState, false);
	}

	void OnEnable()
	{
		// Acceleration is stopped on enable and disable so a press is never carried across the
		// widget being hidden.
		TimeData.Instance().StopUberAcceleration();

		SigslotController.RegisterSlot(this, "OnOutbreakStarted");

		UpdateView();

		StartCoroutine(UpdateCharging());
	}

	private void OnDisable()
	{
		TimeData.Instance().StopUberAcceleration();

		if ( m_isAccelerationOn )
		{
			GeneralAudioManager.Instance().StopClip("TimeBar");
		}

		SigslotController.UnRegisterSlot(this, "OnOutbreakStarted");
	}

	/// <summary>
	/// Each frame it checks whether the available acceleration exceeds the visual value. If so, it
	/// shows the bolt, waits until the visual value catches up and the UV scroll passes 0.5, then
	/// hides the bolt. The 5-second timeout only restarts the outer loop.
	/// </summary>
	IEnumerator UpdateCharging()
	{
		TimeData timeData = TimeData.Instance();

		m_recharging.SetActive(false);

		while ( true )
		{
			float timeout = Time.time + 5.0f;

			while ( Time.time < timeout)
			{
				yield return 0;

				if ( timeData.GetAvailableTimeAcceleration() > timeData.GetVisualTimeAcceleration() + float.Epsilon )
				{
					m_scrollingUVs.Reset();

					m_recharging.SetActive(true);

					while ( timeData.GetAvailableTimeAcceleration() > timeData.GetVisualTimeAcceleration() + float.Epsilon )
					{
						yield return 0;
					}

					while ( m_scrollingUVs.GetU() < 0.5f )
					{
						yield return 0;
					}

					m_recharging.SetActive(false);

				}

			}
		}
	}

	private void OnOutbreakStarted(GlobeLocationData location)
	{
	}

	void ShowRefillConfirm()
	{
		DialogManager.Instance().ShowFillSpeedUp();
	}

	/// <summary>
	/// NGUI press callback: on press it starts acceleration when available, or otherwise offers a
	/// refill. Release always stops acceleration.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if (isPressed)
		{
			if ( TimeData.Instance().IsTimeAccelerationAvailable() )
			{
				TimeData.Instance().StartUberAcceleration();
			}
			else
			{
				ShowRefillConfirm();
			}
		}
		else
		{
			TimeData.Instance().StopUberAcceleration();
		}
	}

	private void OnZomberriesPaid()
	{
		TimeData.Instance().FillAccelerationBar();
	}

	void Update()
	{
		TimeData timeData = TimeData.Instance();
		m_timeLabel.text = NGUIUtils.GetNiceTime(timeData.GetTimeRemaining());

		float availableTime = timeData.GetAvailableTimeAcceleration();
		float visualTime = timeData.GetVisualTimeAcceleration();

		// A one-off hint appears the first time both the visual and available amounts are empty.
		if ( visualTime < float.Epsilon && availableTime <= 0 && !PettyData.Instance().m_shownUseAccelerationBarWillRefillHint )
		{
			if (BuildSettings.UseLocalisedStrings()) {
				DialogManager.Instance().ShowCharacter(Localization.instance.Get("TEXT_Acceration_Bar_Refill_Hint"), true, 10.0f);
			} else {
				DialogManager.Instance().ShowCharacter("The Acceleration Bar will continue to refill while the game is turned off.", true, 10.0f);
			}
			PettyData.Instance().m_shownUseAccelerationBarWillRefillHint = true;	
		}

		m_timeBar.sliderValue = visualTime;
		
		// The recharge bar eases toward the available amount at 5 units per second, so going from
		// 0.2 to 0.8 takes about 0.12 s.
		m_rechargeBar.sliderValue = Mathf.MoveTowards(m_rechargeBar.sliderValue, availableTime, Time.deltaTime * 5.0f);

		// UpdateView stores the new state first, so the audio branch below sees the updated
		// m_isAccelerationOn.
		if ( m_isAccelerationOn != timeData.IsAccelerating() )
		{
			UpdateView();

			if ( m_isAccelerationOn )
			{
				GeneralAudioManager.Instance().PlayClip("TimeBar", 1.0f, true);
			}
			else
			{
				GeneralAudioManager.Instance().StopClip("TimeBar");
			}
		}

		// The replenish panel should be active exactly when acceleration is unavailable. When the
		// two match, the panel is in the wrong state and is toggled.
		if ( m_replenishState.activeInHierarchy == timeData.IsTimeAccelerationAvailable() )
		{
			m_zomberryButton.SetNumZomberriesNeeded(ZomberryParams.Instance().m_fillAccelerationBarCost, "Fill Acceleration Bar");
			GameObjectUtils.SetActiveRecursively(m_replenishState, !m_replenishState.activeInHierarchy);
		}

		if ( !timeData.IsTimeAccelerationAvailable() )
		{
			m_replenishTimeLabel.text = NGUIUtils.GetNiceTime(timeData.GetTimeToReplenish());
		}
	}

	/// <summary>
	/// Applies the current acceleration state to the on/off objects and shows the replenish panel
	/// only when acceleration is unavailable.
	/// </summary>
	void UpdateView()
	{
		m_isAccelerationOn = TimeData.Instance().IsAccelerating();

		GameObjectUtils.SetActiveRecursively(m_accelerationOnState, m_isAccelerationOn);
		GameObjectUtils.SetActiveRecursively(m_accelerationOffState, !m_isAccelerationOn);

		m_zomberryButton.SetNumZomberriesNeeded(ZomberryParams.Instance().m_fillAccelerationBarCost, "Fill Acceleration Bar");
		GameObjectUtils.SetActiveRecursively(m_replenishState, !TimeData.Instance().IsTimeAccelerationAvailable());
	}
}
