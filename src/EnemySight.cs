/*
 * Gives an enemy its vision. It scans a sphere of radius m_distance on the attack layers for live
 * CanBeAttackedByEnemy targets, checks line of sight with a sphere cast, and returns the nearest
 * visible one, marking it as spotted. A static timestamp shared by every instance limits how often
 * new targets are acquired, and spot counts push searchers away from targets others just spotted.
 * Start sets up the owner's layer and a per-instance cooldown; DefectToPlayersSide swaps both
 * layers.
 */
using UnityEngine;

public class EnemySight : MonoBehaviour 
{
	public float 		m_distance = 100.0f;
	public float 		m_angle = 160.0f;
	public bool			m_canDefect = true;

	Transform 					m_transform;
	CanBeAttackedByEnemy		m_canBeAtackedByEnemy;
	LayerMask 					m_attackLayer = ~0;
	
	/// <summary>
	/// Per-instance cooldown that must pass after any sight's new spot before this one may acquire
	/// a new target.
	/// </summary>
	float 			m_minTimeBetweenSpots;

	static float 				g_newSpottedTime = -1000.0f;
	static Ray					g_ray = new Ray();

	void Awake()
	{
		m_transform = transform;	
	}

	void Start()
	{	
		m_canBeAtackedByEnemy = GameObjectUtils.FindComponentInParents(m_transform, typeof(CanBeAttackedByEnemy)) as CanBeAttackedByEnemy;
		m_canBeAtackedByEnemy.gameObject.layer = LayerManager.m_enemyLayerBit;
		m_attackLayer = LayerManager.m_enemyAttackableLayers;
		
		// Difficulty 0 gives 0.2 s and difficulty 1 gives 0.9 s, followed by ±20% jitter; 0.5
		// gives 0.55 s, then a value in [0.44, 0.66).
		m_minTimeBetweenSpots = Mathf.Lerp(0.2f, 0.9f, CurrentMissionSetup.Instance().GetLevelSpec().m_difficultyScale);
		m_minTimeBetweenSpots = Random.Range(m_minTimeBetweenSpots*0.8f, m_minTimeBetweenSpots * 1.2f);
	}

	void OnEnable()
	{
		m_attackLayer = LayerManager.m_enemyAttackableLayers;
	}
	
	public CanBeAttackedByEnemy GetClosestAttackableInSight( bool isAlreadyAttacking )
	{
		if(m_transform == null)
		{
			Debug.LogError("Null transform", gameObject);
		}

		Collider[] colliders = Physics.OverlapSphere(m_transform.position, m_distance, m_attackLayer.value);

		CanBeAttackedByEnemy attackThis = null;
		float dist = float.PositiveInfinity;

		foreach( Collider c in colliders)
		{		
			CanBeAttackedByEnemy t = c.GetComponent<CanBeAttackedByEnemy>();

			// Skips itself and any target that is inactive, disabled or dead. When this sight is
			// not already attacking, it also skips every candidate while any sight's last new spot
			// is younger than m_minTimeBetweenSpots.
			if(t == null || t == m_canBeAtackedByEnemy || !t.gameObject.activeInHierarchy || !t.enabled || t.IsDead() || (!isAlreadyAttacking && Time.time - g_newSpottedTime < m_minTimeBetweenSpots))
			{
				continue;
			}

			Vector3 toC = c.transform.position - m_transform.position;			
			float diff = toC.sqrMagnitude;
			// prioritize spotted ones
			// giving bonuses making only a single new spotting possible --> works out really well to limit number of enemies spotting a target
			if(!isAlreadyAttacking && t.IsSpotted(0.3f))
			{
 				// Each earlier spot adds 20% to the squared distance, capped at double from five
 				// spots on; 2 spots turn 100 into 140.
 				diff *= (1.0f + Mathf.Min(0.2f * t.GetNumSpots(), 1));
			}
			if( diff < dist)
			{
				// line of sight 
				g_ray.origin = m_transform.position;
				g_ray.direction = toC;
				
				// Ray normalises its direction, so this dot product equals the distance to the
				// candidate.
				float desiredDist = Vector3.Dot(g_ray.direction, toC);
				RaycastHit hitInfo;

				LayerMask mask = LayerManager.m_solidWorldLayers.value | m_attackLayer;
				// The candidate is visible when the cast hits nothing before it, or when the first
				// thing it hits is the candidate itself.
				if(!Physics.SphereCast(g_ray, 0.25f, out hitInfo, desiredDist, mask) || hitInfo.collider == c)
				{
					attackThis = t;
					dist = diff;			

					// The distance passed on is the weighted squared distance, not the raw one.
					t.OnSpotted(diff);
					if(!isAlreadyAttacking)
					{
						t.OnNewSpot();
						g_newSpottedTime = Time.time;
					}
				}
			}
		}

		return attackThis;
	}

	public bool IsPointInLineOfSight(Vector3 point)
	{
		Vector3 toPoint = point - m_transform.position;
		float dist = toPoint.sqrMagnitude;
		g_ray.origin = m_transform.position;
		g_ray.direction = toPoint;

		RaycastHit hitInfo;

		// Only solid world within 50 units blocks sight. The point is visible if nothing is hit,
		// or if the hit is farther away than the point (squared distances are compared).
		if(Physics.Raycast(g_ray, out hitInfo, 50, LayerManager.m_solidWorldLayers.value))
		{
			return hitInfo.distance * hitInfo.distance > dist;
		}
		return true;
	}

	public void DefectToPlayersSide()
	{
		if(m_canDefect)
		{
			// Switches what this enemy attacks and the layer it sits on, then tells its children
			// it has defected.
			m_attackLayer = LayerManager.m_defectedAttackableLayers;
			m_canBeAtackedByEnemy.gameObject.layer = LayerManager.m_defectedEnemyLayerBit;
			GameObjectUtils.SendMessageToChildren(m_canBeAtackedByEnemy.transform, "OnDefectedToPlayersSide", true);
		}
	}
}
