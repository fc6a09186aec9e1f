/*
 * Slides a set of special-weapon objects sideways, driven by a four-state machine, between their
 * authored positions and positions shifted by m_hideOffset on x. OpenPane only starts an animation
 * from a settled state, and Update eases the x coordinates toward the target each frame and then
 * settles the state. A separate show-pane button is hidden while the pane is opening or open and
 * shown again once it closes. That button is also drawn only while the drone reports a
 * special-weapon slot available, which is rechecked every frame.
 */
using UnityEngine;


internal class HudSpecialWeaponPane : MonoBehaviour
{
    public GameObject[] m_specialWeaponObjects;
    public GameObject m_showPaneButton;
    public float m_hideOffset;
    public float m_animSpeed = 10.0f;
    private bool m_specialsWeaponsAvailable;
    private Vector3[] m_onPositions;
    private Vector3[] m_offPositions;
    private eState m_state = eState.E_CLOSED;

    private void Awake()
    {
        if (m_specialWeaponObjects != null)
        {
            m_onPositions = new Vector3[m_specialWeaponObjects.Length];
            m_offPositions = new Vector3[m_specialWeaponObjects.Length];
            for (int _index = 0; _index < m_specialWeaponObjects.Length; ++_index)
            {
                m_onPositions[_index] = m_specialWeaponObjects[_index].transform.position;
                m_offPositions[_index] = m_onPositions[_index];
                m_offPositions[_index].x += m_hideOffset;
            }
        }

        m_showPaneButton.transform.parent = transform;
        UpdateAvailability();

		// The pane starts closed, with the objects jumping straight to their hidden positions
		// without animating.
		HidePane();
    }

    public void OpenPane(bool open)
    {
        // A request that does not match the current settled state, such as opening while already
        // closing, is ignored.
        if (open && m_state == eState.E_CLOSED)
        {
            GameObjectUtils.SetActiveRecursively(m_showPaneButton, false);
            m_state = eState.E_OPENING;
        }
        else if (!open && m_state == eState.E_OPEN)
        {
            m_state = eState.E_CLOSING;
        }
    }

    public bool IsOpen()
    {
        return (m_state == eState.E_OPEN);
    }

    public bool IsAvailable()
    {
        return m_specialsWeaponsAvailable;
    }

    private void Update()
    {
        if (m_state == eState.E_OPENING)
        {
            for (int _index = 0; _index < m_specialWeaponObjects.Length; ++_index)
            {
                Vector3 _pos = m_specialWeaponObjects[_index].transform.position;
                // Each frame the object moves a fixed fraction of the remaining gap, deltaTime
                // times m_animSpeed; at 60 fps and the default 10 that is about a sixth of the
                // gap, so the motion eases out.
                _pos.x = Mathf.Lerp(_pos.x, m_onPositions[_index].x, (Time.deltaTime * m_animSpeed));

                // Once SloppyCompare with a 0.01 tolerance accepts the position, x is snapped
                // exactly and the pane counts as open.
                if (MathUtils.SloppyCompare(_pos.x, m_onPositions[_index].x, 0.01f))
                {
                    _pos.x = m_onPositions[_index].x;
                    m_state = eState.E_OPEN;
                }

                m_specialWeaponObjects[_index].transform.position = _pos;
            }
        }
        else if (m_state == eState.E_CLOSING)
        {
            for (int _index = 0; _index < m_specialWeaponObjects.Length; ++_index)
            {
                Vector3 _pos = m_specialWeaponObjects[_index].transform.position;
                _pos.x = Mathf.Lerp(_pos.x, m_offPositions[_index].x, (Time.deltaTime * m_animSpeed));

                if (MathUtils.SloppyCompare(_pos.x, m_offPositions[_index].x, 0.01f))
                {
                    _pos.x = m_offPositions[_index].x;
                    m_state = eState.E_CLOSED;
                    GameObjectUtils.SetActiveRecursively(m_showPaneButton, true);
                }

                m_specialWeaponObjects[_index].transform.position = _pos;
            }
        }

        UpdateAvailability();
    }

    private void HidePane()
    {
        for (int _index = 0; _index < m_specialWeaponObjects.Length; ++_index)
        {
            m_specialWeaponObjects[_index].transform.position = m_offPositions[_index];
        }

        GameObjectUtils.SetActiveRecursively(m_showPaneButton, true);
        m_state = eState.E_CLOSED;
    }

    private void UpdateAvailability()
    {
        // This loop only ever sets the flag to true, so once any slot has been available the
        // button stays visible.
        for (int _index = 0; _index < Drone.Instance().GetNumSpecialWeaponSlots(); ++_index)
        {
            if (Drone.Instance().IsSpecialWeaponAvailable(_index))
            {
                m_specialsWeaponsAvailable = true;
            }
        }

        m_showPaneButton.renderer.enabled = m_specialsWeaponsAvailable;
    }


    private enum eState
    {
        E_OPEN,
        E_CLOSING,
        E_CLOSED,
        E_OPENING
    }
}
