/*
 * Represents a waypoint node that owns the one-way links leaving it and picks one of them by a
 * given rule: ending at a given waypoint, closest in direction, nearest to a point, or highest
 * destination score. JoinToWayPoint stores each link's length and unit direction from the two
 * transforms' positions at the moment it is called, and nothing here recomputes them later. Every
 * selection method scans m_links in order, keeps the first of any tied links, and returns null
 * when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIWayPoint : MonoBehaviour
{
    /// <summary>
    /// Only links that start at this waypoint are listed here; the 8 is just the starting capacity.
    /// </summary>
    public List<AIWayPointLink> m_links = new List<AIWayPointLink>(8);

    public AIWayPointLink JoinToWayPoint(AIWayPoint other)
    {
        // Only the this-to-other link is added, so travel in both directions needs a call on each
        // waypoint.
        AIWayPointLink newLink = new AIWayPointLink();
        newLink.m_start = this;
        newLink.m_end = other;
        Vector3 vec = other.transform.position - transform.position;
        newLink.m_length = vec.magnitude;
        // This divides by the length to get a unit vector. For example, an offset of (3,4,0) gives
        // a length of 5 and a direction of (0.6,0.8,0).
        newLink.m_direction = vec * (1.0f / newLink.m_length);
        m_links.Add(newLink);

        return newLink;
    }

    /// <summary>
    /// This looks only at outgoing links, so it is false when other links to this waypoint but this
    /// waypoint has no link back.
    /// </summary>
    public bool IsLinkedTo(AIWayPoint other)
    {
        foreach (AIWayPointLink link in m_links)
        {
            if (link.m_end == other)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// AIWayPointLink.FindOppositeLink calls this on a link's end point to find the reverse link.
    /// </summary>
    public AIWayPointLink FindLinkToWayPointFromEnd(AIWayPoint otherPoint)
    {
        foreach (AIWayPointLink link in m_links)
        {
            if (link.m_end == otherPoint)
            {
                return link;
            }
        }

        return null;
    }

    public AIWayPointLink GetBestLinkInDirection(Vector3 desiredDirection)
    {
        // When desiredDirection is a unit vector, each dot lies between -1 and 1, so -2 lets the
        // first link always be taken as the initial best.
        float bestDot = -2;
        AIWayPointLink bestLink = null;
        foreach (AIWayPointLink link in m_links)
        {
            float dot = Vector3.Dot(desiredDirection, link.m_direction);
            if (dot > bestDot)
            {
                bestDot = dot;
                bestLink = link;
            }
        }

        return bestLink;
    }

    public AIWayPointLink GetLinkClosestToPoint(Vector3 point)
    {
        // Squared distances keep the same order as real distances and avoid a square root. The t
        // from GetClosestPointOnLink is not used.
        float bestDistanceSq = float.PositiveInfinity;
        AIWayPointLink bestLink = null;
        foreach (AIWayPointLink link in m_links)
        {
            //Find the closest point on this link to the specified point
            float t;
            Vector3 linkPoint = link.GetClosestPointOnLink(point, out t);
            Vector3 vecToPoint = linkPoint - point;
                
            //See if it's better than our previous best
            float distanceSq = vecToPoint.sqrMagnitude;
            if (distanceSq < bestDistanceSq)
            {
                bestDistanceSq = distanceSq;
                bestLink = link;
            }
        }

        return bestLink;
    }

    //Gets the link that's best taken as a path towards a destination
    public AIWayPointLink GetLinkWithBestDestinationScore(Vector3 destination, float currentDistance, float directionFactor, float endDistanceFactor, float closestPointDistanceFactor, out float bestScoreOut)
    {
        //Pick the best link out of all the connected links
        float bestScore = float.NegativeInfinity;
        AIWayPointLink bestLink = null;
        foreach (AIWayPointLink link in m_links)
        {
            //Evaluate this link's score 
            float score = link.GetDestinationScore(destination, currentDistance, directionFactor, endDistanceFactor, closestPointDistanceFactor);
            if (score > bestScore)
            {
                bestScore = score;
                bestLink = link;
            }
        }

        // With no links, this stays at negative infinity and the method returns null.
        bestScoreOut = bestScore;
        return bestLink;
    }

    /// <summary>
    /// Draws one editor line per outgoing link, from its start to its end.
    /// </summary>
    void OnDrawGizmos()
    {
        foreach (AIWayPointLink link in m_links)
        {
            Gizmos.DrawLine(link.m_start.transform.position, link.m_end.transform.position);
        }
    }
}
