/*
 * Acts as a camera target that follows the point the player drags the droid toward. Start detaches
 * it from the droid so it moves freely in world space. Update hands the in-game camera to this
 * object when a drag begins, trails the touch point while dragging, and hands back to the player
 * camera when the drag ends. Once the droid is inactive it hands back, waits for interpolation to
 * finish, then reparents under the droid and deactivates.
 */
using UnityEngine;

internal class DroidCamera : MonoBehaviour
{
    DroidPlacement m_droid;
    InGameCamera m_inGameCamera;
    PlayerCamera m_playerCamera;

    Vector3 m_currentTargetPosition = Vector3.zero;
    bool m_isDragging = false;

    void Start()
    {
        m_droid = transform.parent.GetComponentInChildren<DroidPlacement>();
        transform.parent = null;

        m_inGameCamera = FindObjectOfType(typeof(InGameCamera)) as InGameCamera;
        m_playerCamera = FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera;
    }

    void Update()
    {
        if (m_droid.gameObject.activeInHierarchy == false)
        {            
            // Interp back
            if (m_inGameCamera.GetTarget() == gameObject)
            {
                m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 1.0f);
            }
            else if (m_inGameCamera.IsInterpolating() == false)
            {
                transform.parent = m_droid.transform;
                gameObject.SetActive(false);
            }

            return;
        }

        if (m_isDragging == false)
        {
            if (m_droid.IsDragging())
            {
                // A drag start only takes over while the camera follows the player camera;
                // otherwise m_isDragging stays false and it retries next frame.
                if (m_inGameCamera.GetTarget() == m_playerCamera.gameObject)
                {
                    m_currentTargetPosition = m_playerCamera.GetPlayerPosition();

                    // Starting from the player camera's own offsets makes the handoff begin from
                    // the same framing.
                    transform.position = m_currentTargetPosition + m_playerCamera.m_positionOffset;
                    transform.LookAt(m_currentTargetPosition + m_playerCamera.m_lookAtOffset);

                    m_inGameCamera.InterpToNewTarget(gameObject, 1.0f);

                    m_isDragging = true;
                }
            }
        }
        else
        {
            if (m_droid.IsDragging() == false)
            {
                m_inGameCamera.InterpToNewTarget(m_playerCamera.gameObject, 1.0f);
                m_isDragging = false;
            }
        }


        if (m_isDragging)
        {
            Vector3 targetTouchPos = m_droid.GetCurrentTouchPosition();
            // Each frame it closes 0.75 times the frame time of the remaining gap, about 1.25% at
            // 60 frames per second, so the view trails the finger.
            m_currentTargetPosition = Vector3.Lerp(m_currentTargetPosition, targetTouchPos, 0.75f * Time.deltaTime);

            transform.position = m_currentTargetPosition + m_playerCamera.m_positionOffset;
            transform.LookAt(m_currentTargetPosition + m_playerCamera.m_lookAtOffset);
        }
    }
}
