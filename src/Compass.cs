/*
 * Shows screen-edge markers that point toward the exits of the room the local player is in. Awake
 * takes every child object as a marker and hides it. Start keeps only the block joins where
 * neither block is an enemy spawn block. Each frame, Update finds the player's room and rebuilds
 * the list of exit centres when the room changes. Each exit outside the main camera's view then
 * gets a marker placed through the HUD camera on an inset rectangle near the screen edge. While
 * the game has not started or has finished, every marker is hidden and the room is forgotten.
 */
using UnityEngine;
using System.Collections.Generic;

public class Compass : MonoBehaviour
{
	/// <summary>
	/// Filled in Awake from the children in order. Marker n always belongs to exit n in
	/// m_doorLocations.
	/// </summary>
	GameObject[] m_doorMarkers;
	List<BlockJoin> m_validBlockJoins;
	/// <summary>
	/// World centres of the current room's exits. The list is cleared and refilled only when the
	/// room changes.
	/// </summary>
	List<Vector3> m_doorLocations = new List<Vector3>(16);


	public float m_xEdgeDistance = 0.4f;
	public float m_yEdgeTopDistance = 0.2f;
	public float m_yEdgeBottomDistance = 0.2f;

	public float m_depth = 2.0f;

	/// <summary>
	/// -1 means no room is recorded, so the next valid room index always forces a rebuild. It is
	/// reset to -1 whenever the game is not running.
	/// </summary>
	int m_currentRoomIndex = -1;

	void Awake()
	{
		m_doorMarkers = new GameObject[transform.childCount];
		for(int n = 0; n < m_doorMarkers.Length; ++n)
		{
			m_doorMarkers[n] = transform.GetChild(n).gameObject;
			GameObjectUtils.SetActiveRecursively(m_doorMarkers[n], false);
		}
	}

	/// <summary>
	/// The filter runs once. Each later room change scans this reduced list, not the grid's full
	/// join list.
	/// </summary>
	void Start()
	{
		WorldGrid grid = WorldGrid.Instance();
		m_validBlockJoins = new List<BlockJoin>(grid.m_blockJoins.Count);
		foreach(BlockJoin blockJoin in grid.m_blockJoins)
		{
			if(!grid.IsEnemySpawnBlock(blockJoin.m_blockA) && !grid.IsEnemySpawnBlock(blockJoin.m_blockB))
			{
				m_validBlockJoins.Add(blockJoin);
			}
		}
	}

    void Update()
    {
		if(WorldGrid.Instance() == null || LocalPlayer.Instance() == null)
		{
			return;
		}

		if(!GameState.Instance().HasStarted() || GameState.Instance().HasFinished())
		{
			if(m_currentRoomIndex != -1)
			{
				m_doorLocations.Clear();
				for(int n = 0; n < m_doorMarkers.Length; ++n)
				{
					GameObjectUtils.SetActiveRecursively(m_doorMarkers[n], false);
				}

				m_currentRoomIndex = -1;
			}
			return;
		}
		int roomIndex = WorldGrid.Instance().GetRoomIndex(LocalPlayer.Instance().transform.position);
		if(roomIndex != 0xFE) // 254 == not in a room
		{
			// The exit list is rebuilt only when the room changes. While the player is outside any
			// room, the last room's exits stay listed.
			if(m_currentRoomIndex != roomIndex)
			{
				m_currentRoomIndex = roomIndex;
				// hide all ready
				for(int n = 0; n < m_doorMarkers.Length; ++n)
				{
					GameObjectUtils.SetActiveRecursively(m_doorMarkers[n], false);
				}
				m_doorLocations.Clear();

				// An index outside m_blocks leaves the exit list empty, so no markers are shown.
				if(m_currentRoomIndex >= 0 && m_currentRoomIndex < WorldGrid.Instance().m_blocks.Count)
				{
					WorldGridBlock room = WorldGrid.Instance().m_blocks[m_currentRoomIndex];

					foreach(BlockJoin blockJoin in m_validBlockJoins)
					{
						if(blockJoin.IsConntectedTo(room))
						{
							m_doorLocations.Add(blockJoin.GetCentrePosition());
						}
					}	
				}
			}
		}

	
		
		Vector3 screenCenter = new Vector3(0.5f, 0.5f, 0.0f);

		// Indexes markers by exit; exits beyond the number of child markers are not shown.
		for(int n = 0; n < Mathf.Min(m_doorLocations.Count, m_doorMarkers.Length); ++n)
		{		
			Vector3 viewportPosition = Camera.main.WorldToViewportPoint(m_doorLocations[n]);

			{
				bool offscreen = false;

				// Only points outside the 0 to 1 viewport square get a marker. An exit that is on
				// screen has its marker hidden.
				if(viewportPosition.x < 0.0f || viewportPosition.x > 1.0f ||
				   viewportPosition.y < 0.0f || viewportPosition.y > 1.0f)
				{
					offscreen = true;
				}



				if(offscreen)
				{
					// Pixel coordinates are divided by the screen size to get a 0 to 1 position.
					// Zeroing z keeps the direction from the screen centre purely two-dimensional.
					Vector3 p = Camera.main.WorldToScreenPoint(m_doorLocations[n]);
					p.x /= Screen.width;
					p.y /= Screen.height;
					p.z = 0.0f;
					Vector3 dir = (p-screenCenter).normalized;
					
					// The ratio scales the direction so it just reaches the inset edge. For
					// example, with inset 0.4 and dir (0.8, 0.6), ratioX is 0.5 and ratioY is 0.2
					// / 0.6, about 0.333. A zero component gives an infinite ratio, so the other
					// axis wins.
					float ratioX = Mathf.Abs(m_xEdgeDistance / dir.x);
					
					float ratioY = 0.0f;
					if(dir.y > 0.0f)
					{
						ratioY = Mathf.Abs(m_yEdgeTopDistance / dir.y);
					}
					else
					{
						ratioY = Mathf.Abs(m_yEdgeBottomDistance / dir.y);
					}
					
					// The smaller ratio wins, so the marker stops at whichever inset edge the ray
					// meets first. In the example, ratioY wins and p becomes about (0.767, 0.7).
					if(ratioY > ratioX)
					{
						p = screenCenter+dir*ratioX;
					}
					else
					{
						p = screenCenter+dir*ratioY;
					}



					// The clamped viewport point becomes a world position for the HUD camera. Its
					// depth is then replaced by m_depth.
					Vector3 screenPosition = HUDCamera.Instance().GetCamera().ViewportToWorldPoint(p);

					screenPosition.z = m_depth;
					
					GameObjectUtils.SetActiveRecursively(m_doorMarkers[n], true);
					m_doorMarkers[n].transform.position = screenPosition;
				}
				else
				{
					GameObjectUtils.SetActiveRecursively(m_doorMarkers[n], false);
					continue;
				}
			}

		}
    }



	/// <summary>
	/// This counts every exit of the current room, including exits beyond the number of markers and
	/// exits whose markers are hidden because they are on screen.
	/// </summary>
	public int GetNumIconsOnScreen()
	{
		return m_doorLocations.Count;
	}
}
