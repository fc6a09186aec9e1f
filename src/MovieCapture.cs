/*
 * Persists across scene loads and, when flagged, adds a UnityCapture component.
 */
using UnityEngine;

public class MovieCapture  : MonoBehaviour
{
	public bool m_enableMovieCapture = false;
	
	private void Awake()
	{
		DontDestroyOnLoad(this);
		
		if(m_enableMovieCapture)
		{
			gameObject.AddComponent<UnityCapture>();
		}
	}
}
