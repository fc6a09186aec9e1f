/*
 * Turns enemy attacks and soldier health into music intensity requests on the music manager.
 * OnEnemyAttacking raises an intensity value, and Update clamps it to 0..1 and maps it onto a low,
 * mid or high music call. The value decays once 3 s pass without attacks. Update first waits for
 * the game to start, then stops sending anything once all soldiers are dead and cannot be revived.
 */
using UnityEngine;
using System.Collections;

// Drives the music intensity in the game.
internal class InGameMusicDirector : MonoBehaviour
{
    GameState m_gameState;
    MusicManager m_musicManager;

    // Singleton type instance
    static InGameMusicDirector g_instance = null;
    public static InGameMusicDirector Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    enum eState
    {
        WAITING_FOR_START,
        IN_GAME_LOW,
        IN_GAME_MID,
        IN_GAME_HIGH,
    }

    eState m_state = eState.WAITING_FOR_START;

    /// <summary>
    /// Polls each frame until a GameState instance exists, then caches it along with the music
    /// manager. Until then, Update stays in its waiting state.
    /// </summary>
    IEnumerator Start()
    {
        while (GameState.Instance() == null)
        {
            yield return 0;
        }

        m_gameState = GameState.Instance();
        m_musicManager = MusicManager.Instance();
    }

    bool m_playersDead = false;
    float m_attackIntensity = 0.0f;
    float m_lastAttackTime = -100.0f;

    void Update()
    {
        switch (m_state)
        {
            case eState.WAITING_FOR_START:
                {
                    if (m_gameState != null && m_gameState.HasStarted())
                    {
                        m_musicManager.OnHelicopterDropOff();
                        m_state = eState.IN_GAME_LOW;
                    }
                }
                break;

            default:
                {
                    if (m_musicManager.IsInGame() && !m_musicManager.IsTransitioning() && !m_playersDead)
                    {
                        // Clamped here because OnEnemyAttacking adds to the value without a limit.
                        m_attackIntensity = Mathf.Clamp01(m_attackIntensity);

                        // Each band maps intensity onto a music level; for example, 0.1 gives 0.6
                        // in the low band and 0.85 gives 0.95 in the high band.
                        if (m_attackIntensity < 0.2f)
                        {
                            float parameter = m_attackIntensity / 0.2f;
                            m_musicManager.OnInGameLowIntenisty(0.5f + 0.2f * parameter);
                            m_state = eState.IN_GAME_LOW;
                        }
                        else if (m_attackIntensity < 0.7f)
                        {
                            float parameter = (m_attackIntensity - 0.2f) / 0.8f;
                            m_musicManager.OnInGameMidIntenisty(0.7f + 0.2f * parameter);
                            m_state = eState.IN_GAME_HIGH;
                        }
                        else
                        {
                            float parameter = (m_attackIntensity - 0.7f) / 0.3f;
                            m_musicManager.OnInGameHighIntenisty(0.9f + 0.1f * parameter);
                            m_state = eState.IN_GAME_HIGH;
                        }

                        if (Time.time - m_lastAttackTime > 3.0f)
                        {
                            // Decays at 0.1 per second, so full intensity falls into the low band
                            // after 8 s without attacks.
                            m_attackIntensity -= 0.1f * Time.deltaTime;
                        }

                        float health = LocalSoldierController.Instance().GetTotalSoldierHealth();
                        if (health < 0.3f )
                        {
                            // Low health holds intensity at 0.4 or more, which keeps it out of the
                            // low band.
                            m_attackIntensity = Mathf.Max(m_attackIntensity, 0.4f );
                        }

                        if (LocalSoldierController.Instance().AreAllDeadAndNotRevivable())
                        {
                            m_musicManager.OnPlayerDead();
                            // Nothing in this class clears the flag, so intensity updates stop for
                            // good.
                            m_playersDead = true;
                        }
                    }
                }
                break;
        }
    }

    public void OnEnemyAttacking()
    {
        // Four attacks from zero, with no decay between them, reach 0.8 and the high band.
        m_attackIntensity += 0.2f;
        m_lastAttackTime = Time.time;
    }

    public void ForceHighIntensity()
    {
        // Puts the next update in the high band until decay lowers the value.
        m_attackIntensity = 1.0f;
    }
}
