/*
 * Builds a waypoint graph once at startup and answers path queries over it. Awake takes every
 * AIWayPoint under the scene's WorldGrid, sweeps a sphere between each pair and joins pairs with a
 * clear line of sight in both directions. After that the graph is only read: SnapToClosestLink
 * searches m_links, GeneratePathThroughPoints chains greedy depth-limited searches, and
 * AstarRouteBetween runs a weighted A* search.
 */
using UnityEngine;
using System.Collections.Generic;

public class AIController : MonoBehaviour
{
	private static AIController g_instance = null;
	/// <summary>
	/// Shared by both line-of-sight tests; each call overwrites its origin and direction before
	/// casting.
	/// </summary>
	private static Ray 			g_ray = new Ray();
	
	public static AIController Instance()
	{
		return g_instance;
	}
	
	private AIWayPoint[] m_wayPoints;
	/// <summary>
	/// Holds one link per joined pair, the A-to-B one; the reverse link is kept only on the
	/// waypoint.
	/// </summary>
	private List<AIWayPointLink> m_links = new List<AIWayPointLink>(256);
	
	private void Awake()
	{
		g_instance = this;
		
		WorldGrid grid = FindObjectOfType(typeof(WorldGrid)) as WorldGrid;
		
		m_wayPoints = grid.GetComponentsInChildren<AIWayPoint>();
		
		// Starting j at i + 1 tests each unordered pair once, so 10 waypoints cost 45 casts.
		for( int i = 0; i < m_wayPoints.Length; i++ )
		{
			AIWayPoint wpA = m_wayPoints[i];
			Vector3 wpAPos = wpA.transform.position;
			
			// create links
			for( int j = i + 1; j < m_wayPoints.Length; j++ )
			{
				AIWayPoint wpB = m_wayPoints[j];
				
				if( IsLineOfSightClear( wpAPos, wpB.transform.position ) )
				{
					AIWayPointLink link = wpA.JoinToWayPoint( wpB );
					m_links.Add( link );
					// The searches follow only a waypoint's own m_links, so the reverse join makes
					// each link usable from both ends.
					wpB.JoinToWayPoint( wpA );
				}
			}
		}
	}
	
	/// <summary>
	/// Unity normalizes a Ray's direction, so its dot product with diff is the full length: for
	/// (0,0,0) to (3,4,0) the direction is (0.6,0.8,0) and dist is 1.8 + 3.2 = 5.
	/// </summary>
	public bool IsLineOfSightClear( Vector3 start, Vector3 end )
	{
		Vector3 diff = end - start;
		g_ray.origin = start;
		g_ray.direction = diff;
		float dist = Vector3.Dot( g_ray.direction, diff );
		RaycastHit hitInfo;
		return !Physics.SphereCast( g_ray, 0.25f, out hitInfo, dist, (int)LayerManager.m_aiWayPointSightLayers );
	}
	
	/// <summary>
	/// A hit still counts as clear when the first collider struck is the target itself; the
	/// short-circuit reads hitInfo only after a hit.
	/// </summary>
	public bool IsLineOfSightClear( Vector3 start, Collider targetCollider )
	{
		Vector3 diff = targetCollider.transform.position - start;
		g_ray.origin = start;
		g_ray.direction = diff;
		float dist = Vector3.Dot( g_ray.direction, diff );
		RaycastHit hitInfo;
		return !Physics.SphereCast( g_ray, 0.25f, out hitInfo, dist, (int)LayerManager.m_aiWayPointSightLayers ) || hitInfo.collider == targetCollider;
	}
	
	/// <summary>
	/// With no links the tracker keeps its position, t becomes 0 and a null link is passed on.
	/// </summary>
	public void SnapToClosestLink( AIWayPointTracker tracker )
	{
		Vector3 currentPos = tracker.transform.position;
		Vector3 closestPointOnLink = currentPos;
		float closestDistanceSq = float.PositiveInfinity;
		float closestT = 0.0f;
		AIWayPointLink closestLink = null;
		
		foreach( AIWayPointLink link in m_links )
		{
			float nearestT = 0.0f;
			Vector3 onLink = link.GetClosestPointOnLink(currentPos, out nearestT);
			float distSq = ( onLink - currentPos ).sqrMagnitude;
			
			if( distSq < closestDistanceSq )
			{
				closestDistanceSq = distSq;
				closestPointOnLink = onLink;
				closestT = nearestT;
				closestLink = link;
			}
		}
		
		tracker.transform.position = closestPointOnLink;
		tracker.m_t = closestT;
		tracker.SetCurrentLink( closestLink );
	}
	
	/// <summary>
	/// Returns null when there are no waypoints, and the first of equally close ones.
	/// </summary>
	public AIWayPoint GetClosestWayPoint( Vector3 position )
	{
		AIWayPoint currentClosest = null;
		float currentShortest = float.PositiveInfinity;
		foreach( AIWayPoint wp in m_wayPoints )
		{
			float d = (wp.transform.position - position).sqrMagnitude;
			if( d < currentShortest )
			{
				currentClosest = wp;
				currentShortest = d;
			}
		}
		
		return currentClosest;
	}
	
	/// <summary>
	/// Needs at least one target point. Legs run from the last target backward because FindRoute
	/// inserts at the front: for A, B, C it prepends the route B to C, then A to B, then A's
	/// waypoint. Each leg supplies the points after its start, so no start appears twice, and an
	/// unsolved leg adds nothing.
	/// </summary>
	public void GeneratePathThroughPoints( List<Vector3> targetPoints, List<Vector3> generatedPath )
	{
		AIWayPoint previousPoint = GetClosestWayPoint( targetPoints[targetPoints.Count-1] );
		
		for( int i = targetPoints.Count - 2; i >= 0; i-- )
		{
			AIWayPoint p = GetClosestWayPoint( targetPoints[i] );
			FindRoute( p, previousPoint, generatedPath, 0 );
			previousPoint = p;
		}
		
		generatedPath.Insert( 0, previousPoint.transform.position );
	}
	
	// depth search, not very efficient, but trying for simplicity
	private bool FindRoute( AIWayPoint currentPoint, AIWayPoint detinationPoint, List<Vector3> generatedPath, int depth )
	{
		// Points are inserted only while a successful recursion unwinds, so a failed branch leaves
		// generatedPath untouched.
		for( int i = 0; i < currentPoint.m_links.Count; i++ )
		{
			if( currentPoint.m_links[i].m_end == detinationPoint )
			{
				generatedPath.Insert( 0, currentPoint.m_links[i].m_end.transform.position );
				return true;
			}
		}
		
		depth++;
		
		// Calls at depths 0 through 10 still test direct links, so routes of up to 11 links can be
		// found.
		if( depth > 10 )
		{
			// dont want to search too deep
			return false;
		}
		
		List<AIWayPointLink> connectedLinks = new List<AIWayPointLink>(currentPoint.m_links);
		// Nearest neighbour to the destination first, by squared straight-line distance.
		connectedLinks.Sort( 	delegate(AIWayPointLink a, AIWayPointLink b)
								{
									float distToDestA = (a.m_end.transform.position - detinationPoint.transform.position).sqrMagnitude;
									float distToDestB = (b.m_end.transform.position - detinationPoint.transform.position).sqrMagnitude;
									
									if( distToDestA > distToDestB )
									{
										return 1;
									}
									else if( distToDestB > distToDestA )
									{
										return -1;
									}
			
									return 0;
								} );
		
		// try closest first, else try more generic sort
		for( int i = 0; i < connectedLinks.Count; i++ )
		{
			if( FindRoute( connectedLinks[i].m_end, detinationPoint, generatedPath, depth ) )
			{
				generatedPath.Insert( 0, connectedLinks[i].m_end.transform.position );
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// The frontier is re-sorted each pass by cost plus straight-line estimate, and expanded serves
	/// as the closed set. Returns waypoints from source to destination, or null when unreachable.
	/// </summary>
	private List<AIWayPoint> AstarRouteBetween( AIWayPoint sourcePoint, AIWayPoint destinationPoint, float maxPreferredDistance )
	{
		List<AstarWayPoint> frontier = new List<AstarWayPoint>();
		List<AstarWayPoint> expanded = new List<AstarWayPoint>();
		
		AstarWayPoint newPoint = new AstarWayPoint(sourcePoint, destinationPoint);
		newPoint.distanceTo = 0.0f; // cost from previous point, 0 for start
		frontier.Add( newPoint );

		while( frontier.Count > 0 )
		{
			// pick best option
			frontier.ForEach(	delegate(AstarWayPoint point)
								{
									point.total = point.distanceTo + point.heuristic;
								} );
			frontier.SortAscending(delegate(AstarWayPoint point)
									{
										return point.total;
									} );
			AstarWayPoint selected = frontier.PopFront();
			expanded.Add( selected );
		
			// Tested when taken, not when discovered, so a cheaper prev chain found meanwhile
			// still counts.
			if( selected.point == destinationPoint )
			{
				// route found!
				List<AIWayPoint> route = new List<AIWayPoint>();
				AstarWayPoint current = selected;
				// Only the source has a null prev; inserting at the front while walking back gives
				// source-first order.
				while( current.prev != null )
				{
					route.Insert( 0, current.point );
					current = current.prev;
				}
				
				route.Insert( 0, current.point );
				return route;
			}
		
			// expand
			foreach( AIWayPointLink link in selected.point.m_links )
			{
				if( expanded.Find(delegate(AstarWayPoint test) {return test.point == link.m_end; }) != null )
				{
					continue;
				}
				
				float newDist = (link.m_end.transform.position - selected.point.transform.position).magnitude;
				// prefer shorter routes
				if( newDist > maxPreferredDistance )
				{
					// With maxPreferredDistance 10, a 12-unit link costs 24, so two 8-unit hops
					// (16) beat it.
					newDist *= 2.0f;
				}
				
				AstarWayPoint exists = frontier.Find(delegate(AstarWayPoint test) {return test.point == link.m_end; });
				// New entries start at float.MaxValue, so the comparison below gives them their
				// first cost and prev.
				if( exists == null )
				{
					exists = new AstarWayPoint(link.m_end, destinationPoint);
					frontier.Add( exists );
				}
				
				newDist += selected.distanceTo;
				if( exists.distanceTo > newDist )
				{
					exists.distanceTo = newDist;
					exists.prev = selected;
				}
			}
		}
		
		// no route found :(
		return null;		
	}		
		
	/// <summary>
	/// Both ends snap to their nearest waypoints, so the route starts and ends at waypoints, not at
	/// from and to.
	/// </summary>
	public List<Vector3> AstarRouteBetween( Vector3 from, Vector3 to, float maxPreferredDistance )
	{
		AIWayPoint source = GetClosestWayPoint( from );
		AIWayPoint dest = GetClosestWayPoint( to );
		
		List<AIWayPoint> route = AstarRouteBetween( source, dest, maxPreferredDistance );
		
		if( route != null )
		{
			List<Vector3> positions = new List<Vector3>();
			foreach( AIWayPoint wp in route )
			{
				positions.Add( wp.transform.position );
			}
			
			return positions;
		}
		
		return null;
	}
	
	/// <summary>
	/// Search node; its heuristic, the straight-line distance to the target, is fixed at
	/// construction.
	/// </summary>
	private class AstarWayPoint
	{
		public AIWayPoint point;
		public AstarWayPoint prev;
		public float heuristic; // estimated distance to destination
		public float total; // total estimated distance if expanded this node
		public float distanceTo = float.MaxValue; // distance to this node from source using current path
		
		public AstarWayPoint( AIWayPoint source, AIWayPoint target )
		{
			point = source;
			heuristic = (point.transform.position - target.transform.position).magnitude;
		}
	}
}
