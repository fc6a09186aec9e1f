using UnityEngine;

/// <summary>
/// Sends press messages to child colliders hit by a short tap.
/// </summary>
public class ColliderSelectionManager : MonoBehaviour
{
	float m_touchTime = 0.0f;
	
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if( Input.GetMouseButtonDown( 0 ) )
		{
			m_touchTime = 0.0f;
		}
		else if( Input.GetMouseButtonUp( 0 ) )
		{	
			// Only a release within 0.2 seconds of the press counts as a tap; longer holds are
			// treated as drags.
			if( m_touchTime < 0.2f )
			{
				// ray cast top level collider first
				Camera camera = Camera.allCameras[Camera.allCameras.Length-1];
				Ray ray = camera.ScreenPointToRay( Input.mousePosition );	
				RaycastHit hitInfo = new RaycastHit();

				if( collider == null || collider.Raycast( ray, out hitInfo, 1000.0f ) ) 
				{		
					// now ray cast any colliders attached to any children (we have to do this because for some reason
					// mesh colliders on child objects cannot be located using the top level collider raycast)
					Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
					// Every child collider hit by the ray is notified, not just the nearest one.
					foreach( Collider c in colliders )
					{						
						if( c != collider && c.Raycast( ray, out hitInfo, 1000.0f ) )
						{
							// we got an intersection
							// wake up hit object and send message 
							c.gameObject.SendMessage( "OnPressed", SendMessageOptions.DontRequireReceiver );
							gameObject.SendMessage( "OnChildColliderPressed", c.gameObject, SendMessageOptions.DontRequireReceiver );
						}
					}
				}
			}
		}
		else
		{
			// Time only accumulates on frames with no press or release event.
			m_touchTime += Time.deltaTime;
		}
	}
	
	void OnDrawGizmos()
	{
		if( collider != null )
		{
			BoxCollider box = collider as BoxCollider;
			if( box != null )
			{
				Gizmos.DrawWireCube(transform.TransformPoint( box.center ), transform.TransformDirection( box.size ) );
			}
		}
	}		
}
