/*
 * Holds the difficulty tuning as a grenade count plus normalised curves covering player damage,
 * squad size, side mission infection, enemy coverage, respawns and per-enemy-type factors. Awake
 * publishes the instance for global lookup. CurrentMissionSetup evaluates
 * m_numSoldiersToExtraDifficulty with the squad size when building a level spec. OnSaveTweaks and
 * OnLoadTweaks write and read every tuning value under a "DifficultySettings" path, each keyed by
 * its field name, so the two lists must stay in step.
 */
using UnityEngine;

class DifficultySettings : MonoBehaviour
{
    /// <summary>
    /// Stored as a plain value rather than a curve, so it goes through SerialiseValue in both
    /// directions.
    /// </summary>
    public int      m_numGrenadesPerSoldier = 1;

    /// <summary>
    /// Each curve starts as a new instance, so the fields are not null before any tuning is loaded.
    /// </summary>
    public NormalisedAnimationCurve m_averageHealthLossToDifficultyDelta = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_playerDamageFactor = new NormalisedAnimationCurve();
    /// <summary>
    /// Evaluated with the squad's soldier count; the result is added to base difficulty before the
    /// 0..1 clamp in CurrentMissionSetup.
    /// </summary>
    public NormalisedAnimationCurve m_numSoldiersToExtraDifficulty = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_sideMissionInfectionLevel = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_enemyCoverage = new NormalisedAnimationCurve();

    /// <summary>
    /// Respawn tuning, kept separate from the per-enemy-type factors that follow.
    /// </summary>
    public NormalisedAnimationCurve m_enemyRespawnTimeFactor    = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_enemyMaxNumRespawnsFactor = new NormalisedAnimationCurve();

    /// <summary>
    /// Per-enemy-type factors grouped by name prefix; the save and load lists below follow this
    /// same order.
    /// </summary>
    public NormalisedAnimationCurve m_blenderAttackSpeedFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_blenderDamagePerHitFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_bombAttackSpeedFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_bombDamageFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_bombPlayerBulletFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_bullAttackSpeedFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_bullDamageFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_bullTimeBetweenChargesFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_bullPlayerBulletFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_soldierDamageFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_soldierRecoilFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_soldierPlayerBulletFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_zombieAttackSpeedFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_zombieDamageFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_zombieMaxDamageFactor = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_zombiePlayerBulletFactor = new NormalisedAnimationCurve();

    // Singleton access
    private static DifficultySettings g_instance = null;
    /// <summary>
    /// Returns null until Awake has run.
    /// </summary>
    public static DifficultySettings Instance() { return g_instance; }

    void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// Every key is written between a PushPath and PopPath of the same "DifficultySettings" name,
    /// and the pop must stay so that whatever writes next starts from the outer path.
    /// </summary>
    private void OnSaveTweaks(SaveProfileUtil profile)
    {
        profile.PushPath("DifficultySettings");

        // SerialiseValue takes the field by ref, which lets the same call shape serve saving here
        // and loading below.
        profile.SerialiseValue("m_numGrenadesPerSoldier", ref m_numGrenadesPerSoldier);

        // Each curve saves itself under the given key; the key strings must match those used in
        // OnLoadTweaks.
        m_averageHealthLossToDifficultyDelta.SaveToProfile("m_averageHealthLossToDifficultyDelta", profile);

        m_playerDamageFactor.SaveToProfile("m_playerDamageFactor", profile);
        m_numSoldiersToExtraDifficulty.SaveToProfile("m_numSoldiersToExtraDifficulty", profile);
        m_sideMissionInfectionLevel.SaveToProfile("m_sideMissionInfectionLevel", profile);
        m_enemyCoverage.SaveToProfile("m_enemyCoverage", profile);
        
        m_enemyRespawnTimeFactor.SaveToProfile("m_enemyRespawnTimeFactor", profile);
        m_enemyMaxNumRespawnsFactor.SaveToProfile("m_enemyMaxNumRespawnsFactor", profile);

        m_blenderAttackSpeedFactor.SaveToProfile("m_blenderAttackSpeedFactor", profile);
        m_blenderDamagePerHitFactor.SaveToProfile("m_blenderDamagePerHitFactor", profile);
        m_bombAttackSpeedFactor.SaveToProfile("m_bombAttackSpeedFactor", profile);
        m_bombDamageFactor.SaveToProfile("m_bombDamageFactor", profile);
        m_bombPlayerBulletFactor.SaveToProfile("m_bombPlayerBulletFactor", profile);
        m_bullAttackSpeedFactor.SaveToProfile("m_bullAttackSpeedFactor", profile);
        m_bullDamageFactor.SaveToProfile("m_bullDamageFactor", profile);
        m_bullTimeBetweenChargesFactor.SaveToProfile("m_bullTimeBetweenChargesFactor", profile);
        m_bullPlayerBulletFactor.SaveToProfile("m_bullPlayerBulletFactor", profile);
        m_soldierDamageFactor.SaveToProfile("m_soldierDamageFactor", profile);
        m_soldierRecoilFactor.SaveToProfile("m_soldierRecoilFactor", profile);
        m_soldierPlayerBulletFactor.SaveToProfile("m_soldierPlayerBulletFactor", profile);
        m_zombieAttackSpeedFactor.SaveToProfile("m_zombieAttackSpeedFactor", profile);
        m_zombieDamageFactor.SaveToProfile("m_zombieDamageFactor", profile);
        m_zombieMaxDamageFactor.SaveToProfile("m_zombieMaxDamageFactor", profile);
        m_zombiePlayerBulletFactor.SaveToProfile("m_zombiePlayerBulletFactor", profile);

        profile.PopPath();
    }
    /// <summary>
    /// Mirrors OnSaveTweaks key for key. A value added to or renamed in only one of the two methods
    /// will not round-trip.
    /// </summary>
    private void OnLoadTweaks(LoadProfileUtil profile)
    {
        profile.PushPath("DifficultySettings");

        // Loads straight into the field through the ref argument.
        profile.SerialiseValue("m_numGrenadesPerSoldier", ref m_numGrenadesPerSoldier);

        m_averageHealthLossToDifficultyDelta.LoadFromProfile("m_averageHealthLossToDifficultyDelta", profile);

        m_playerDamageFactor.LoadFromProfile("m_playerDamageFactor", profile);
        m_numSoldiersToExtraDifficulty.LoadFromProfile("m_numSoldiersToExtraDifficulty", profile);
        m_sideMissionInfectionLevel.LoadFromProfile("m_sideMissionInfectionLevel", profile);
        m_enemyCoverage.LoadFromProfile("m_enemyCoverage", profile);

        m_enemyRespawnTimeFactor.LoadFromProfile("m_enemyRespawnTimeFactor", profile);
        m_enemyMaxNumRespawnsFactor.LoadFromProfile("m_enemyMaxNumRespawnsFactor", profile);

        m_blenderAttackSpeedFactor.LoadFromProfile("m_blenderAttackSpeedFactor", profile);
        m_blenderDamagePerHitFactor.LoadFromProfile("m_blenderDamagePerHitFactor", profile);
        m_bombAttackSpeedFactor.LoadFromProfile("m_bombAttackSpeedFactor", profile);
        m_bombDamageFactor.LoadFromProfile("m_bombDamageFactor", profile);
        m_bombPlayerBulletFactor.LoadFromProfile("m_bombPlayerBulletFactor", profile);
        m_bullAttackSpeedFactor.LoadFromProfile("m_bullAttackSpeedFactor", profile);
        m_bullDamageFactor.LoadFromProfile("m_bullDamageFactor", profile);
        m_bullTimeBetweenChargesFactor.LoadFromProfile("m_bullTimeBetweenChargesFactor", profile);
        m_bullPlayerBulletFactor.LoadFromProfile("m_bullPlayerBulletFactor", profile);
        m_soldierDamageFactor.LoadFromProfile("m_soldierDamageFactor", profile);
        m_soldierRecoilFactor.LoadFromProfile("m_soldierRecoilFactor", profile);
        m_soldierPlayerBulletFactor.LoadFromProfile("m_soldierPlayerBulletFactor", profile);
        m_zombieAttackSpeedFactor.LoadFromProfile("m_zombieAttackSpeedFactor", profile);
        m_zombieDamageFactor.LoadFromProfile("m_zombieDamageFactor", profile);
        m_zombieMaxDamageFactor.LoadFromProfile("m_zombieMaxDamageFactor", profile);
        m_zombiePlayerBulletFactor.LoadFromProfile("m_zombiePlayerBulletFactor", profile);

        // Restores the outer path, matching the push above.
        profile.PopPath();
    }
}
