/*
 * Schedules local Android notifications for time-bar refills, XP boost expiry and research while
 * the app is paused or quitting, and cancels them on resume and at Awake. Other code records
 * future events through the Set methods, which store absolute times from CurrentTime.
 * RefreshNotifications turns each still-future time into a delay in whole seconds. Every refresh
 * first cancels IDs below MAX_NOTIFICATIONS and restarts the ID counter. The last awakened
 * instance is returned by Instance().
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour
{
	// Constants
	const int MAX_NOTIFICATIONS = 20;
	
	// This needs to be here in AWAKE since other things call this before Start().

	#region Singleton
	static NotificationManager g_instance = null;
	#endregion
	
	void Awake()
	{
		g_instance = this;

		// new game: clear all notifications.
		ResetNotifications();
	}

	void OnApplicationQuit()
	{ 
		RefreshNotifications();
	}

	void OnApplicationPause(bool pause)
	{ 
		// Going to the background schedules notifications, and coming back cancels them because
		// the game is running again.
		if(pause)
		{
			RefreshNotifications();
		}
		else
		{
			ResetNotifications();
		}
	}

	//================================
	// Rapid City Stuff
	//================================
	private double m_barCompletelyFullTime = 0;
	/// <summary>
	/// Absolute time in CurrentTime seconds; a value of zero or one already past schedules nothing.
	/// </summary>
	private double m_barSegmentRefilled = 0;
	
	//================================
	public void SetBarCompletelyFullTime(double delayInSeconds)
	{
		m_barCompletelyFullTime = CurrentTime.GetCurrentTimeInSeconds() + delayInSeconds;
	}
	
	public void SetBarSegmentRefillTime(double delayInSeconds)
	{
		m_barSegmentRefilled = CurrentTime.GetCurrentTimeInSeconds() + delayInSeconds;
	}

	//================================
	// Boosts
	//================================
	private class BoostNotification
	{
		public PlayerData15.eBoostType boostType;
		public double expiryWarningTime;
	}

	List<BoostNotification> m_boostNotifications = new List<BoostNotification>();

	//================================
	public void SetBoostExpireTime(PlayerData15.eBoostType type, double delayInSeconds)
	{
		// The warning fires one hour before expiry: a boost ending in 18000 s warns at now plus
		// 14400 s. Entries are only ever appended, so repeated calls each keep their own entry and
		// each can schedule a notification.
		double warningTime = MathUtils.HoursToSeconds(1);

		BoostNotification notification = new BoostNotification();
		notification.boostType = type;
		notification.expiryWarningTime = CurrentTime.GetCurrentTimeInSeconds() + delayInSeconds - warningTime;
		m_boostNotifications.Add(notification);
	}

	//=================================
	// Notification Code
	//=================================
	private void RefreshNotifications() 
	{
		// With notifications disabled in the profile, nothing is cancelled or scheduled here, not
		// even the previous set.
		if( !ProfileManager.Instance().GetNotificationsEnabled() )
		{
			return;
		}

		if( TimeData.Instance() != null )
		{
			TimeData.Instance().SetupNotifications();
		}

		double currentTime = CurrentTime.GetCurrentTimeInSeconds();

		// Cancelling and restarting the IDs before scheduling makes repeated pauses replace the
		// earlier notifications rather than add to them.
		ResetNotifications();

		bool bLocalised = BuildSettings.UseLocalisedStrings();

		//================================
		// Bar Refilled
		//================================
		if (m_barSegmentRefilled > currentTime)
		{
			// The delay is truncated to whole seconds, so a refill 90.7 s away fires after 90 s.
			NotificationsAndroid.SetupNotification(GetNextID(),
				bLocalised ? Localization.instance.Get("TEXT_Time_Bar_Refilled") : "Time bar refilled",
				"Global Outbreak",
				bLocalised ? Localization.instance.Get("TEXT_Segment_Refilled") : "A segment on your time bar has now been refilled",
				(int)(m_barSegmentRefilled - currentTime));
		}


		//================================
		// Bar Refilled
		//================================
		if (m_barCompletelyFullTime > currentTime)
		{
			NotificationsAndroid.SetupNotification(GetNextID(),
				bLocalised ? Localization.instance.Get("TEXT_Time_Bar_Refilled") : "Time bar refilled",
				"Global Outbreak",
				bLocalised ? Localization.instance.Get("TEXT_All_Segments_Refilled") : "Your time bar has now been completely refilled",
				(int)(m_barCompletelyFullTime - currentTime));
		}

		//================================
		// Boosts
		//================================
		foreach (BoostNotification boostNotification in m_boostNotifications)
		{
			// Only XP boosts produce a warning; other boost types, and warnings whose time has
			// passed, are skipped.
			if (boostNotification.boostType == PlayerData15.eBoostType.BOOST_XP && boostNotification.expiryWarningTime > currentTime)
			{
				NotificationsAndroid.SetupNotification(GetNextID(),
					bLocalised ? Localization.instance.Get("TEXT_Boost_Expiring") : "Boost addon expiring",
					"Global Outbreak",
					bLocalised ? Localization.instance.Get("TEXT_XP_Boost_Expiring") : "Your XP boost is about to expire",
					(int)(boostNotification.expiryWarningTime - currentTime));
			}
		}
		
		//================================
		// Research
		//================================
		if( EquipmentDatabase.Instance() != null )
		{
			// Each equipment researchable gets its own notification at its remaining time. Any
			// other researchables collapse into one notification fixed 24 hours out.
			bool bFoundBuilding = false;

			int numResearchables = EquipmentDatabase.Instance().GetNumActiveResearchables();
			for(int i=0; i < numResearchables; i++)
			{
				Researchable researchable = EquipmentDatabase.Instance().GetResearchable(i);

				if( researchable != null )
				{
					if( researchable.IsItemEquipment() )
					{
						NotificationsAndroid.SetupNotification(GetNextID(),
							bLocalised ? Localization.instance.Get("TEXT_New_Weapon_Unlocked") : "New weapon unlocked",
							"Global Outbreak",
							bLocalised ? Localization.instance.Get("TEXT_New_Weapon_Unlocked_Long") : "A new weapon has been unlocked",
							Mathf.FloorToInt(researchable.GetRemainingTime()));
					}
					else
					{
						bFoundBuilding = true;
					}
				}
			}
			if( bFoundBuilding )
			{
				NotificationsAndroid.SetupNotification(GetNextID(),
					bLocalised ? Localization.instance.Get("TEXT_New_Item_Researched") : "New item researched",
					"Global Outbreak",
					bLocalised ? Localization.instance.Get("TEXT_New_Item_Researched_Long") : "A new item has been researched",
					Mathf.FloorToInt(MathUtils.HoursToSeconds(24)));
			}
		}
	}
	
	//================================
	private void ResetNotifications() 
	{
		for(int i = 0; i < MAX_NOTIFICATIONS; ++i) 
		{
			NotificationsAndroid.CancelNotification(i);
		}
		
		m_nextNotificationID = 0;
	}

	/// <summary>
	/// Pre-incremented, so the first ID handed out after a reset is 1.
	/// </summary>
	private int m_nextNotificationID = 0;
	private int GetNextID()
	{
		++m_nextNotificationID;
		return m_nextNotificationID;
	}
		
	public static NotificationManager Instance() 
	{
		return g_instance;
	}
}
