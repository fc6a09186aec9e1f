/*
 * Animates a pair of bars at the start and end of a game. When the game starts, the top bar slides
 * up and the bottom bar slides down for about a second, and then both are hidden. When the game
 * finishes, they are shown again, slide back together for about a second and snap to the heights
 * recorded on wake. The Start coroutine only arms the two timers at the right moments by polling a
 * GameState, while Update does all the movement and counts the timers down. The coroutine's final
 * wait depends on Update draining m_outroTimer, and ShowingBars lets other code wait until neither
 * animation is running.
 */
using System.Collections;
using UnityEngine;


internal class HudIntroBars : MonoBehaviour
{
    public Transform m_topBar;
    public Transform m_bottomBar;
    public float m_moveDistance = 2.0f;
    private float m_introTimer;
    private float m_outroTimer;
    /// <summary>
    /// Heights recorded on wake are the bars' resting positions; the outro ends by snapping back to
    /// them so frame-time overshoot does not accumulate.
    /// </summary>
    private float m_topOffset;
    private float m_bottomOffset;

    private void Awake()
    {
        m_topBar.GetComponent<MeshRenderer>().enabled = true;
        m_bottomBar.GetComponent<MeshRenderer>().enabled = true;
        m_topOffset = m_topBar.position.y;
        m_bottomOffset = m_bottomBar.position.y;
    }

    private IEnumerator Start()
    {
        GameObjectUtils.SetActiveRecursively(m_topBar.gameObject, true);
        GameObjectUtils.SetActiveRecursively(m_bottomBar.gameObject, true);

        GameState _gameState = FindObjectOfType(typeof(GameState)) as GameState;
        while (_gameState == null)
        {
            yield return 0;
            _gameState = FindObjectOfType(typeof(GameState)) as GameState;
        }

        while (_gameState.HasStarted() == false)
            yield return 0;

        // Update moves each bar by m_moveDistance per second while this timer runs, so at the
        // default 2.0 each bar travels about 2 units over the second.
        m_introTimer = 1.0f;
      
        while (_gameState.HasFinished() == false)
            yield return 0;

        GameObjectUtils.SetActiveRecursively(m_topBar.gameObject, true);
        GameObjectUtils.SetActiveRecursively(m_bottomBar.gameObject, true);

        m_outroTimer = 1.0f;
        while (m_outroTimer > 0.0f)
            yield return 0;
        
        HintBar.Instance().KillMessage();
    }

    private void Update()
    {
        if (m_introTimer > 0.0f)
        {
            m_introTimer -= Time.deltaTime;
            Vector3 _topPos = m_topBar.position;
            _topPos.y += Time.deltaTime * m_moveDistance;
            m_topBar.position = _topPos;

            Vector3 _botPos = m_bottomBar.position;
            _botPos.y -= Time.deltaTime * m_moveDistance;
            m_bottomBar.position = _botPos;

            if (m_introTimer <= 0.0f)
            {
                GameObjectUtils.SetActiveRecursively(m_topBar.gameObject, false);
                GameObjectUtils.SetActiveRecursively(m_bottomBar.gameObject, false);
            }
        }
        else if (m_outroTimer > 0.0f)
        {
            m_outroTimer -= Time.deltaTime;
            Vector3 _topPos = m_topBar.position;
            _topPos.y -= Time.deltaTime * m_moveDistance;
            m_topBar.position = _topPos;

            Vector3 _botPos = m_bottomBar.position;
            _botPos.y += Time.deltaTime * m_moveDistance;
            m_bottomBar.position = _botPos;

            if (m_outroTimer <= 0.0f)
            {
                _topPos = m_topBar.position;
                _topPos.y = m_topOffset;
                m_topBar.position = _topPos;

                _botPos = m_bottomBar.position;
                _botPos.y = m_bottomOffset;
                m_bottomBar.position = _botPos;
            }
        }
    }

    public bool ShowingBars()
    {
        return (m_introTimer > 0.0f || m_outroTimer > 0.0f);
    }
}
