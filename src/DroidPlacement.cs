/*
 * Controls a deployable droid that the player steers by drawing a path with touch, with
 * m_maxDistance capping distance drawn plus distance already moved. Start hides the gun and base
 * and disables attackability and path following until OnDeployed turns them on. While enabled, it
 * registers four touch callbacks with PlayerControls: the bid claims touches near the droid, begin
 * clears the path, update extends it, and end starts following. Update turns the droid along its
 * velocity, plays its movement sound, tracks distance moved and switches the drag icons.
 */
using UnityEngine;
using System.Collections.Generic;

using SimpleAI.Navigation;

internal class DroidPlacement : MonoBehaviour
{
    public float m_speed;
    public float m_maxDistance = 50.0f;

    public GameObject m_activeIcon;
    public GameObject m_inactiveIcon;

    private enum eIconState
    { 
        INACTIVE,
        ACTIVE,
        ALL_DISABLED
    }

    Vector3 m_currentWorldTouchPosition = Vector3.zero;
    DroidGun m_gun;
    DroidBase m_base;
    CanBeAttackedByEnemy m_canBeAttacked;
    PhysicalPathFollower m_pathFollower;
    float m_distanceDrawn = 0.0f;
    float m_distanceMoved = 0.0f;

    SimplePathRequester m_pathRequester;

    private bool m_isDrawingPath = false;
    private eIconState m_iconState = eIconState.INACTIVE;

    private AudioSource m_sound;
    private Vector3 m_lastPosition = Vector3.zero;

    void Start()
    {
        m_gun = gameObject.GetComponentInChildren<DroidGun>();
        m_gun.gameObject.SetActive(false);

        m_base = gameObject.GetComponentInChildren<DroidBase>();
        m_base.gameObject.SetActive(false);

        m_canBeAttacked = gameObject.GetComponentInChildren<CanBeAttackedByEnemy>();
        m_canBeAttacked.enabled = false;

        m_pathFollower = gameObject.GetComponent<PhysicalPathFollower>();
        m_pathFollower.enabled = false;

        m_sound = gameObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Awake runs before OnEnable registers the touch callbacks, so the requester and follower are
    /// ready for them.
    /// </summary>
    void Awake()
    { 
        m_pathFollower = gameObject.GetComponent<PhysicalPathFollower>();
        m_pathRequester = gameObject.AddComponent<SimplePathRequester>();
    }

    void OnEnable()
    {
        if (PlayerControls.Instance() != null)
            PlayerControls.Instance().AddActor(BidForScreenTouchCallback, BeginScreenTouchCallback, UpdateScreenTouchCallback, EndScreenTouchCallback);

        GameObjectUtils.SetActiveRecursively(m_activeIcon, false);
        GameObjectUtils.SetActiveRecursively(m_inactiveIcon, true);
    }

    /// <summary>
    /// A kill runs the same teardown as disabling: children are switched off and the touch
    /// callbacks removed.
    /// </summary>
    void OnKilled(bool causedByPlayer)
    {
        OnDisable();
    }

    void OnDisable()
    {
        GameObjectUtils.EnableRecursive(transform, false);

        if(PlayerControls.Instance() != null)
            PlayerControls.Instance().RemoveActor(BidForScreenTouchCallback, BeginScreenTouchCallback, UpdateScreenTouchCallback, EndScreenTouchCallback);
    }

    void OnDeployed()
    {
        m_gun.gameObject.SetActive(true);
        m_base.gameObject.SetActive(true);
        m_canBeAttacked.enabled = true;
        m_pathFollower.enabled = true;

        m_lastPosition = transform.position;
    }

    void Update()
    {
        // A squared speed of 0.2 is about 0.45 units per second; below it the droid counts as
        // still and its sound stops.
        if (rigidbody.velocity.sqrMagnitude > 0.2f)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(rigidbody.velocity), 0.1f);

            if (!m_sound.isPlaying)
            {
                m_sound.volume = AudioManager.Instance().GetMasterSFXVolume();
                m_sound.Play();
            }

            // Each frame adds at most 1 unit, so a sudden jump in position cannot use up the
            // budget at once.
            m_distanceMoved += Mathf.Min((m_lastPosition - transform.position).magnitude, 1.0f);
            m_lastPosition = transform.position;
        }
        else
        {
            if (m_sound.isPlaying)
                m_sound.Stop();
        }

        if (m_gun.IsFiring())
        {
            m_pathFollower.m_speed = 0.75f;
        }
        else
        {
            m_pathFollower.m_speed = m_speed;
        }
        
        if (m_canBeAttacked.enabled)
        {
            // Attackability is dropped once the gun's ammo reaches 0. It is only re-checked while
            // enabled, so it is not restored here.
            m_canBeAttacked.enabled = (m_gun.GetAmmo() > 0);
        }

        // Within 1 unit of the budget both icons are hidden for good, and the bid then declines
        // every touch.
        if (m_iconState != eIconState.ALL_DISABLED && m_distanceMoved >= m_maxDistance - 1.0f)
        {
            GameObjectUtils.SetActiveRecursively(m_activeIcon, false);
            GameObjectUtils.SetActiveRecursively(m_inactiveIcon, false);

            m_iconState = eIconState.ALL_DISABLED;
        }


        if (m_iconState == eIconState.INACTIVE)
        {
            if (IsDragging())
            {
                GameObjectUtils.SetActiveRecursively(m_activeIcon, true);
                GameObjectUtils.SetActiveRecursively(m_inactiveIcon, false);

                m_iconState = eIconState.ACTIVE;
            } 
        }
        else if (m_iconState == eIconState.ACTIVE)
        {
            if (IsDragging() == false)
            {
                GameObjectUtils.SetActiveRecursively(m_activeIcon, false);
                GameObjectUtils.SetActiveRecursively(m_inactiveIcon, true);

                m_iconState = eIconState.INACTIVE;
            }
        }
    }

    public bool IsDragging()
    {
        return m_isDrawingPath;
    }

    public Vector3 GetCurrentTouchPosition()
    {
        return m_currentWorldTouchPosition;
    }

    Ray m_ray = new Ray();

    /// <summary>
    /// Returns 1 to claim a touch and -1 to decline. A touch 1.2 units away has squared distance
    /// 1.44, which is under 2.25, so it is claimed.
    /// </summary>
    float BidForScreenTouchCallback(Vector2 screenPosition)
    {
        if (m_distanceMoved >= m_maxDistance - 1.0f)
            return -1;

        m_currentWorldTouchPosition = InputUtils.GetScreenPositionOnXZPlane(screenPosition);

        float sqrRad = 1.5f * 1.5f;

        if ((transform.position - m_currentWorldTouchPosition).sqrMagnitude < sqrRad)
        {
            return 1.0f;
        }

        return -1.0f;
    }

    void BeginScreenTouchCallback(Vector2 screenPosition)
    {
        m_currentWorldTouchPosition = InputUtils.GetScreenPositionOnXZPlane(screenPosition);

        m_isDrawingPath = true;

        // Drawing restarts the path from scratch and stops the droid until the finger lifts.
        // m_distanceDrawn resets, but m_distanceMoved is kept.
        m_pathFollower.Clear();
        m_pathFollower.FollowPath(false);

        m_distanceDrawn = 0;
    }

    void UpdateScreenTouchCallback(Vector2 screenPosition)
    {
        if (m_distanceDrawn + m_distanceMoved >= m_maxDistance)
            return;

        m_currentWorldTouchPosition = InputUtils.GetScreenPositionOnXZPlane(screenPosition);

        Vector3 lastPoint;

        // New segments continue from the end of the existing path, or from the droid when it has
        // none.
        if (m_pathFollower.GetNumPathNodes() != 0)
            lastPoint = m_pathFollower.GetLastPathPoint();
        else
            lastPoint = transform.position;

        Vector3 toPoint = m_currentWorldTouchPosition - lastPoint;

        // Only one path request runs at a time, and moves of 1 unit or less since the last point
        // are ignored.
        if (!m_pathRequester.IsRequestActive() && toPoint.sqrMagnitude > 1.0f)
        {
            // A 0.5 radius sphere cast down from 20 units above over 40 units rejects touch points
            // with movement-layer geometry there. The point must also lie in a room.
            m_ray.origin = m_currentWorldTouchPosition + Vector3.up * 20;
            m_ray.direction = -Vector3.up;

            if (Physics.SphereCast(m_ray, 0.5f, 40f, LayerManager.m_playerMovementLayers) == false
                    && WorldGrid.Instance().IsPositionInARoom(m_currentWorldTouchPosition))
            {
                // Ray normalizes its direction, so the dot product below is the segment length.
                // Backing the origin off 0.5 and adding 0.5 to the cast covers the whole segment.
                // A blocked segment is routed by the path requester, while a clear one is appended
                // directly.
                m_ray.direction = toPoint;
                m_ray.origin = lastPoint - m_ray.direction * 0.5f;

                float toPointLength = Vector3.Dot(m_ray.direction, toPoint);

                if (Physics.SphereCast(m_ray, 0.5f, toPointLength + 0.5f, LayerManager.m_playerMovementLayers))
                {
                    m_pathRequester.RequestPath(
                            lastPoint,
                            m_currentWorldTouchPosition,
                            AppendPath,
                            PathFailed);
                }
                else
                {
                    m_pathFollower.AddPathNode(m_currentWorldTouchPosition);
                    m_distanceDrawn += toPointLength;
                }
            }
        }
    }

    void EndScreenTouchCallback(Vector2 screenPosition)
    {
        m_isDrawingPath = false;

        m_pathFollower.FollowPath(true);
    }

    void AppendPath(IPathTerrain terrain, IPathRequestQuery request)
    {
        List<Vector3> path = m_pathFollower.GetNodesList();
        // offsetIndex is the node count before the solution is written, so the smoothing below
        // leaves earlier nodes alone.
        int offsetIndex = path.Count;
        request.GetSolutionPath(terrain, ref path, true);

        // Smooths the new nodes. A blocked segment keeps its end node and i advances. A clear one
        // has its end node removed, and path[i] is then tested against the node after it.
        for (int i = offsetIndex; i < path.Count - 1; )
        {
            Vector3 toNext = path[i + 1] - path[i];
            m_ray.direction = toNext;
            m_ray.origin = path[i] - m_ray.direction * 0.5f;

            float toNextLength = Vector3.Dot(m_ray.direction, toNext) + 0.5f;

            if (Physics.SphereCast(m_ray, 0.5f, toNextLength, LayerManager.m_playerMovementLayers))
            {
                ++i;
            }
            else if (Physics.Raycast(m_ray, toNextLength, LayerManager.m_playerMovementLayers))
            {
                ++i;
            }
            else
            {
                path.RemoveAt(i + 1);
            }
        }

        // Recomputes the drawn length over the whole list, starting from the droid's position.
        Vector3 last = transform.position;
        m_distanceDrawn = 0;

        for (int i = 0; i < path.Count; ++i)
        {
            m_distanceDrawn += (path[i] - last).magnitude;
            Vector3 previous = last;
            last = path[i];

            // Trims the path to the budget. With a budget of 50, 40 moved and a running total of
            // 52 at node i, the node is pulled 2 units back along its incoming segment and later
            // nodes are dropped. The excess never exceeds that segment, since the total was within
            // budget before it.
            if (m_distanceDrawn + m_distanceMoved > m_maxDistance)
            {
                float extraDist = m_distanceDrawn + m_distanceMoved - m_maxDistance;
                Vector3 forward = (path[i] - previous);
                Vector3 forwardNorm = forward.normalized;
                path[i] -= forwardNorm * extraDist;

                while (i + 1 < path.Count)
                {
                    path.RemoveAt(i + 1);
                }

                break;
            }
        }
    }

    /// <summary>
    /// A failed request leaves the path unchanged.
    /// </summary>
    void PathFailed()
    {
    }
}
