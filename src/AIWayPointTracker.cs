using System.Collections.Generic;
using UnityEngine;

public class AIWayPointTracker : MonoBehaviour
{
    /// <summary>
    /// Element 0 is always the link being travelled and m_t is the fraction along it; every method
    /// assumes at least one element.
    /// </summary>
    private List<AIWayPointLink> m_path = new List<AIWayPointLink>(8);
    public float m_t;

    public void SetCurrentLink(AIWayPointLink link)
    {
        m_path.Clear();
        m_path.Add(link);
    }

    public void MoveAlongLinkChangeRandom(float distance)
    {
        // t is a fraction, so distance is divided by link length; 3 units on a 10 unit link adds
        // 0.3.
        m_t += distance / m_path[0].m_length;
        if (distance > 0 && m_t > 1.0f)
        {
            // Overshoot carries into the next link so no distance is lost at junctions.
            float remaining = (m_t - 1.0f) * m_path[0].m_length;

            if (m_path.Count == 1)
            {
                // With no planned link left, a random outgoing link from the end is chosen, which
                // may lead straight back.
                m_path[0] = m_path[0].GetRandomLinkFromEnd();
            }
            else
            {
                m_path.RemoveAt(0);
            }

            // Assumes the leftover fits in one link; a very short next link can leave m_t above 1
            // until the next call.
            m_t = remaining / m_path[0].m_length;
        }
    }

    //Moves along the link currently being followed, only moving into other links as we pass through each one
    //If we run out of links to follow the whole way to the destination then we return true and stop with the agent at the end of the track
    public bool MoveAlongPathStopAtEnd(float distance)
    {
        m_t += distance / m_path[0].m_length;
        if (m_t > 1.0f)
        {
            if (m_path.Count == 1)
            {
                // Clamped to the end of the final link; the path keeps its last link so further
                // calls keep returning true.
                m_t = 1.0f;
                return true;
            }

            float remaining = (m_t - 1.0f) * m_path[0].m_length;
            m_path.RemoveAt(0);
            m_t = remaining / m_path[0].m_length;
        }

        return false;
    }

    public Vector3 GetDirection()
    {
        return m_path[0].m_direction;
    }

    public Vector3 GetLinkEndPosition()
    {
        return m_path[0].m_end.transform.position;
    }

    public Vector3 GetLinkStartPosition()
    {
        return m_path[0].m_start.transform.position;
    }

    public void SwapDirection()
    {
        AIWayPointLink opposite = m_path[0].FindOppositeLink();
        m_path.Clear();
        m_path.Add(opposite);

        // The opposite link runs end to start, so the same spot is at 1 - t.
        m_t = 1.0f - m_t;
    }

    public Vector3 SetToClosestPoint(Vector3 targetPoint)
    {
        // Writes m_t directly as the fraction of the closest point.
        return m_path[0].GetClosestPointOnLink(targetPoint, out m_t);
    }

    public void MoveTowardsPoint(Vector3 targetPoint, float distance)
    {
        //Get the direction to the target
        Vector3 targetDir = targetPoint - GetPositionOnLink();
        Vector3 targetDirNormal = targetDir.normalized;

        //Get the angle between the tracked link direction and the target direction
        float linkDot = Vector3.Dot(m_path[0].m_direction, targetDirNormal);

        //See if it's better to move forwards or backwards into new links
        if (linkDot > 0)
        {
            //Move along the link by the allotted distance either until we hit the end of the link or the target
            float magToTarget = Vector3.Dot(m_path[0].m_direction, targetDir);
            // Min with the projected distance stops at the target's projection instead of
            // overshooting it.
            m_t += Mathf.Min(distance, magToTarget) / m_path[0].m_length;

            //See if we should pass onto a new link
            if (m_t > 1.0f)
            {
                float remaining = (m_t - 1.0f) * m_path[0].m_length;

                //Link to the next thing, but always swapping to links in the correct direction
                m_path[0] = m_path[0].GetBestLinkInDirectionFromEnd(targetDirNormal);

                m_t = remaining / m_path[0].m_length;
            }
        }
        else
        {
            //Move along the link by the allotted distance either until we hit the end of the link or the target
            float magToTarget = -Vector3.Dot(m_path[0].m_direction, targetDir);
            // Moving backwards, t decreases; the overshoot below zero goes onto a link chosen at
            // the start waypoint.
            m_t -= Mathf.Min(distance, magToTarget) / m_path[0].m_length;

            //See if we should pass onto a new link
            if (m_t < 0.0f)
            {
                float remaining = -m_t * m_path[0].m_length;

                //Link to the next thing, but always swapping to links in the correct direction
                m_path[0] = m_path[0].GetBestLinkInDirectionFromStart(targetDirNormal);

                // The new link leaves the start waypoint, so remaining is measured from its start,
                // not the end.
                m_t = remaining / m_path[0].m_length;
            }
        }
    }

    public Vector3 GetPositionOnLink()
    {
        return m_path[0].GetPositionOnLink(m_t);
    }

    public void StartPathToDestination(Vector3 destination)
    {
        AIWayPointLink link = m_path[0];
        // Null when there is no reverse link, in which case only the forward direction is used.
        AIWayPointLink oppositeLink = link.FindOppositeLink();
        m_path.Clear();
        
        //How much closer would we get to the destination from either direction
        float distance = (transform.position - destination).magnitude;
        float bestScore;
        AIWayPointLink ourBestLink = link.m_end.GetLinkWithBestDestinationScore(destination, distance, 1, 2, 2, out bestScore);
        if (oppositeLink == null)
        {
            m_path.Add(link);
            m_path.Add(ourBestLink);
            return;
        }
        float oppBestScore;
        AIWayPointLink oppBestLink = oppositeLink.m_end.GetLinkWithBestDestinationScore(destination, distance, 1, 2, 2, out oppBestScore);
        // Each direction is scored as its current link plus the best follow-on link, a two-link
        // lookahead with weights 1, 2, 2.
        if ((link.GetDestinationScore(destination, distance, 1, 2, 2) + bestScore) > (oppositeLink.GetDestinationScore(destination, distance, 1, 2, 2) + oppBestScore))
        {
            m_path.Add(link);
            m_path.Add(ourBestLink);
        }
        else
        {
            // Switching to the opposite link keeps the same spot by mirroring t.
            m_t = 1.0f - m_t;

            m_path.Add(oppositeLink);
            m_path.Add(oppBestLink);
        }
    }

    public void UpdatePathToDestination(Vector3 destination, float maxDistanceError)
    {
        AIWayPointLink lastLink = m_path[m_path.Count - 1];

        //If the destination is too far away from the last link when we get there then add a new link that fits the destination better
        float t;
        Vector3 closest = lastLink.GetClosestPointOnLink(destination, out t);
        // Squared comparison avoids a root; extends only by one link per call.
        if ((closest - destination).sqrMagnitude > (maxDistanceError * maxDistanceError))
        {
            float distance = (lastLink.m_end.transform.position - destination).magnitude;
            float bestScore;
            AIWayPointLink newLink = lastLink.m_end.GetLinkWithBestDestinationScore(destination, distance, 1, 2, 2, out bestScore);
            m_path.Add(newLink);
        }
    }

    public void OptimisePathToDesination()
    {
    }
}
