/*
 * Turns player input back on with any world press. After a release it waits five Update frames
 * before setting m_ignorePlayerInput, so input stays live for a short grace period.
 */
using UnityEngine;

class WorldInputDetector : MonoBehaviour
{
    private int m_countDown;
    private bool m_isPressed = true;

    void OnPress(bool isPressed)
    {
        PlayerControls.Instance().m_ignorePlayerInput = false;
        m_isPressed = isPressed;
        m_countDown = 5;
    }

    void Update()
    {
        if (!m_isPressed && m_countDown > 0)
        {
            --m_countDown;
            if (m_countDown == 0)
            {
                PlayerControls.Instance().m_ignorePlayerInput = true;
            }
        }
    }
}
