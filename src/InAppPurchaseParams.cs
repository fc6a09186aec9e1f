/*
 * Holds the tunable in-app purchase settings and the player's bonus-offer state, and answers
 * per-product questions such as how much gold a pack holds, what an item costs in gold, and what
 * extra percentage is currently offered free. Tuning values go through OnSaveTweaks and
 * OnLoadTweaks under a path named after the class. Player state (purchased offer IDs, starter-pack
 * flag, message flag, last offer-set hash) goes through OnSaveProfile and OnLoadProfile.
 * OnLoadProfile and OnResetProfile both rebuild the list of available bonus offers through
 * UpdateOffers. ItemPurchased and DisableStarterPack then trim that list as purchases happen, and
 * the GetExtra methods read it to size the free bonus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InAppPurchaseParams : MonoBehaviour
{
	/// <summary>
	/// One bonus offer: a product plus the fraction of the base amount given free on top.
	/// GetExtraFree multiplies by this value directly, so 0.25 means 25% extra, not 0.25%. The int
	/// id lets two otherwise identical offers get different IDs.
	/// </summary>
	[Serializable]
	public class ExtraFreeData
	{
		public Purchases.eProduct m_product;
		public float m_percentageFree;
		public int m_id;
		
		public ExtraFreeData ()
		{
		}
		
		/// <summary>
		/// Wraps the three fields under a sub-path named varName, so each offer's keys stay
		/// separate from the others'. PopPath must pair with PushPath or later keys land under this
		/// offer's path.
		/// </summary>
		public void WriteToProfile (string varName, SaveProfileUtil profile)
		{
			profile.PushPath(varName);
			profile.SerialiseValue<Purchases.eProduct>("m_product", ref m_product);
			profile.SerialiseValue<float>("m_percentageFree", ref m_percentageFree);
			profile.SerialiseValue<int>("m_id", ref m_id);
			profile.PopPath();
		}
		
		/// <summary>
		/// Mirrors WriteToProfile key for key. The same field names must be used on both sides, or
		/// a saved offer loads with default values.
		/// </summary>
		public void ReadFromProfile (string varName, LoadProfileUtil profile)
		{
			profile.PushPath(varName);
			profile.SerialiseValue<Purchases.eProduct>("m_product", ref m_product);
			profile.SerialiseValue<float>("m_percentageFree", ref m_percentageFree);
			profile.SerialiseValue<int>("m_id", ref m_id);
			profile.PopPath();
		}
		
		/// <summary>
		/// Builds the ID by hashing the concatenated text of product name, percentage and id. For
		/// example GOLD_PACK_2, 0.5 and 3 hash the string "GOLD_PACK_20.53". Two offers with equal
		/// fields share an ID, so buying one marks both as purchased. The IDs are persisted in the
		/// profile, so saved purchases only match across sessions while string.GetHashCode and
		/// float formatting give the same text and hash in each run.
		/// </summary>
		public int GetID ()
		{
			return ((this.m_product.ToString() + this.m_percentageFree.ToString() + this.m_id.ToString()).GetHashCode());
		}
	}

	/// <summary>
	/// Set in Awake and returned by Instance. Instance returns null until some instance has woken,
	/// and the most recently woken instance replaces any earlier one.
	/// </summary>
	private static InAppPurchaseParams g_instance;

	/// <summary>
	/// When true, a bonus offer that has been bought is removed from the available list and is left
	/// out again on every later UpdateOffers. When false, bonus offers stay available after
	/// purchase, and only the starter offer is dropped.
	/// </summary>
	public bool m_oneTimeOffers;
	/// <summary>
	/// Offered only while m_purchasedGoldStarterPack is false. UpdateOffers always adds it first,
	/// so when present it sits at index 0 of the available list.
	/// </summary>
	public InAppPurchaseParams.ExtraFreeData m_startBonusOffer = new InAppPurchaseParams.ExtraFreeData();
	/// <summary>
	/// Configured offers. OnLoadTweaks replaces this array, and its length is stored under the key
	/// m_bonusOffers.Length.
	/// </summary>
	public InAppPurchaseParams.ExtraFreeData[] m_bonusOffers = new InAppPurchaseParams.ExtraFreeData[0];
	private bool m_purchasedGoldStarterPack;
	/// <summary>
	/// Rebuilt by UpdateOffers and trimmed by ItemPurchased and DisableStarterPack. The GetExtra
	/// methods read only this list, never m_bonusOffers directly.
	/// </summary>
	private List<InAppPurchaseParams.ExtraFreeData> m_availableBonusOffers = new List<InAppPurchaseParams.ExtraFreeData>(16);
	/// <summary>
	/// GetID values of bought bonus offers. UpdateOffers prunes any ID that no configured offer
	/// produces any more.
	/// </summary>
	private List<int> m_purchasedBonusOffers = new List<int>(16);
	private bool m_bonusMessageShown;
	/// <summary>
	/// Hash of the last seen available-offer set. It starts at -1 so it differs from a first
	/// computed hash, and it is used to re-arm the bonus message when the set changes.
	/// </summary>
	private int m_lastBonusPackID = -1;
	
	/// <summary>
	/// Products flagged as most popular; IsMostPopular scans this array linearly.
	/// </summary>
	public Purchases.eProduct[] m_mostPopular;
	/// <summary>
	/// Gold granted by each gold pack, returned by GetGoldInPack and listed by WriteValues.
	/// </summary>
	public int m_goldPack1 = 30;
	public int m_goldPack2 = 65;
	public int m_goldPack3 = 145;
	public int m_goldPack4 = 350;
	public int m_goldPack5 = 1200;
	public int m_goldPack6 = 3400;

	/// <summary>
	/// Credits per credits pack. WriteValues logs these multiplied by 1000, so 500 is logged as
	/// 500000.
	/// </summary>
	public int m_creditsPack1 = 500;
	public int m_creditsPack2 = 1100;
	public int m_creditsPack3 = 2750;
	public int m_creditsPack4 = 6000;
	public int m_creditsPack5 = 12000;
	public int m_creditsPack6 = 25000;
	
	/// <summary>
	/// Research points per research pack, returned by GetResearchPointsInPack.
	/// </summary>
	public int m_researchPack1 = 250;
	public int m_researchPack2 = 750;
	public int m_researchPack3 = 5000;
	public int m_researchPack4 = 5000;
	
	/// <summary>
	/// Lifetimes in days of the timed items, returned by GetExpiryInDays; products not listed there
	/// get 0.
	/// </summary>
	public float m_xpBoost1ExpiryInDays = 3f;
	public float m_xpBoost2ExpiryInDays = 3f;
	public float m_rapierExpiryInDays = 7f;
	public float m_grenadesExpiryInDays = 7f;
	
	/// <summary>
	/// Lifetimes counted in missions for the four soldier products, returned by
	/// GetExpiryInMissions.
	/// </summary>
	public int m_soldier1ExpiryInMissions = 10;
	public int m_soldier2ExpiryInMissions = 15;
	public int m_soldier3ExpiryInMissions = 15;
	public int m_soldier4ExpiryInMissions = 15;

	/// <summary>
	/// Boost sizes returned by GetBoostAmount. WriteValues prints them as the label of each XP
	/// boost row.
	/// </summary>
	public float m_xpBoost1Amount = 0.25f;
	public float m_xpBoost2Amount = 1f;
	
	/// <summary>
	/// Level and weapon names given with each soldier product. The weapon strings are passed on as
	/// they are, and an unknown product yields an empty string.
	/// </summary>
	public int m_soldier1Level = 20;
	public int m_soldier2Level = 30;
	public string m_soldier1PrimaryWeapon = "M60";
	public string m_soldier2PrimaryWeapon = "M60";
	public string m_soldier1SecondaryWeapon = "SteyrAug";
	public string m_soldier2SecondaryWeapon = "Jackhammer";
	public int m_soldier3Level = 20;
	public int m_soldier4Level = 30;
	public string m_soldier3PrimaryWeapon = "M60";
	public string m_soldier4PrimaryWeapon = "M60";
	public string m_soldier3SecondaryWeapon = "SteyrAug";
	public string m_soldier4SecondaryWeapon = "Jackhammer";
	
	/// <summary>
	/// Health packs granted by HEALTH_PACK_1.
	/// </summary>
	public int m_numHealthPacks1 = 5;
	
	/// <summary>
	/// Per-product ordering scores returned by GetSortScore. The tweak profile stores them as
	/// bytes, so only values from 0 to 255 can be saved.
	/// </summary>
	public int m_sortScoreGold1 = 2;
	public int m_sortScoreGold2 = 1;
	public int m_sortScoreGold3;
	public int m_sortScoreGold4 = 3;
	public int m_sortScoreGold5 = 4;
	public int m_sortScoreGold6 = 5;
	
	public int m_sortScoreCredits1 = 2;
	public int m_sortScoreCredits2 = 1;
	public int m_sortScoreCredits3;
	public int m_sortScoreCredits4 = 3;
	public int m_sortScoreCredits5 = 4;
	public int m_sortScoreCredits6 = 5;
	
	public int m_sortScoreResearch1;
	public int m_sortScoreResearch2 = 1;
	public int m_sortScoreResearch3 = 2;
	public int m_sortScoreResearch4 = 3;
	
	public int m_sortScoreSoldier1;
	public int m_sortScoreSoldier2;
	public int m_sortScoreSoldier3;
	public int m_sortScoreSoldier4;
	
	public int m_sortScoreRapier1;
	public int m_sortScoreGrenades1;
	
	public int m_sortScoreXpBoost1 = 2;
	public int m_sortScoreXpBoost2 = 3;
	
	public int m_sortScoreHealth1;
	
	/// <summary>
	/// Gold prices of non-gold products, returned by GetGoldCost and logged by WriteValues.
	/// </summary>
	public int m_creditsPack1GoldCost = 1;
	public int m_creditsPack2GoldCost = 2;
	public int m_creditsPack3GoldCost = 3;
	public int m_creditsPack4GoldCost = 4;
	public int m_creditsPack5GoldCost = 5;
	public int m_creditsPack6GoldCost = 6;
	
	public int m_researchPack1GoldCost = 1;
	public int m_researchPack2GoldCost = 2;
	public int m_researchPack3GoldCost = 3;
	public int m_researchPack4GoldCost = 4;
	
	public int m_xpBoost1GoldCost = 1;
	public int m_xpBoost2GoldCost = 2;
	public int m_rapierGoldCost = 1;
	public int m_grenadesGoldCost = 2;
	public int m_soldier1GoldCost = 1;
	public int m_soldier2GoldCost = 2;
	public int m_soldier3GoldCost = 1;
	public int m_soldier4GoldCost = 2;
	public int m_healthGoldCost = 4;
	
	/// <summary>
	/// Exposed only through AllowPiratePurchases; nothing else in this class reads it.
	/// </summary>
	public bool m_allowPiratePurchases = true;
	
	// OfferWalls.
	public bool m_enableOfferWall = false;
	/// <summary>
	/// The offer-wall settings, like the cross-promotion ones below, are only exposed and carried
	/// through tweak save and load in this class. The enable flag is stored under the key
	/// m_enableOfferWalls, which differs from the field name.
	/// </summary>
	public int m_offerWallReward = 3;
	public int m_offerWallStartPage = 2;
	public bool m_enableOfferWallMoreButton = false;
	public bool m_enableOfferWallPrices = false;
	
	// Cross promotion App.
	public bool m_xOfferCountryFilterEnabled = true;
	public string m_xOfferCountries = "US";
	public string m_xOfferUrl = "market://details?id=com.example.crosspromo&referrer=example_xpromo";
	/// <summary>
	/// Stored and loaded like the other cross-promotion values; no logic in this class reads it.
	/// </summary>
	public int m_xOfferFrequency = 3;
	public bool m_xOfferTextEnabled = true;

	/// <summary>
	/// Registers this component as the shared instance returned by Instance().
	/// </summary>
	private void Awake ()
	{
		g_instance = this;
	}
	
	/// <summary>
	/// Writes every tuning value under a path named after this class. The bonus-offer count is
	/// written before the offers so OnLoadTweaks can size its array first. Each offer gets its own
	/// "Bonus" + index sub-path. The keys here must stay identical to those read in OnLoadTweaks.
	/// </summary>
	private void OnSaveTweaks (SaveProfileUtil profile)
	{
		profile.PushPath(typeof(InAppPurchaseParams).Name);
		
		profile.AddInt("m_bonusOffers.Length", this.m_bonusOffers.Length);
		// Offers are indexed from 0, so three offers are written as Bonus0, Bonus1 and Bonus2.
		for (int i = 0; i < this.m_bonusOffers.Length; i++)
		{
			this.m_bonusOffers[i].WriteToProfile("Bonus" + i, profile);
		}
		
		this.m_startBonusOffer.WriteToProfile("m_startBonusOffer", profile);
		
		profile.SerialiseValue<Purchases.eProduct[]>("m_mostPopular", ref this.m_mostPopular);
		
		profile.SerialiseValue<int>("m_goldPack1", ref this.m_goldPack1);
		profile.SerialiseValue<int>("m_goldPack2", ref this.m_goldPack2);
		profile.SerialiseValue<int>("m_goldPack3", ref this.m_goldPack3);
		profile.SerialiseValue<int>("m_goldPack4", ref this.m_goldPack4);
		profile.SerialiseValue<int>("m_goldPack5", ref this.m_goldPack5);
		profile.SerialiseValue<int>("m_goldPack6", ref this.m_goldPack6);

		profile.SerialiseValue<int>("m_creditsPack1", ref this.m_creditsPack1);
		profile.SerialiseValue<int>("m_creditsPack2", ref this.m_creditsPack2);
		profile.SerialiseValue<int>("m_creditsPack3", ref this.m_creditsPack3);
		profile.SerialiseValue<int>("m_creditsPack4", ref this.m_creditsPack4);
		profile.SerialiseValue<int>("m_creditsPack5", ref this.m_creditsPack5);
		profile.SerialiseValue<int>("m_creditsPack6", ref this.m_creditsPack6);
		
		profile.SerialiseValue<int>("m_researchPack1", ref this.m_researchPack1);
		profile.SerialiseValue<int>("m_researchPack2", ref this.m_researchPack2);
		profile.SerialiseValue<int>("m_researchPack3", ref this.m_researchPack3);
		
		profile.SerialiseValue<float>("m_xpBoost1ExpiryInDays", ref this.m_xpBoost1ExpiryInDays);
		profile.SerialiseValue<float>("m_xpBoost2ExpiryInDays", ref this.m_xpBoost2ExpiryInDays);
		profile.SerialiseValue<float>("m_rapierExpiryInDays", ref this.m_rapierExpiryInDays);
		profile.SerialiseValue<float>("m_grenadesExpiryInDays", ref this.m_grenadesExpiryInDays);
		
		profile.SerialiseValue<int>("m_soldier1ExpiryInMissions", ref this.m_soldier1ExpiryInMissions);
		profile.SerialiseValue<int>("m_soldier2ExpiryInMissions", ref this.m_soldier2ExpiryInMissions);
		profile.SerialiseValue<int>("m_soldier3ExpiryInMissions", ref this.m_soldier3ExpiryInMissions);
		profile.SerialiseValue<int>("m_soldier4ExpiryInMissions", ref this.m_soldier4ExpiryInMissions);
		
		profile.SerialiseValue<float>("m_xpBoost1Amount", ref this.m_xpBoost1Amount);
		profile.SerialiseValue<float>("m_xpBoost2Amount", ref this.m_xpBoost2Amount);
		
		profile.SerialiseValue<int>("m_soldier1Level", ref this.m_soldier1Level);
		profile.SerialiseValue<int>("m_soldier2Level", ref this.m_soldier2Level);
		profile.SerialiseValue<int>("m_soldier3Level", ref this.m_soldier3Level);
		profile.SerialiseValue<int>("m_soldier4Level", ref this.m_soldier4Level);
		profile.SerialiseValue<string>("m_soldier1PrimaryWeapon", ref this.m_soldier1PrimaryWeapon);
		profile.SerialiseValue<string>("m_soldier2PrimaryWeapon", ref this.m_soldier2PrimaryWeapon);
		profile.SerialiseValue<string>("m_soldier3PrimaryWeapon", ref this.m_soldier3PrimaryWeapon);
		profile.SerialiseValue<string>("m_soldier4PrimaryWeapon", ref this.m_soldier4PrimaryWeapon);
		profile.SerialiseValue<string>("m_soldier1SecondaryWeapon", ref this.m_soldier1SecondaryWeapon);
		profile.SerialiseValue<string>("m_soldier2SecondaryWeapon", ref this.m_soldier2SecondaryWeapon);
		profile.SerialiseValue<string>("m_soldier3SecondaryWeapon", ref this.m_soldier3SecondaryWeapon);
		profile.SerialiseValue<string>("m_soldier4SecondaryWeapon", ref this.m_soldier4SecondaryWeapon);
		
		profile.SerialiseValue<int>("m_numHealthPacks1", ref this.m_numHealthPacks1);
		
		profile.SerialiseValue<int>("m_creditsPack1GoldCost", ref this.m_creditsPack1GoldCost);
		profile.SerialiseValue<int>("m_creditsPack2GoldCost", ref this.m_creditsPack2GoldCost);
		profile.SerialiseValue<int>("m_creditsPack3GoldCost", ref this.m_creditsPack3GoldCost);
		profile.SerialiseValue<int>("m_creditsPack4GoldCost", ref this.m_creditsPack4GoldCost);
		profile.SerialiseValue<int>("m_creditsPack5GoldCost", ref this.m_creditsPack5GoldCost);
		profile.SerialiseValue<int>("m_creditsPack6GoldCost", ref this.m_creditsPack6GoldCost);
		
		profile.SerialiseValue<int>("m_researchPack1GoldCost", ref this.m_researchPack1GoldCost);
		profile.SerialiseValue<int>("m_researchPack2GoldCost", ref this.m_researchPack2GoldCost);
		profile.SerialiseValue<int>("m_researchPack3GoldCost", ref this.m_researchPack3GoldCost);
		
		profile.SerialiseValue<int>("m_xpBoost1GoldCost", ref this.m_xpBoost1GoldCost);
		profile.SerialiseValue<int>("m_xpBoost2GoldCost", ref this.m_xpBoost2GoldCost);
		profile.SerialiseValue<int>("m_rapierGoldCost", ref this.m_rapierGoldCost);
		profile.SerialiseValue<int>("m_grenadesGoldCost", ref this.m_grenadesGoldCost);
		profile.SerialiseValue<int>("m_soldier1GoldCost", ref this.m_soldier1GoldCost);
		profile.SerialiseValue<int>("m_soldier2GoldCost", ref this.m_soldier2GoldCost);
		profile.SerialiseValue<int>("m_soldier3GoldCost", ref this.m_soldier3GoldCost);
		profile.SerialiseValue<int>("m_soldier4GoldCost", ref this.m_soldier4GoldCost);
		profile.SerialiseValue<int>("m_healthGoldCost", ref this.m_healthGoldCost);
		
		// Convert.ToByte throws for values outside 0 to 255. The empty catch then swallows the
		// exception, so every score after the failing one is left out of the saved profile, while
		// the save itself goes on with the offer-wall values.
		try
		{
			profile.AddValue<byte>("m_sortScoreGold1", Convert.ToByte(this.m_sortScoreGold1));
			profile.AddValue<byte>("m_sortScoreGold2", Convert.ToByte(this.m_sortScoreGold2));
			profile.AddValue<byte>("m_sortScoreGold3", Convert.ToByte(this.m_sortScoreGold3));
			profile.AddValue<byte>("m_sortScoreGold4", Convert.ToByte(this.m_sortScoreGold4));
			profile.AddValue<byte>("m_sortScoreGold5", Convert.ToByte(this.m_sortScoreGold5));
			profile.AddValue<byte>("m_sortScoreGold6", Convert.ToByte(this.m_sortScoreGold6));
			
			profile.AddValue<byte>("m_sortScoreCredits1", Convert.ToByte(this.m_sortScoreCredits1));
			profile.AddValue<byte>("m_sortScoreCredits2", Convert.ToByte(this.m_sortScoreCredits2));
			profile.AddValue<byte>("m_sortScoreCredits3", Convert.ToByte(this.m_sortScoreCredits3));
			profile.AddValue<byte>("m_sortScoreCredits4", Convert.ToByte(this.m_sortScoreCredits4));
			profile.AddValue<byte>("m_sortScoreCredits5", Convert.ToByte(this.m_sortScoreCredits5));
			profile.AddValue<byte>("m_sortScoreCredits6", Convert.ToByte(this.m_sortScoreCredits6));
			
			profile.AddValue<byte>("m_sortScoreResearch1", Convert.ToByte(this.m_sortScoreResearch1));
			profile.AddValue<byte>("m_sortScoreResearch2", Convert.ToByte(this.m_sortScoreResearch2));
			profile.AddValue<byte>("m_sortScoreResearch3", Convert.ToByte(this.m_sortScoreResearch3));
			
			profile.AddValue<byte>("m_sortScoreSoldier1", Convert.ToByte(this.m_sortScoreSoldier1));
			profile.AddValue<byte>("m_sortScoreSoldier2", Convert.ToByte(this.m_sortScoreSoldier2));
			profile.AddValue<byte>("m_sortScoreSoldier3", Convert.ToByte(this.m_sortScoreSoldier3));
			profile.AddValue<byte>("m_sortScoreSoldier4", Convert.ToByte(this.m_sortScoreSoldier4));
			
			profile.AddValue<byte>("m_sortScoreRapier1", Convert.ToByte(this.m_sortScoreRapier1));
			profile.AddValue<byte>("m_sortScoreGrenades1", Convert.ToByte(this.m_sortScoreGrenades1));
			
			profile.AddValue<byte>("m_sortScoreXpBoost1", Convert.ToByte(this.m_sortScoreXpBoost1));
			profile.AddValue<byte>("m_sortScoreXpBoost2", Convert.ToByte(this.m_sortScoreXpBoost2));
			
			profile.AddValue<byte>("m_sortScoreHealth1", Convert.ToByte(this.m_sortScoreHealth1));
		}
		catch (Exception)
		{
		}
		
		// OfferWall.
		profile.SerialiseValue<bool>("m_enableOfferWalls", ref this.m_enableOfferWall);
		// These writes follow the sort-score block, so they run whether or not that block threw.
		profile.SerialiseValue<int>("m_offerWallReward", ref this.m_offerWallReward);
		profile.SerialiseValue<int>("m_offerWallStartPage", ref this.m_offerWallStartPage);
		profile.SerialiseValue<bool>("m_enableOfferWallMoreButton", ref this.m_enableOfferWallMoreButton);
		profile.SerialiseValue<bool>("m_enableOfferWallPrices", ref this.m_enableOfferWallPrices);
		profile.SerialiseValue<bool>("m_oneTimeOffers", ref this.m_oneTimeOffers);
		
		
		// Cross promotion App.
		profile.SerialiseValue<bool>("m_xOfferCountryFilterEnabled", ref this.m_xOfferCountryFilterEnabled);
		profile.SerialiseValue<string>("m_xOfferCountries", ref this.m_xOfferCountries);
		profile.SerialiseValue<string>("m_xOfferUrl", ref this.m_xOfferUrl);
		profile.SerialiseValue<int>("m_xOfferFrequency", ref this.m_xOfferFrequency);
		profile.SerialiseValue<bool>("m_xOfferTextEnabled", ref this.m_xOfferTextEnabled);

		// Closes the path opened at the top; all keys above are nested under the class name.
		profile.PopPath();
	}
	
	/// <summary>
	/// Reads the tuning values back under the same class-named path. m_bonusOffers is replaced by a
	/// fresh array, while m_startBonusOffer keeps its object and only has its fields overwritten.
	/// m_availableBonusOffers still holds the previous offer objects until UpdateOffers runs again.
	/// </summary>
	private void OnLoadTweaks (LoadProfileUtil profile)
	{
		profile.PushPath(typeof(InAppPurchaseParams).Name);
		
		// A missing count reads as 0, which leaves an empty offer array and skips the loop.
		int count = profile.GetInt("m_bonusOffers.Length", 0);
		this.m_bonusOffers = new InAppPurchaseParams.ExtraFreeData[count];
		
		for (int i = 0; i < count; i++)
		{
			// Each slot needs a new object, because the array from the line above starts filled
			// with nulls.
			this.m_bonusOffers[i] = new InAppPurchaseParams.ExtraFreeData();
			this.m_bonusOffers[i].ReadFromProfile("Bonus" + i, profile);
		}
		
		this.m_startBonusOffer.ReadFromProfile("m_startBonusOffer", profile);
		
		profile.SerialiseValue<Purchases.eProduct[]>("m_mostPopular", ref this.m_mostPopular);
		
		profile.SerialiseValue<int>("m_goldPack1", ref this.m_goldPack1);
		profile.SerialiseValue<int>("m_goldPack2", ref this.m_goldPack2);
		profile.SerialiseValue<int>("m_goldPack3", ref this.m_goldPack3);
		profile.SerialiseValue<int>("m_goldPack4", ref this.m_goldPack4);
		profile.SerialiseValue<int>("m_goldPack5", ref this.m_goldPack5);
		profile.SerialiseValue<int>("m_goldPack6", ref this.m_goldPack6);
		
		profile.SerialiseValue<int>("m_creditsPack1", ref this.m_creditsPack1);
		profile.SerialiseValue<int>("m_creditsPack2", ref this.m_creditsPack2);
		profile.SerialiseValue<int>("m_creditsPack3", ref this.m_creditsPack3);
		profile.SerialiseValue<int>("m_creditsPack4", ref this.m_creditsPack4);
		profile.SerialiseValue<int>("m_creditsPack5", ref this.m_creditsPack5);
		profile.SerialiseValue<int>("m_creditsPack6", ref this.m_creditsPack6);
		
		profile.SerialiseValue<int>("m_researchPack1", ref this.m_researchPack1);
		profile.SerialiseValue<int>("m_researchPack2", ref this.m_researchPack2);
		profile.SerialiseValue<int>("m_researchPack3", ref this.m_researchPack3);
		
		profile.SerialiseValue<float>("m_xpBoost1ExpiryInDays", ref this.m_xpBoost1ExpiryInDays);
		profile.SerialiseValue<float>("m_xpBoost2ExpiryInDays", ref this.m_xpBoost2ExpiryInDays);
		profile.SerialiseValue<float>("m_rapierExpiryInDays", ref this.m_rapierExpiryInDays);
		profile.SerialiseValue<float>("m_grenadesExpiryInDays", ref this.m_grenadesExpiryInDays);
		
		profile.SerialiseValue<int>("m_soldier1ExpiryInMissions", ref this.m_soldier1ExpiryInMissions);
		profile.SerialiseValue<int>("m_soldier2ExpiryInMissions", ref this.m_soldier2ExpiryInMissions);
		profile.SerialiseValue<int>("m_soldier3ExpiryInMissions", ref this.m_soldier3ExpiryInMissions);
		profile.SerialiseValue<int>("m_soldier4ExpiryInMissions", ref this.m_soldier4ExpiryInMissions);
		
		profile.SerialiseValue<float>("m_xpBoost1Amount", ref this.m_xpBoost1Amount);
		profile.SerialiseValue<float>("m_xpBoost2Amount", ref this.m_xpBoost2Amount);
		
		profile.SerialiseValue<int>("m_soldier1Level", ref this.m_soldier1Level);
		profile.SerialiseValue<int>("m_soldier2Level", ref this.m_soldier2Level);
		profile.SerialiseValue<string>("m_soldier1PrimaryWeapon", ref this.m_soldier1PrimaryWeapon);
		profile.SerialiseValue<string>("m_soldier2PrimaryWeapon", ref this.m_soldier2PrimaryWeapon);
		profile.SerialiseValue<string>("m_soldier1SecondaryWeapon", ref this.m_soldier1SecondaryWeapon);
		profile.SerialiseValue<string>("m_soldier2SecondaryWeapon", ref this.m_soldier2SecondaryWeapon);
		profile.SerialiseValue<int>("m_soldier3Level", ref this.m_soldier3Level);
		profile.SerialiseValue<int>("m_soldier4Level", ref this.m_soldier4Level);
		profile.SerialiseValue<string>("m_soldier3PrimaryWeapon", ref this.m_soldier3PrimaryWeapon);
		profile.SerialiseValue<string>("m_soldier4PrimaryWeapon", ref this.m_soldier4PrimaryWeapon);
		profile.SerialiseValue<string>("m_soldier3SecondaryWeapon", ref this.m_soldier3SecondaryWeapon);
		profile.SerialiseValue<string>("m_soldier4SecondaryWeapon", ref this.m_soldier4SecondaryWeapon);
		
		profile.SerialiseValue<int>("m_numHealthPacks1", ref this.m_numHealthPacks1);
		
		profile.SerialiseValue<int>("m_creditsPack1GoldCost", ref this.m_creditsPack1GoldCost);
		profile.SerialiseValue<int>("m_creditsPack2GoldCost", ref this.m_creditsPack2GoldCost);
		profile.SerialiseValue<int>("m_creditsPack3GoldCost", ref this.m_creditsPack3GoldCost);
		profile.SerialiseValue<int>("m_creditsPack4GoldCost", ref this.m_creditsPack4GoldCost);
		profile.SerialiseValue<int>("m_creditsPack5GoldCost", ref this.m_creditsPack5GoldCost);
		profile.SerialiseValue<int>("m_creditsPack6GoldCost", ref this.m_creditsPack6GoldCost);
		
		profile.SerialiseValue<int>("m_researchPack1GoldCost", ref this.m_researchPack1GoldCost);
		profile.SerialiseValue<int>("m_researchPack2GoldCost", ref this.m_researchPack2GoldCost);
		profile.SerialiseValue<int>("m_researchPack3GoldCost", ref this.m_researchPack3GoldCost);
		
		profile.SerialiseValue<int>("m_xpBoost1GoldCost", ref this.m_xpBoost1GoldCost);
		profile.SerialiseValue<int>("m_xpBoost2GoldCost", ref this.m_xpBoost2GoldCost);
		profile.SerialiseValue<int>("m_rapierGoldCost", ref this.m_rapierGoldCost);
		profile.SerialiseValue<int>("m_grenadesGoldCost", ref this.m_grenadesGoldCost);
		profile.SerialiseValue<int>("m_soldier1GoldCost", ref this.m_soldier1GoldCost);
		profile.SerialiseValue<int>("m_soldier2GoldCost", ref this.m_soldier2GoldCost);
		profile.SerialiseValue<int>("m_soldier3GoldCost", ref this.m_soldier3GoldCost);
		profile.SerialiseValue<int>("m_soldier4GoldCost", ref this.m_soldier4GoldCost);
		profile.SerialiseValue<int>("m_healthGoldCost", ref this.m_healthGoldCost);
		
		// Each stored value is unboxed as a byte and widened to int. If any read throws, for
		// example when the stored object is not a byte, the catch swallows it. The scores read
		// before that point keep their loaded values, and the rest keep their current values.
		try
		{
			this.m_sortScoreGold1 = (byte)profile.GetValue("m_sortScoreGold1", typeof(byte));
			this.m_sortScoreGold2 = (byte)profile.GetValue("m_sortScoreGold2", typeof(byte));
			this.m_sortScoreGold3 = (byte)profile.GetValue("m_sortScoreGold3", typeof(byte));
			this.m_sortScoreGold4 = (byte)profile.GetValue("m_sortScoreGold4", typeof(byte));
			this.m_sortScoreGold5 = (byte)profile.GetValue("m_sortScoreGold5", typeof(byte));
			this.m_sortScoreGold6 = (byte)profile.GetValue("m_sortScoreGold6", typeof(byte));
			
			this.m_sortScoreCredits1 = (byte)profile.GetValue("m_sortScoreCredits1", typeof(byte));
			this.m_sortScoreCredits2 = (byte)profile.GetValue("m_sortScoreCredits2", typeof(byte));
			this.m_sortScoreCredits3 = (byte)profile.GetValue("m_sortScoreCredits3", typeof(byte));
			this.m_sortScoreCredits4 = (byte)profile.GetValue("m_sortScoreCredits4", typeof(byte));
			this.m_sortScoreCredits5 = (byte)profile.GetValue("m_sortScoreCredits5", typeof(byte));
			this.m_sortScoreCredits6 = (byte)profile.GetValue("m_sortScoreCredits6", typeof(byte));
			
			this.m_sortScoreResearch1 = (byte)profile.GetValue("m_sortScoreResearch1", typeof(byte));
			this.m_sortScoreResearch2 = (byte)profile.GetValue("m_sortScoreResearch2", typeof(byte));
			this.m_sortScoreResearch3 = (byte)profile.GetValue("m_sortScoreResearch3", typeof(byte));
			
			this.m_sortScoreSoldier1 = (byte)profile.GetValue("m_sortScoreSoldier1", typeof(byte));
			this.m_sortScoreSoldier2 = (byte)profile.GetValue("m_sortScoreSoldier2", typeof(byte));
			this.m_sortScoreSoldier3 = (byte)profile.GetValue("m_sortScoreSoldier3", typeof(byte));
			this.m_sortScoreSoldier4 = (byte)profile.GetValue("m_sortScoreSoldier4", typeof(byte));
			
			this.m_sortScoreRapier1 = (byte)profile.GetValue("m_sortScoreRapier1", typeof(byte));
			this.m_sortScoreGrenades1 = (byte)profile.GetValue("m_sortScoreGrenades1", typeof(byte));
			
			this.m_sortScoreXpBoost1 = (byte)profile.GetValue("m_sortScoreXpBoost1", typeof(byte));
			this.m_sortScoreXpBoost2 = (byte)profile.GetValue("m_sortScoreXpBoost2", typeof(byte));

			this.m_sortScoreHealth1 = (byte)profile.GetValue("m_sortScoreHealth1", typeof(byte));
		}
		catch (Exception)
		{
		}
		
		// OfferWall.
		profile.SerialiseValue<bool>("m_enableOfferWalls", ref this.m_enableOfferWall);
		// The offer-wall and cross-promotion reads run after the try block, so a failed sort-score
		// read does not stop them.
		profile.SerialiseValue<int>("m_offerWallReward", ref this.m_offerWallReward);
		profile.SerialiseValue<int>("m_offerWallStartPage", ref this.m_offerWallStartPage);
		profile.SerialiseValue<bool>("m_enableOfferWallMoreButton", ref this.m_enableOfferWallMoreButton);
		profile.SerialiseValue<bool>("m_enableOfferWallPrices", ref this.m_enableOfferWallPrices);
		profile.SerialiseValue<bool>("m_oneTimeOffers", ref this.m_oneTimeOffers);
		
		// Cross promotion App.
		profile.SerialiseValue<bool>("m_xOfferCountryFilterEnabled", ref this.m_xOfferCountryFilterEnabled);
		profile.SerialiseValue<string>("m_xOfferCountries", ref this.m_xOfferCountries);
		profile.SerialiseValue<string>("m_xOfferUrl", ref this.m_xOfferUrl);
		profile.SerialiseValue<int>("m_xOfferFrequency", ref this.m_xOfferFrequency);
		profile.SerialiseValue<bool>("m_xOfferTextEnabled", ref this.m_xOfferTextEnabled);
		
		profile.PopPath();
	}
	
	/// <summary>
	/// Saves player progress at the caller's current path, unlike the tweak handlers, which push
	/// their own path. The four keys must match OnLoadProfile.
	/// </summary>
	private void OnSaveProfile (SaveProfileUtil profile)
	{
		profile.SerialiseValue<List<int>>("m_purchasedBonusOffers", ref this.m_purchasedBonusOffers);
		profile.SerialiseValue<bool>("m_purchasedGoldStarterPack", ref this.m_purchasedGoldStarterPack);
		profile.SerialiseValue<bool>("m_bonusMessageShown", ref this.m_bonusMessageShown);
		profile.SerialiseValue<int>("m_lastBonusPackID", ref this.m_lastBonusPackID);
	}
	
	/// <summary>
	/// After reading player state, it rebuilds the available offers so purchased and starter flags
	/// take effect. This step also lets UpdateOffers compare the fresh offer-set hash with the
	/// loaded m_lastBonusPackID.
	/// </summary>
	private void OnLoadProfile (LoadProfileUtil profile)
	{
		profile.SerialiseValue<List<int>>("m_purchasedBonusOffers", ref this.m_purchasedBonusOffers);
		profile.SerialiseValue<bool>("m_purchasedGoldStarterPack", ref this.m_purchasedGoldStarterPack);
		profile.SerialiseValue<bool>("m_bonusMessageShown", ref this.m_bonusMessageShown);
		profile.SerialiseValue<int>("m_lastBonusPackID", ref this.m_lastBonusPackID);
		
		this.UpdateOffers();
	}
	
	/// <summary>
	/// After a reset, the available list is recomputed from whatever player state the fields now
	/// hold.
	/// </summary>
	private void OnResetProfile ()
	{
		this.UpdateOffers();
	}
	
	/// <summary>
	/// Rebuilds m_availableBonusOffers in a fixed order: starter offer first if not yet bought,
	/// then configured offers not excluded by the one-time rule. It drops purchased IDs that no
	/// configured offer produces any more. It then hashes the IDs of the available set so that a
	/// changed set re-arms the bonus message.
	/// </summary>
	private void UpdateOffers ()
	{
		this.m_availableBonusOffers.Clear();
		
		if (!this.m_purchasedGoldStarterPack)
		{
			this.m_availableBonusOffers.Add(this.m_startBonusOffer);
		}
		
		List<int> allIDs = new List<int>(16);
		for (int i = 0; i < this.m_bonusOffers.Length; i++)
		{
			int id = this.m_bonusOffers[i].GetID();
			
			// With one-time offers off, every configured offer is added even when bought. With
			// them on, offers whose ID is in the purchased list are skipped.
			if (!this.m_oneTimeOffers || !this.m_purchasedBonusOffers.Contains(id))
			{
				this.m_availableBonusOffers.Add(this.m_bonusOffers[i]);
			}
			
			// Every configured ID is collected, bought or not, so the pruning below only removes
			// IDs of offers that are no longer configured.
			allIDs.Add(id);
		}
		
		// Walks backwards so RemoveAt does not shift the entries still to be checked.
		for (int i = this.m_purchasedBonusOffers.Count-1; i >= 0; --i)
		{
			if (!allIDs.Contains(this.m_purchasedBonusOffers[i]))
			{
				this.m_purchasedBonusOffers.RemoveAt(i);
			}
		}
		
		// Hash all the ID's together to see if we have a new set of bonus packs to offfer.
		string hashString = string.Empty;
		// Concatenates the integer IDs in list order, minus signs included. The same offers in a
		// different order therefore give a different string and hash.
		for (int i = 0; i < this.m_availableBonusOffers.Count; i++)
		{
			hashString += this.m_availableBonusOffers[i].GetID();
		}
		
		int hash = hashString.GetHashCode();
			
		// Re-arms the message only when it was already shown, the new set is not empty and its
		// hash differs from the stored one. An empty set never re-arms it, but its hash is still
		// stored below.
		if (this.m_bonusMessageShown && this.m_availableBonusOffers.Count > 0 && hash != this.m_lastBonusPackID)
		{
			this.m_bonusMessageShown = false;
		}
		
		this.m_lastBonusPackID = hash;
	}
	
	/// <summary>
	/// Marks the starter offer as bought and removes that exact object from the available list. If
	/// it is not in the list, Remove does nothing.
	/// </summary>
	public void DisableStarterPack ()
	{
		this.m_purchasedGoldStarterPack = true;
		this.m_availableBonusOffers.Remove(this.m_startBonusOffer);
	}
	
	/// <summary>
	/// Maps a gold pack to its configured gold amount; any other product returns 0.
	/// </summary>
	public int GetGoldInPack (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.GOLD_PACK_1:
			return this.m_goldPack1;
		case Purchases.eProduct.GOLD_PACK_2:
			return this.m_goldPack2;
		case Purchases.eProduct.GOLD_PACK_3:
			return this.m_goldPack3;
		case Purchases.eProduct.GOLD_PACK_4:
			return this.m_goldPack4;
		case Purchases.eProduct.GOLD_PACK_5:
			return this.m_goldPack5;
		case Purchases.eProduct.GOLD_PACK_6:
			return this.m_goldPack6;				
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Maps a credits pack to its raw credits field, without the 1000 factor that WriteValues
	/// applies for logging. Other products return 0.
	/// </summary>
	public int GetCreditsInPack (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.CREDITS_PACK_1:
			return this.m_creditsPack1;
		case Purchases.eProduct.CREDITS_PACK_2:
			return this.m_creditsPack2;
		case Purchases.eProduct.CREDITS_PACK_3:
			return this.m_creditsPack3;
		case Purchases.eProduct.CREDITS_PACK_4:
			return this.m_creditsPack4;
		case Purchases.eProduct.CREDITS_PACK_5:
			return this.m_creditsPack5;
		case Purchases.eProduct.CREDITS_PACK_6:
			return this.m_creditsPack6;			
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Maps RESEARCH_PACK_1 to _4 to their point amounts; other products return 0.
	/// </summary>
	public int GetResearchPointsInPack (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.RESEARCH_PACK_1:
			return this.m_researchPack1;
		case Purchases.eProduct.RESEARCH_PACK_2:
			return this.m_researchPack2;
		case Purchases.eProduct.RESEARCH_PACK_3:
			return this.m_researchPack3;		
		case Purchases.eProduct.RESEARCH_PACK_4:
			return this.m_researchPack4;					
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Only the two XP boosts, the rapier and the grenades have day-based expiry here; every other
	/// product returns 0.
	/// </summary>
	public float GetExpiryInDays (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.XP_BOOST_1:
			return this.m_xpBoost1ExpiryInDays;
		case Purchases.eProduct.XP_BOOST_2:
			return this.m_xpBoost2ExpiryInDays;
		case Purchases.eProduct.RAPIER_1:
			return this.m_rapierExpiryInDays;
		case Purchases.eProduct.GRENADES_1:
			return this.m_grenadesExpiryInDays;
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Only the four soldier products have mission-based expiry; every other product returns 0.
	/// </summary>
	public int GetExpiryInMissions (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.SOLDIER_1:
			return this.m_soldier1ExpiryInMissions;
		case Purchases.eProduct.SOLDIER_2:
			return this.m_soldier2ExpiryInMissions;
		case Purchases.eProduct.SOLDIER_3:
			return this.m_soldier3ExpiryInMissions;
		case Purchases.eProduct.SOLDIER_4:
			return this.m_soldier4ExpiryInMissions;
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Returns the configured boost for the two XP boost products and 0 for all others.
	/// </summary>
	public float GetBoostAmount (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.XP_BOOST_1:
			return this.m_xpBoost1Amount;
		case Purchases.eProduct.XP_BOOST_2:
			return this.m_xpBoost2Amount;
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Returns the soldier's configured level, or 0 for non-soldier products.
	/// </summary>
	public int GetSoldierLevel (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.SOLDIER_1:
			return this.m_soldier1Level;
		case Purchases.eProduct.SOLDIER_2:
			return this.m_soldier2Level;
		case Purchases.eProduct.SOLDIER_3:
			return this.m_soldier3Level;
		case Purchases.eProduct.SOLDIER_4:
			return this.m_soldier4Level;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Returns string.Empty, not null, for non-soldier products, so callers need to test for an
	/// empty string.
	/// </summary>
	public string GetSoldierPrimaryWeapon (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.SOLDIER_1:
			return this.m_soldier1PrimaryWeapon;
		case Purchases.eProduct.SOLDIER_2:
			return this.m_soldier2PrimaryWeapon;
		case Purchases.eProduct.SOLDIER_3:
			return this.m_soldier3PrimaryWeapon;
		case Purchases.eProduct.SOLDIER_4:
			return this.m_soldier4PrimaryWeapon;
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Same mapping as the primary weapon lookup, with string.Empty for any non-soldier product.
	/// </summary>
	public string GetSoldierSecondaryWeapon (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.SOLDIER_1:
			return this.m_soldier1SecondaryWeapon;
		case Purchases.eProduct.SOLDIER_2:
			return this.m_soldier2SecondaryWeapon;
		case Purchases.eProduct.SOLDIER_3:
			return this.m_soldier3SecondaryWeapon;
		case Purchases.eProduct.SOLDIER_4:
			return this.m_soldier4SecondaryWeapon;
		default:
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Only HEALTH_PACK_1 carries a health-pack count; other products return 0.
	/// </summary>
	public int GetNumHealthPacks (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.HEALTH_PACK_1:
			return this.m_numHealthPacks1;
		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Several products share a score of 0 by default (for example GOLD_PACK_3, CREDITS_PACK_3 and
	/// every soldier), and unlisted products also return 0. Any ordering built on this value has to
	/// handle ties.
	/// </summary>
	public int GetSortScore (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.GOLD_PACK_1:
			return this.m_sortScoreGold1;
		case Purchases.eProduct.GOLD_PACK_2:
			return this.m_sortScoreGold2;
		case Purchases.eProduct.GOLD_PACK_3:
			return this.m_sortScoreGold3;
		case Purchases.eProduct.GOLD_PACK_4:
			return this.m_sortScoreGold4;
		case Purchases.eProduct.GOLD_PACK_5:
			return this.m_sortScoreGold5;		
		case Purchases.eProduct.GOLD_PACK_6:
			return this.m_sortScoreGold6;			
			
		case Purchases.eProduct.CREDITS_PACK_1:
			return this.m_sortScoreCredits1;
		case Purchases.eProduct.CREDITS_PACK_2:
			return this.m_sortScoreCredits2;
		case Purchases.eProduct.CREDITS_PACK_3:
			return this.m_sortScoreCredits3;
		case Purchases.eProduct.CREDITS_PACK_4:
			return this.m_sortScoreCredits4;
		case Purchases.eProduct.CREDITS_PACK_5:
			return this.m_sortScoreCredits5;
		case Purchases.eProduct.CREDITS_PACK_6:
			return this.m_sortScoreCredits6;
			
		case Purchases.eProduct.RESEARCH_PACK_1:
			return this.m_sortScoreResearch1;
		case Purchases.eProduct.RESEARCH_PACK_2:
			return this.m_sortScoreResearch2;
		case Purchases.eProduct.RESEARCH_PACK_3:
			return this.m_sortScoreResearch3;		
		case Purchases.eProduct.RESEARCH_PACK_4:
			return this.m_sortScoreResearch4;		
			
		case Purchases.eProduct.SOLDIER_1:
			return this.m_sortScoreSoldier1;
		case Purchases.eProduct.SOLDIER_2:
			return this.m_sortScoreSoldier2;
		case Purchases.eProduct.SOLDIER_3:
			return this.m_sortScoreSoldier3;
		case Purchases.eProduct.SOLDIER_4:
			return this.m_sortScoreSoldier4;
			
		case Purchases.eProduct.RAPIER_1:
			return this.m_sortScoreRapier1;
		case Purchases.eProduct.GRENADES_1:
			return this.m_sortScoreGrenades1;
			
		case Purchases.eProduct.XP_BOOST_1:
			return this.m_sortScoreXpBoost1;
		case Purchases.eProduct.XP_BOOST_2:
			return this.m_sortScoreXpBoost2;

		case Purchases.eProduct.HEALTH_PACK_1:
			return this.m_sortScoreHealth1;				

		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Gold packs are not listed, so they and any other unlisted product return a gold cost of 0.
	/// </summary>
	public int GetGoldCost (Purchases.eProduct pack)
	{
		switch (pack)
		{
		case Purchases.eProduct.CREDITS_PACK_1:
			return this.m_creditsPack1GoldCost;
		case Purchases.eProduct.CREDITS_PACK_2:
			return this.m_creditsPack2GoldCost;
		case Purchases.eProduct.CREDITS_PACK_3:
			return this.m_creditsPack3GoldCost;
		case Purchases.eProduct.CREDITS_PACK_4:
			return this.m_creditsPack4GoldCost;
		case Purchases.eProduct.CREDITS_PACK_5:
			return this.m_creditsPack5GoldCost;
		case Purchases.eProduct.CREDITS_PACK_6:
			return this.m_creditsPack6GoldCost;
			
		case Purchases.eProduct.RESEARCH_PACK_1:
			return this.m_researchPack1GoldCost;
		case Purchases.eProduct.RESEARCH_PACK_2:
			return this.m_researchPack2GoldCost;
		case Purchases.eProduct.RESEARCH_PACK_3:
			return this.m_researchPack3GoldCost;
		case Purchases.eProduct.RESEARCH_PACK_4:
			return this.m_researchPack4GoldCost;
			
		case Purchases.eProduct.SOLDIER_1:
			return this.m_soldier1GoldCost;
		case Purchases.eProduct.SOLDIER_2:
			return this.m_soldier2GoldCost;
		case Purchases.eProduct.SOLDIER_3:
			return this.m_soldier3GoldCost;
		case Purchases.eProduct.SOLDIER_4:
			return this.m_soldier4GoldCost;
			
		case Purchases.eProduct.RAPIER_1:
			return this.m_rapierGoldCost;
		case Purchases.eProduct.GRENADES_1:
			return this.m_grenadesGoldCost;
			
		case Purchases.eProduct.XP_BOOST_1:
			return this.m_xpBoost1GoldCost;
		case Purchases.eProduct.XP_BOOST_2:
			return this.m_xpBoost2GoldCost;

		case Purchases.eProduct.HEALTH_PACK_1:
			return this.m_healthGoldCost;				

		default:
			return 0;
		}
	}
	
	/// <summary>
	/// Returns the tuned flag unchanged; it is not part of the tweak save or load.
	/// </summary>
	public bool AllowPiratePurchases ()
	{
		return this.m_allowPiratePurchases;
	}
	
	/// <summary>
	/// Finds the first available offer for the product, records its ID as purchased, and returns
	/// after that single match. When the starter offer is present it is at index 0, so a purchase
	/// of its product matches the starter first. The matched entry is removed once: under the
	/// one-time rule for any offer, or, with that rule off, only when the product is the starter's.
	/// </summary>
	public void ItemPurchased (Purchases.eProduct product)
	{
		for (int i = 0; i < this.m_availableBonusOffers.Count; i++)
		{
			if (this.m_availableBonusOffers[i] != null && this.m_availableBonusOffers[i].m_product == product)
			{
				// With one-time offers off, repeat purchases add the same ID again, so the list
				// can hold duplicates until pruning in UpdateOffers.
				this.m_purchasedBonusOffers.Add(this.m_availableBonusOffers[i].GetID());
				
				if (this.m_oneTimeOffers)
				{
					this.m_availableBonusOffers.RemoveAt(i);
				}

				if (product == this.m_startBonusOffer.m_product)
				{
					this.m_purchasedGoldStarterPack = true;
					
					if (!this.m_oneTimeOffers)
					{
						this.m_availableBonusOffers.RemoveAt(i);
					}
				}

				return;
			}
		}
	}
	
	/// <summary>
	/// Uses the first available offer for the product, so when several offers share a product, the
	/// earlier one in list order wins. A negative percentage is clamped to 0, and no match gives 0.
	/// </summary>
	public float GetExtraPercentageFree (Purchases.eProduct product)
	{
		for (int i = 0; i < this.m_availableBonusOffers.Count; i++)
		{
			if (this.m_availableBonusOffers[i] != null && this.m_availableBonusOffers[i].m_product == product)
			{
				return Mathf.Max(0, this.m_availableBonusOffers[i].m_percentageFree);
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Rounds up, so a base of 30 with 0.25 gives 7.5 and returns 8. A zero or negative percentage
	/// skips the multiply and returns 0.
	/// </summary>
	public int GetExtraFree(Purchases.eProduct product, int baseAmount)
	{
		float extraPercentage = this.GetExtraPercentageFree(product);
		if (extraPercentage > 0)
		{
			return Mathf.CeilToInt(baseAmount * extraPercentage);
		}
		return 0;
	}
	
	/// <summary>
	/// Starts at 0, so an empty list or all-negative percentages return 0. Null entries are
	/// skipped.
	/// </summary>
	public float GetBestExtraOfferPercentage ()
	{
		float percentage = 0;
		for (int i = 0; i < this.m_availableBonusOffers.Count; i++)
		{
			if (this.m_availableBonusOffers[i] != null)
			{
				percentage = Mathf.Max(percentage, this.m_availableBonusOffers[i].m_percentageFree);
			}
		}
		return percentage;
	}
	
	// Returns true first time only to denote if should show the message.
	public bool ShowBonusOfferMessage ()
	{
		if (!this.m_bonusMessageShown)
		{
			this.m_bonusMessageShown = true;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Compares each entry with the product; returns false when the product is absent or the array
	/// is empty.
	/// </summary>
	public bool IsMostPopular (Purchases.eProduct product)
	{
		for (int i = 0; i < this.m_mostPopular.Length; i++)
		{
			if (this.m_mostPopular[i] == product)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Dumps the gold, credits, research and special packs as comma-separated rows. Store prices
	/// come from the Purchases instance, and gold costs come from GetGoldCost. The blank lines and
	/// header rows split the dump into sections. Credits are multiplied by 1000 in their rows, and
	/// the XP boost rows use the boost amount as part of the label.
	/// </summary>
	public void WriteValues (CSVLogger logger)
	{
		logger.WriteLine(string.Empty);
		logger.WriteLine("Item, Gold In Pack, Cost");
		logger.WriteLine("m_goldPack1, " + this.m_goldPack1 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.GOLD_PACK_1));
		logger.WriteLine("m_goldPack2, " + this.m_goldPack2 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.GOLD_PACK_2));
		logger.WriteLine("m_goldPack3, " + this.m_goldPack3 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.GOLD_PACK_3));
		logger.WriteLine("m_goldPack4, " + this.m_goldPack4 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.GOLD_PACK_4));
		logger.WriteLine("m_goldPack5, " + this.m_goldPack5 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.GOLD_PACK_5));
		logger.WriteLine("m_goldPack6, " + this.m_goldPack6 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.GOLD_PACK_6));
		
		logger.WriteLine(string.Empty);
		logger.WriteLine("Credit Packs");
		logger.WriteLine("Item, Credits, Cost, Gold");
		logger.WriteLine("m_creditsPack1, " + this.m_creditsPack1*1000 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.CREDITS_PACK_1) + "," + this.GetGoldCost(Purchases.eProduct.CREDITS_PACK_1));
		logger.WriteLine("m_creditsPack2, " + this.m_creditsPack2*1000 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.CREDITS_PACK_2) + "," + this.GetGoldCost(Purchases.eProduct.CREDITS_PACK_2));
		logger.WriteLine("m_creditsPack3, " + this.m_creditsPack3*1000 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.CREDITS_PACK_3) + "," + this.GetGoldCost(Purchases.eProduct.CREDITS_PACK_3));
		logger.WriteLine("m_creditsPack4, " + this.m_creditsPack4*1000 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.CREDITS_PACK_4) + "," + this.GetGoldCost(Purchases.eProduct.CREDITS_PACK_4));
		logger.WriteLine("m_creditsPack5, " + this.m_creditsPack5*1000 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.CREDITS_PACK_5) + "," + this.GetGoldCost(Purchases.eProduct.CREDITS_PACK_5));
		logger.WriteLine("m_creditsPack6, " + this.m_creditsPack6*1000 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.CREDITS_PACK_6) + "," + this.GetGoldCost(Purchases.eProduct.CREDITS_PACK_6));
		
		logger.WriteLine(string.Empty);
		logger.WriteLine("Research Packs");
		logger.WriteLine("Item, RP, Cost, Gold");
		logger.WriteLine("m_researchPack1, " + this.m_researchPack1 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.RESEARCH_PACK_1) + "," + this.GetGoldCost(Purchases.eProduct.RESEARCH_PACK_1));
		logger.WriteLine("m_researchPack2, " + this.m_researchPack2 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.RESEARCH_PACK_2) + "," + this.GetGoldCost(Purchases.eProduct.RESEARCH_PACK_2));
		logger.WriteLine("m_researchPack3, " + this.m_researchPack3 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.RESEARCH_PACK_3) + "," + this.GetGoldCost(Purchases.eProduct.RESEARCH_PACK_3));
		logger.WriteLine("m_researchPack4, " + this.m_researchPack4 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.RESEARCH_PACK_4) + "," + this.GetGoldCost(Purchases.eProduct.RESEARCH_PACK_4));
		
		logger.WriteLine(string.Empty);
		logger.WriteLine("Specials");
		logger.WriteLine("Item, Cost, Gold");

		logger.WriteLine("XP Boost " + this.m_xpBoost1Amount + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.XP_BOOST_1) + "," + this.GetGoldCost(Purchases.eProduct.XP_BOOST_1));
		logger.WriteLine("XP Boost " + this.m_xpBoost2Amount + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.XP_BOOST_2) + "," + this.GetGoldCost(Purchases.eProduct.XP_BOOST_2));
		logger.WriteLine("Rapier," + Purchases.Instance().GetProductPrice(Purchases.eProduct.RAPIER_1) + "," + this.GetGoldCost(Purchases.eProduct.RAPIER_1));
		logger.WriteLine("Grenades," + Purchases.Instance().GetProductPrice(Purchases.eProduct.GRENADES_1) + "," + this.GetGoldCost(Purchases.eProduct.GRENADES_1));
		logger.WriteLine("Elite Soldier," + Purchases.Instance().GetProductPrice(Purchases.eProduct.SOLDIER_1) + "," + this.GetGoldCost(Purchases.eProduct.SOLDIER_1));
		logger.WriteLine("Chunk," + Purchases.Instance().GetProductPrice(Purchases.eProduct.SOLDIER_2) + "," + this.GetGoldCost(Purchases.eProduct.SOLDIER_2));
		logger.WriteLine("Elite 2 Soldier," + Purchases.Instance().GetProductPrice(Purchases.eProduct.SOLDIER_3) + "," + this.GetGoldCost(Purchases.eProduct.SOLDIER_3));
		logger.WriteLine("Santa," + Purchases.Instance().GetProductPrice(Purchases.eProduct.SOLDIER_4) + "," + this.GetGoldCost(Purchases.eProduct.SOLDIER_4));
		logger.WriteLine("Health Packs " + this.m_numHealthPacks1 + "," + Purchases.Instance().GetProductPrice(Purchases.eProduct.HEALTH_PACK_1) + "," + this.GetGoldCost(Purchases.eProduct.HEALTH_PACK_1));
	}

	/// <summary>
	/// Returns the component stored by Awake, or null if none has woken yet.
	/// </summary>
	public static InAppPurchaseParams Instance ()
	{
		return InAppPurchaseParams.g_instance;
	}
}
