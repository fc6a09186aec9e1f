using System;
using UnityEngine;

/// <summary>
/// The store offers shown on their own screen: first the starter pack, then the special offers in
/// turn, one every m_hoursBetweenOffers of real time once the last was taken or turned down. An
/// offer's product is bought through the store; taking it gives its gold, credits and research
/// points. Saved with the profile.
/// </summary>
public class SpecialOfferData : MonoBehaviour
{
	[Serializable]
	public class OfferDetails
	{
		public Purchases.eProduct m_productID = Purchases.eProduct.OFFER_PACK_1;
		public int m_gold = 0;
		public int m_credits = 0;
		public int m_rp = 0;
	}

	public OfferDetails m_starterPack = new OfferDetails();
	public OfferDetails[] m_offers = new OfferDetails[0];

	/// <summary>
	/// Missions to play before the starter pack is shown.
	/// </summary>
	public int m_missionsToShowStarterPack = 3;

	public float m_hoursBetweenOffers = 24.0f;

	private bool m_starterPackDone = false;
	private int m_nextOfferIndex = 0;

	/// <summary>
	/// CurrentTime seconds from which the next special offer is shown.
	/// </summary>
	private double m_nextOfferTime = 0.0;

	private static SpecialOfferData g_instance = null;

	public static SpecialOfferData Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	public bool IsStarterPack()
	{
		return !m_starterPackDone;
	}

	/// <summary>
	/// The starter pack until it is done with, then the special offer whose turn it is.
	/// </summary>
	public OfferDetails GetOfferDetails()
	{
		if (IsStarterPack())
		{
			return m_starterPack;
		}

		if (m_offers.Length == 0)
		{
			return null;
		}
		return m_offers[m_nextOfferIndex % m_offers.Length];
	}

	public bool IsOfferWaiting()
	{
		if (IsStarterPack())
		{
			return true;
		}
		return m_offers.Length > 0 && CurrentTime.GetCurrentTimeInSecondsUnsafe() >= m_nextOfferTime;
	}

	/// <summary>
	/// The offer has been bought: its contents are given and the next offer waits its time.
	/// </summary>
	public void OfferAccepted()
	{
		OfferDetails offer = GetOfferDetails();
		if (offer != null)
		{
			PlayerData15 playerData = PlayerData15.Instance();
			if (offer.m_gold > 0)
			{
				playerData.AwardIAPZomberries(offer.m_gold, offer.m_productID);
			}
			if (offer.m_credits > 0)
			{
				playerData.AwardIAPCredits(offer.m_credits, offer.m_productID);
			}
			if (offer.m_rp > 0)
			{
				playerData.AwardIAPResearchPoints(offer.m_rp, offer.m_productID);
			}
		}

		MoveToNextOffer();
	}

	public void OfferRejected()
	{
		MoveToNextOffer();
	}

	/// <summary>
	/// The starter pack is not offered again, as when this player has bought before.
	/// </summary>
	public void DisableStarterPack()
	{
		m_starterPackDone = true;
	}

	private void MoveToNextOffer()
	{
		if (IsStarterPack())
		{
			m_starterPackDone = true;
		}
		else
		{
			++m_nextOfferIndex;
		}

		m_nextOfferTime = CurrentTime.GetCurrentTimeInSecondsUnsafe() + MathUtils.HoursToSeconds(m_hoursBetweenOffers);
	}

	#region Profile
	private void OnResetProfile()
	{
		m_starterPackDone = false;
		m_nextOfferIndex = 0;
		m_nextOfferTime = 0.0;
	}

	private void OnSaveProfile(SaveProfileUtil profile)
	{
		profile.SerialiseValue("m_starterPackDone", ref m_starterPackDone);
		profile.SerialiseValue("m_nextOfferIndex", ref m_nextOfferIndex);
		profile.SerialiseValue("m_nextOfferTime", ref m_nextOfferTime);
	}

	private void OnLoadProfile(LoadProfileUtil profile)
	{
		OnResetProfile();
		profile.SerialiseValue("m_starterPackDone", ref m_starterPackDone);
		profile.SerialiseValue("m_nextOfferIndex", ref m_nextOfferIndex);
		profile.SerialiseValue("m_nextOfferTime", ref m_nextOfferTime);
	}
	#endregion
}
