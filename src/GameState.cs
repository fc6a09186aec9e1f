/*
 * Holds a mode's started and finished flags, and starts or stops a GameModeTimer found in the
 * scene when they are set; the most recently awoken instance is reachable statically.
 */
using UnityEngine;

public class GameState : MonoBehaviour
{
    private bool m_hasStarted = false;
    private bool m_hasFinished = false;

    /// <summary>
    /// Overwritten on each Awake, so it refers to the last GameState created.
    /// </summary>
    static GameState g_instance = null;

    public static GameState Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;
    }

    public void SetStarted()
    {
        m_hasStarted = true;
        // If the scene has no timer, the flag is still set.
        GameModeTimer timer = FindObjectOfType(typeof(GameModeTimer)) as GameModeTimer;
        if (timer) { timer.StartTimer(); }
    }

    public bool HasStarted()
    {
        return m_hasStarted;
    }

    public void SetFinished()
    {
        m_hasFinished = true;
        GameModeTimer timer = FindObjectOfType(typeof(GameModeTimer)) as GameModeTimer;
        if (timer) { timer.StopTimer(); }
    }

    public bool HasFinished()
    {
        return m_hasFinished;
    }
}
