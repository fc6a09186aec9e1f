/*
 * Shows a first-use prompt for each special-weapon slot after a weapon drops, one prompt at a
 * time, for five seconds each, and only while the hint bar is idle. SpecialWeaponDropped queues
 * slots as bits in m_pendingPrompts. Update shows the lowest pending prompt, marks that slot used
 * in the inventory and clears its bit. Start hides every prompt, then waits for a GameState to
 * exist, for the game to start and for the intro bars to finish. While the level-start prompt is
 * visible, IsWaitingForInput reports true, and HandleTouch restores a time scale of 1 and hides
 * it.
 */
using System.Collections;
using UnityEngine;


internal class SpecialWeaponTutorial : MonoBehaviour
{
    GameObject m_levelStartPrompt;
    GameObject[] m_firstUsePrompts = new GameObject[4];
    int m_pendingPrompts;
    float m_timer;
    private static SpecialWeaponTutorial g_instance = null;

    private void Awake()
    {
        g_instance = this;

        m_levelStartPrompt = transform.FindChild("LevelStartPrompt").gameObject;
        m_firstUsePrompts[0] = transform.FindChild("FirstUseSentryPrompt").gameObject;
        m_firstUsePrompts[1] = transform.FindChild("FirstUseDroidPrompt").gameObject;
        m_firstUsePrompts[2] = transform.FindChild("FirstUseMissileDrone").gameObject;
        m_firstUsePrompts[3] = transform.FindChild("FirstUseDefectantDrone").gameObject;
    }

    private IEnumerator Start()
    {
        GameObjectUtils.SetActiveRecursively(m_levelStartPrompt, false);
        foreach(GameObject prompt in m_firstUsePrompts)
            GameObjectUtils.SetActiveRecursively(prompt, false);

        GameState _gameState = FindObjectOfType(typeof(GameState)) as GameState;
        while (_gameState == null)
        {
            yield return 0;
            _gameState = FindObjectOfType(typeof(GameState)) as GameState;
        }

        while (_gameState.HasStarted() == false)
            yield return 0;

        HudIntroBars _introBars = transform.parent.GetComponentInChildren<HudIntroBars>();
        while (_introBars.ShowingBars())
            yield return 0;
	     
        UnityEngine.Debug.Log("TODO::Special weapon Tutorial");
    }

    public void SpecialWeaponDropped(int slot)
    {
        // The slot is masked to 0–31 before the shift; for example, drops in slots 1 and 3 give
        // the bits 0b1010.
        m_pendingPrompts |= (1 << (slot & 31));
    }

    private void Update()
    {
        if (m_timer > 0.0f)
        {
            m_timer -= Time.deltaTime;
            if (m_timer <= 0.0f)
            {
                foreach (GameObject prompt in m_firstUsePrompts)
                    GameObjectUtils.SetActiveRecursively(prompt, false);
            }
        }
        else if (m_pendingPrompts > 0 && HintBar.Instance().IsShowingMessage() == false)
        {
            // The lowest index goes first: with 0b1010 the slot 1 prompt shows and pending becomes
            // 0b1000. Slot 3 follows once the five seconds end and the hint bar is idle.
            for (int _index = 0; _index < m_firstUsePrompts.Length; ++_index)
            {
                if ((m_pendingPrompts & (1 << _index)) != 0)
                {
                    GameObjectUtils.SetActiveRecursively(m_firstUsePrompts[_index], true);
                    GameData.GetInventory().SetSpecialWeaponUsed(_index);
                    m_timer = 5.0f;
                    m_pendingPrompts &= ~(1 << (_index & 31));
                    break;
                }
            }
        }
    }

    public void HandleTouch(Vector2 screenPosition)
    {
        if (m_levelStartPrompt.activeInHierarchy)
        {
            Time.timeScale = 1.0f;
            GameObjectUtils.SetActiveRecursively(m_levelStartPrompt, false);
        }
    }

    public bool IsWaitingForInput()
    {
        return m_levelStartPrompt.activeInHierarchy;
    }

    public bool IsShowing()
    {
        if (m_levelStartPrompt.activeInHierarchy)
            return true;

        foreach (GameObject prompt in m_firstUsePrompts)
            if (prompt.activeInHierarchy)
                return true;

        return false;
    }

    public static SpecialWeaponTutorial Instance()
    {
        return g_instance;
    }
}
