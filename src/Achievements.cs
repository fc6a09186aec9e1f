/*
 * Keeps a static, process-wide record of which achievements are unlocked, one flag for each enum
 * value. Initialise clears every flag, and UnlockAchievement sets a flag the first time it is
 * requested and ignores any later request.
 */
using UnityEngine;

public class Achievements : MonoBehaviour
{
    public enum eAcheivement
    {
        SURE_SHOT = 0,
        EAGLE_EYES = 1,
        LIBERATOR = 2,
        SAVIOUR = 3,
        PROTECTOR = 4,
        GUARDIAN = 5,
        HANDYMAN = 6,
        COLONEL_FIX_IT = 7,
        GRENADIER = 8,
        CADET = 9,
        PRIVATE = 10,
        CAPTAIN = 11,
        COMMANDO = 12,
        GUNISHMENT = 13,
        ARMAGEDDON = 14,
        FORSAKEN = 15,
        ROLLING_THUNDER = 16,
        ELITE_SOLDIER = 17,
        HERO = 18,
        G18_MASTER = 19,
        DESERT_EAGLE_MASTER = 20,
        UZI_LOVER = 21,
        SPAS12_MASTER = 22,
        AA12_MASTER = 23,
        FAMAS_MASTER = 24,
        AK47_MASTER = 25,
        M4A1_MASTER = 26,
        G36_MASTER = 27,
        MG4_MASTER = 28,
        MAJESTIC = 29,
        PIMP_MY_ARSENAL = 30,
        MONEY_BAGS = 31,
        DESTROYER = 32,
        MASTER_AT_ARMS = 33,
        PUGILIST = 34,
        /// <summary>
        /// NUM_ACHIEVEMENTS equals one more than the last value (35) and sizes the flag array, so
        /// new entries must go before it.
        /// </summary>
        NUM_ACHIEVEMENTS,
    }

	/// <summary>
	/// This is static, so all instances and scenes share the flags until Initialise resets them.
	/// </summary>
	static bool[] m_unlockedFlags = new bool[(int)eAcheivement.NUM_ACHIEVEMENTS];

	public static void Initialise()
	{
		for( int i = 0; i < m_unlockedFlags.Length; ++i )
		{
			m_unlockedFlags[i] = false;
		}
	}

	public static void UnlockAchievement( eAcheivement achievement, bool forcePopup )
	{
		int achievementIndex = (int)achievement;
		// A repeat unlock of the same achievement does nothing and logs nothing.
		if( m_unlockedFlags[ achievementIndex ] == false )
		{
			Debug.Log("TODO::Award Achievement " + achievement);
			m_unlockedFlags[ achievementIndex ] = true;
		}
	}
}
