using UnityEngine;

/// <summary>
/// Directed edge between two waypoints; m_direction is unit length and m_length the distance, so t
/// in [0,1] maps to start..end.
/// </summary>
[System.Serializable]
public class AIWayPointLink
{
    public AIWayPoint m_start;
    public AIWayPoint m_end;
    public float m_length;
    public Vector3 m_direction = Vector3.zero;

    public AIWayPointLink()
    {
    }

    public void Create(AIWayPoint start, AIWayPoint end)
    {
        m_start = start;
        m_end = end;
        Vector3 dif = m_end.transform.position - m_start.transform.position;
        m_direction = dif.normalized;
        // Dot of a vector with its own normal is its magnitude, e.g. dif (3,4,0) gives direction
        // (0.6,0.8,0) and length 5.
        m_length = Vector3.Dot(dif, m_direction);
    }

    //Gets a factor by which this link is desirable based on the following criteria:
    // 1. Moving through a link in a direction that directly approaches the destination is good
    // 2. Passing the destination is good
    // 3. Getting close to the destination by the closest route is good
    // The factors determine how much influence each has on the outcome
    public float GetDestinationScore(Vector3 destination, float currentDistance, float directionFactor, float endDistanceFactor, float closestPointDistanceFactor)
    {
        // Divides by currentDistance, so a caller standing exactly on the destination gets
        // infinite or NaN scores.
        float currentDistanceInv = 1.0f / currentDistance;

        //How close is the start to the destination
        Vector3 destFromStart = destination - m_start.transform.position;
        // Only the direction term uses the normalized vector; the projection below needs the
        // unnormalized one to get a distance.
        Vector3 destFromStartDir = destFromStart.normalized;

        //How close is the end to the destination
        float reachedDistance = (destination - m_end.transform.position).magnitude;

        //How well do the traversal direction match the direction of the destination
        float score = Vector3.Dot(destFromStartDir, m_direction) * directionFactor;

        //How far through do we get using this link
        score += (currentDistance - reachedDistance) * currentDistanceInv * endDistanceFactor;

        //How close can we get to the destination by this route
        float t = Mathf.Clamp(Vector3.Dot(destFromStart, m_direction), 0, m_length);
        // Projection clamped to the segment, so a destination behind the start scores from the
        // start point itself.
        Vector3 closestPoint = m_start.transform.position + (m_direction * t);
        float closestDistance = (destination - closestPoint).magnitude;
        // Both distance terms are fractions of currentDistance, e.g. current 10 and end 4 with
        // factor 2 adds 1.2.
        score += (currentDistance - closestDistance) * currentDistanceInv * closestPointDistanceFactor;

        return score;
    }

    public Vector3 GetClosestPointOnLink(Vector3 position, out float t)
    {
        //Find the closest point on this link to the specified point
        Vector3 curDir = position - m_start.transform.position;
        float curT = Mathf.Clamp(Vector3.Dot(curDir, m_direction), 0, m_length);
        Vector3 curPos = m_start.transform.position + (m_direction * curT);
        // Coincident waypoints give zero length and divide by zero here.
        t = curT / m_length;
        return curPos;
    }

    public float GetClosestTOnLink(Vector3 position)
    {
        //Find the closest point on this link to the specified point
        Vector3 curDir = position - m_start.transform.position;
        float curT = Mathf.Clamp(Vector3.Dot(curDir, m_direction), 0, m_length);
        return curT / m_length;
    }

    public AIWayPointLink FindOppositeLink()
    {
        // Null when the end waypoint has no link back to the start.
        return m_end.FindLinkToWayPointFromEnd(m_start);
    }

    public Vector3 GetPositionOnLink(float t)
    {
        return m_start.transform.position + (m_direction * (m_length * t));
    }

    public AIWayPointLink GetRandomLinkFromEnd()
    {
        return GetRandomLink(m_end);
    }

    public AIWayPointLink GetBestLinkInDirectionFromEnd(Vector3 desiredDirection)
    {
        return m_end.GetBestLinkInDirection(desiredDirection);
    }

    public AIWayPointLink GetBestLinkInDirectionFromStart(Vector3 desiredDirection)
    {
        return m_start.GetBestLinkInDirection(desiredDirection);
    }

    private AIWayPointLink GetRandomLink(AIWayPoint wayPoint)
    {
        int numLinks = wayPoint.m_links.Count;
        // Integer Random.Range excludes the max, so every index is reachable; a waypoint with no
        // links throws here.
        int selectedLink = Random.Range(0, numLinks);
        return wayPoint.m_links[selectedLink];
    }
}
