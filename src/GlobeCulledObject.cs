using UnityEngine;

/// <summary>
/// Hides an object's renderers while it is round the far side of the globe from the camera.
/// </summary>
public class GlobeCulledObject : MonoBehaviour
{
	/// <summary>
	/// The object is shown while the dot product of its direction from the globe's centre and the
	/// camera's is above this: 0 culls at the edge seen straight on, higher values sooner.
	/// </summary>
	public float m_viewAngleToCull = 0.0f;

	private Renderer[] m_renderers = new Renderer[0];
	private bool m_visible = true;

	void Start()
	{
		Refresh();
	}

	/// <summary>
	/// Collects the renderers again, for when models have been added under the object, and applies
	/// the current visibility to them.
	/// </summary>
	public void Refresh()
	{
		m_renderers = gameObject.GetComponentsInChildren<Renderer>( true );
		m_visible = IsFacingCamera();
		SetRenderersEnabled( m_visible );
	}

	void LateUpdate()
	{
		bool visible = IsFacingCamera();
		if( visible != m_visible )
		{
			m_visible = visible;
			SetRenderersEnabled( m_visible );
		}
	}

	private bool IsFacingCamera()
	{
		Camera camera = Camera.main;
		if( camera == null )
		{
			return true;
		}

		return Globe.GetFacing( transform.position, camera ) > m_viewAngleToCull;
	}

	private void SetRenderersEnabled( bool enabled )
	{
		foreach( Renderer objectRenderer in m_renderers )
		{
			if( objectRenderer != null )
			{
				objectRenderer.enabled = enabled;
			}
		}
	}
}
