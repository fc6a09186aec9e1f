using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Edge-of-screen arrow pointing to the nearest objective when it is off screen.
/// </summary>
public class CompassWidget : MonoBehaviour 
{
	static CompassWidget g_instance;
	
	GameObject m_marker;
	
	Vector3 m_markerAngles = Vector3.zero;
	
	public float m_xEdgeDistance = 0.4f;
	public float m_yEdgeTopDistance = 0.2f;
	public float m_yEdgeBottomDistance = 0.2f;
	public float m_depth = 2.0f;	// 2.0f for perspective
	
	ExtractionArea m_extractionArea = null;
	
	List<Vector3> m_objectiveLocations = new List<Vector3>(20);
	
	// When the marker switches from own player marker to extraction marker it
	// should result in it setting direction properly the first time
	bool m_instantSetDirectionNextFrame = true;
	
	Vector3 m_lastScreenDirection = Vector3.up;
	
	float m_rotateSpeed = 90.0f;
	float m_angleForTopSpeed = 45.0f;
	
	static public CompassWidget Instance()
	{
		return g_instance;
	}
	
	// Use this for initialization
	void Awake()
	{
		g_instance = this;
		m_marker = transform.GetChild(0).gameObject;
		GameObjectUtils.SetActiveRecursively(m_marker, false);

		m_markerAngles = m_marker.transform.rotation.eulerAngles;
	}
	
	void Start ()
	{
	}
	
	public void ClearObjectiveLocations()
	{
		m_objectiveLocations.Clear();
	}
	
	public void AddObjectiveLocation(Vector3 pos)
	{
		m_objectiveLocations.Add(pos);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_extractionArea == null)
		{
			m_extractionArea = FindObjectOfType(typeof(ExtractionArea)) as ExtractionArea;
		}
		
		// Hidden by default each frame, so any early return leaves the arrow hidden.
		m_marker.SetActive(false);
		
		if (GameState.Instance() == null || GameState.Instance().HasStarted() == false ||
			GameState.Instance().HasFinished())
		{
			return;
		}
		
		if (InGameMap.Instance() != null && InGameMap.Instance().IsShowing())
		{
			return;
		}
		
		SetupMarker();
	}
	
	void SetupMarker()
	{
		{
			if (LocalPlayer.Instance() != null)
			{			
				Camera mainCamera = InGameCamera.Instance().camera;
				Vector3 playerPos = LocalPlayer.Instance().transform.position;
				
				Vector3 objectivePos = GetClosestObjective(playerPos);
				
				float distToObjectiveSq = (objectivePos - playerPos).sqrMagnitude;
				
				// If the extraction is too far away, move the marker closer
				if (distToObjectiveSq > 50.0f*50.0f)
				{
					objectivePos -= playerPos;
					objectivePos.Normalize();
					objectivePos = playerPos + objectivePos*50.0f;
				}
				
				Vector3 centre = new Vector3(0.5f, 0.5f, 0.0f);
				Vector3 pos = mainCamera.WorldToViewportPoint(objectivePos);
				
				// The arrow appears only when the target is outside the viewport.
				if (pos.x < 0.0f || pos.x > 1.0f ||
					pos.y < 0.0f || pos.y > 1.0f)
				{
					// Determine what pos is in viewport space on the compass HUD
					pos = mainCamera.WorldToScreenPoint(objectivePos);
					pos.x = pos.x/Screen.width;
					pos.y = pos.y/Screen.height;
					pos.z = 0.0f;
					
					Vector3 screenDir = (pos - centre).normalized;
					
					if (m_instantSetDirectionNextFrame)
					{
						m_instantSetDirectionNextFrame = false;
					}
					else
					{
						// Turn speed grows with the angle gap up to m_angleForTopSpeed; a 45
						// degree gap turns at the full 90 radians per second, and 22.5 degrees at
						// half.
						float angleBetween = Vector2.Angle(m_lastScreenDirection, screenDir);
						
						angleBetween = Mathf.Min(angleBetween, m_angleForTopSpeed);
						
						float angleScale = angleBetween * Mathf.Deg2Rad / m_angleForTopSpeed;
						
						screenDir = Vector3.RotateTowards(m_lastScreenDirection, 
							screenDir, angleScale*m_rotateSpeed*Time.deltaTime, 0);
					}
					
					m_lastScreenDirection = screenDir;
					
					// Max compass HUD position
					float maxDistX = Mathf.Abs(m_xEdgeDistance/screenDir.x);
					float maxDistY = 0.0f;
					if (screenDir.y > 0.0f)
					{
						maxDistY = Mathf.Abs(m_yEdgeTopDistance/screenDir.y);
					}
					else
					{
						maxDistY = Mathf.Abs(m_yEdgeBottomDistance/screenDir.y);
					}
					
					if (maxDistY > maxDistX)
					{
						pos = centre + screenDir * maxDistX;
					}
					else
					{
						pos = centre + screenDir * maxDistY;
					}
					
					// Determine 3d worldspace position of point
					Vector3 posWS = HUDCamera.Instance().GetCamera().ViewportToWorldPoint(pos);
					// Fixed depth in front of the HUD camera; ViewportToWorldPoint used pos.z of
					// 0.
					posWS.z = m_depth;
					
					// Move the marker there
					m_marker.SetActive(true);
					m_marker.transform.position = posWS;
				
					// Rotate the marker in worldspace by the same angle in 2D
					m_markerAngles.z = Vector2.Angle(Vector2.up, screenDir);
					
					// Make it CCW by by checking cross products
					Vector3 cross = Vector3.Cross(Vector2.up, screenDir);

					// Vector2.Angle is unsigned, so the cross product sign picks the clockwise
					// side to map into 0-360.
					if (cross.z < 0.0f)
					{
						m_markerAngles.z = 360.0f - m_markerAngles.z;
					}
					
					// Apply rotation
					Quaternion rot = m_marker.transform.rotation;
					rot.eulerAngles = m_markerAngles;
					m_marker.transform.rotation = rot;
				}
				else
				{
					// If the marker goes out of view again, set it to be just set
					// instead of rotating there from existing direction
					m_instantSetDirectionNextFrame = true;
				}
			}
		}
	}
	
	// Determines which objective (extraction or special, if there are any active) 
	// is closest to the current player position
	Vector3 GetClosestObjective(Vector3 pos)
	{
		Vector3 closestObjective = Vector3.zero;
		float closestDistSq = float.MaxValue;

		// The extraction area is only the fallback. Any objective in the list replaces it even if
		// it is farther away, and with neither one the result is the world origin.
		if (m_extractionArea != null)
		{
			closestObjective = m_extractionArea.transform.position;
		}				
				
		foreach(Vector3 otherPos in m_objectiveLocations)
		{
			float distSq = (pos - otherPos).sqrMagnitude;
			
			if (distSq < closestDistSq)
			{
				closestDistSq = distSq;
				closestObjective = otherPos;
			}
		}
		
		return closestObjective;
	}
}
