/*
 * Turns NGUI touches into game controls. As UICamera's fall-through target, it forwards presses,
 * releases and drags to NGUIInput, and each Update reads those touches to drive PlayerControls and
 * PlayerCamera. A single touch that moves past a screen-relative threshold becomes the shooting
 * finger and aims at the ground point under it. A touch released without shooting sets a move
 * target instead, and two such releases close in time and place cancel shooting. Two touches zoom
 * the camera, by pinch on iPhone and Android and by horizontal drag elsewhere, and every Update
 * path ends with NGUIInput.EndFrame.
 */
using UnityEngine;

class NGUICannonFodderPlayerInput : MonoBehaviour
{
    private PlayerControls m_controls;
    private PlayerCamera m_camera;
    /// <summary>
    /// -1 means no finger is currently shooting.
    /// </summary>
    private int m_shootingFingerId = -1;
    private float m_twoFingerZoomDistance = 0f;
    /// <summary>
    /// Starts far in the past so the first release cannot pair with an earlier one to cancel
    /// shooting.
    /// </summary>
    private float m_lastMoveTime = -10000.0f;
    private Vector2 m_lastMoveScreenPosition = Vector2.zero;
    /// <summary>
    /// Stored squared so it can be compared with sqrMagnitude. For example, a 1000-pixel-wide phone
    /// gives 50 px, stored as 2500; pads use 2.5% of the width instead of 5%.
    /// </summary>
    private float m_movementThresholdSq;

    private class TouchState
    {
		public float downTime;
		public Vector2 m_screenStartPosition = Vector2.zero;
    }
    /// <summary>
    /// Indexed by fingerId, so finger ids must stay below 8.
    /// </summary>
    TouchState[] m_touchStates = new TouchState[8];
    

    private bool m_pinchZoom = false;
    
    enum eTwoFingerState
    {
        NONE,
        ZOOMING
    };
    eTwoFingerState m_twoFingerState = eTwoFingerState.NONE;
    Vector2 m_nonPinchZoomOrigin = Vector2.zero;

    
    private void Start()
    {
        m_controls = gameObject.GetComponent<PlayerControls>();
        m_camera = FindObjectOfType(typeof(PlayerCamera)) as PlayerCamera;
		
		for(int i=0; i<8; i++)
		{
			m_touchStates[i] = new TouchState();
		}
        
		if(Device.IsPad())
		{
			m_movementThresholdSq = Screen.width * 0.025f;
		}
		else
		{
			m_movementThresholdSq = Screen.width * 0.05f;
		}
		m_movementThresholdSq *= m_movementThresholdSq;

        if(Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            m_pinchZoom = true;
        }

        // Touches not over any NGUI widget are sent to this object, reaching OnPress and OnDrag.
        UICamera.fallThrough = gameObject;
    }

	private void OnPress(bool isDown)
	{
		int id = UICamera.currentTouchID;
		if (isDown)
		{
			NGUIInput.OnPress(id,UICamera.currentTouch.pos);
		}
		else
		{
			NGUIInput.OnUnpress(id,UICamera.currentTouch.pos);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		int id = UICamera.currentTouchID;
		NGUIInput.OnDrag(id,UICamera.currentTouch.pos);
	}
	
	/// <summary>
	/// Passes each touch to PlayerControls by its index i, while per-finger state is keyed by
	/// fingerId. downTime grows by deltaTime capped at 32 ms per frame, so a 100 ms frame adds only
	/// 0.032.
	/// </summary>
	private void HandleTouches()
	{
		int touchCount = NGUIInput.touchCount;
		for (int i = 0; i < touchCount; ++i)
		{
			NGUIInput.Touch wtouch = NGUIInput.GetTouch(i);
			TouchState touchState = m_touchStates[wtouch.fingerId];
			
			switch(wtouch.phase)
			{
				case TouchPhase.Began:
					m_controls.BeginTouch(i, wtouch.position);
					touchState.m_screenStartPosition = wtouch.position;
					touchState.downTime = 0;
					break;
				case TouchPhase.Ended:
					m_controls.EndTouch(i, wtouch.position);
					break;
				case TouchPhase.Moved:
				case TouchPhase.Stationary:
					m_controls.UpdateTouch(i, wtouch.position);
					touchState.downTime += Mathf.Min(Time.deltaTime, 32.0f * 0.001f);
					break;
				default : break;
			}
		}
	}

    private void Update()
    {
		// These per-frame flags are cleared first, so each holds only for the frame that sets it.
		m_controls.m_action = false;
		m_controls.m_cancelShooting = false;
		
		if(m_controls.m_ignorePlayerInput)
		{
			NGUIInput.EndFrame();
			return;
		}

		HandleTouches();
		
        // When time is nearly stopped, touches still reach PlayerControls through HandleTouches,
        // but zoom, shooting and movement are skipped.
        if(Time.timeScale < 0.01f)
        {
            NGUIInput.EndFrame();
            return;
        }

        
        int touchCount = NGUIInput.touchCount;
        if(touchCount == 2)
        {
            if(m_pinchZoom)
            {
                NGUIInput.Touch touch0 = NGUIInput.GetTouch(0);
				TouchState touch0State = m_touchStates[touch0.fingerId];
				
                NGUIInput.Touch touch1 = NGUIInput.GetTouch(1);
				TouchState touch1State = m_touchStates[touch1.fingerId];
				
                Vector2 midpoint = (touch0.position + touch1.position) * 0.5f;
				
				// Zoom also starts if the two fingers have been held longer than one second on
				// average, even without spreading.
				float downTime = (touch0State.downTime + touch1State.downTime) * 0.5f;
				
                float distance = (touch0.position - touch1.position).magnitude;
                // A newly placed finger resets the baseline, so the zoom does not jump to the old
                // distance.
                if(touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
                {
                    m_twoFingerZoomDistance = distance;
                }
                float delta = distance - m_twoFingerZoomDistance;

                if(m_twoFingerState == eTwoFingerState.NONE)
                {
                    // Example: fingers start 200 px apart and spread to 260, so delta is 60, which
                    // is over 50, and zooming starts with 60 × 0.003 = 0.18. After that the
                    // baseline is reset every frame, so each step uses only that frame's change.
                    if(Mathf.Abs(delta) > 50.0f || downTime > 1.0f)
                    {
                        m_twoFingerState = eTwoFingerState.ZOOMING;
                    }
                }

                if(m_twoFingerState == eTwoFingerState.ZOOMING)
                {
                    m_camera.Zoom(delta * 0.003f, InputUtils.GetScreenPositionOnXZPlane(midpoint));
                    m_twoFingerZoomDistance = distance;
                }
            }
            else
            {
                // The first two-touch frame records touch 0 as the origin; later frames zoom by
                // touch 0's horizontal offset from it × 0.001. The origin is never rebased, so
                // holding 100 px to the right zooms 0.1 every frame.
                if(m_twoFingerState == eTwoFingerState.ZOOMING)
                {
                    NGUIInput.Touch touch0 = NGUIInput.GetTouch(0);
                    float delta = touch0.position.x - m_nonPinchZoomOrigin.x;
                    m_camera.Zoom(delta * 0.001f, InputUtils.GetScreenPositionOnXZPlane(NGUIInput.GetTouch(0).position));
                }
                else
                {
                    m_twoFingerState = eTwoFingerState.ZOOMING;
                    m_nonPinchZoomOrigin = NGUIInput.GetTouch(0).position;
                }
            }
        }
        else
        {
            // Any other touch count ends zooming, so the next two-finger gesture must pass the
            // threshold again.
            m_twoFingerState = eTwoFingerState.NONE;
        }


        if(touchCount == 1)
        {
			
            NGUIInput.Touch touch0 = NGUIInput.GetTouch(0);
			
			
			TouchState touch0State = m_touchStates[touch0.fingerId];
			
            // Measured from where this finger began, not from the previous frame.
            bool hasMovedSignificantlySinceBegin = (touch0.position - touch0State.m_screenStartPosition).sqrMagnitude > m_movementThresholdSq;
            // Only one finger can shoot, and it stays the shooter until released, even if it
            // returns near its start.
            if(hasMovedSignificantlySinceBegin && m_shootingFingerId == -1)
            {
                m_shootingFingerId = touch0.fingerId;
            }
            if(m_shootingFingerId == touch0.fingerId)
            {
                if(touch0.phase == TouchPhase.Ended || touch0.phase == TouchPhase.Canceled)
                {
                    m_shootingFingerId = -1;
                    m_controls.m_wantsToShoot = false;
                }
                else
                {
                    m_controls.m_wantsToShoot = true;

					m_controls.m_shootTargetPosition = InputUtils.GetScreenPositionOnXZPlane(touch0.position);
                }
            }
            else
            {
                // Only detect rush on touch up because we can't return the single touch to the player until the touch ends.
                if(touch0.phase == TouchPhase.Ended || touch0.phase == TouchPhase.Canceled)
                {
					// Every release of a non-shooting touch sets a new move target.
					m_controls.m_moveTarget = InputUtils.GetScreenPositionOnXZPlane(touch0.position);
					
                    // A release within 0.3 s of the previous one and within the movement threshold
                    // of it cancels shooting for this frame; for example, taps 0.2 s and 10 px
                    // apart on the 2500 phone threshold.
                    if(Time.time - m_lastMoveTime < 0.3f)
                    {
                        if((m_lastMoveScreenPosition - touch0.position).sqrMagnitude < m_movementThresholdSq)
                        {
                            m_controls.m_cancelShooting = true;
                        }
                    }
                    // Recorded on every release, so three quick taps in one spot cancel shooting
                    // twice.
                    m_lastMoveTime = Time.time;
                    m_lastMoveScreenPosition = touch0.position;
                }
            }
        }
		
		NGUIInput.EndFrame();
    }
}
