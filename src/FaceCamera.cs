using UnityEngine;

/// <summary>
/// Turns this object every frame so its forward axis points away from the camera.
/// </summary>
public class FaceCamera : MonoBehaviour
{

	public Camera m_camera;
	private Transform m_cameraTransform = null;
	

	// Use this for initialization
	void Start()
	{
		// Falls back to the main camera when none is assigned.
		if( m_camera == null )
		{
			m_camera = Camera.main;
		}

		m_cameraTransform = m_camera.transform;
	}
	
	// Update is called once per frame
	void Update()
	{
		Vector3 forward = transform.position - m_cameraTransform.position;
		transform.rotation = Quaternion.LookRotation( forward );
	}
}
