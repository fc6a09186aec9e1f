/*
 * A singleton that frees memory in a coroutine: it unloads unused assets, then forces a garbage
 * collection. m_freeing stops a second run from starting while one is in progress.
 */
using UnityEngine;
using System.Collections;

public class MemoryManager : MonoBehaviour
{
	static MemoryManager g_instance = null;
	
	bool m_freeing = false;
	
	public void FreeMemory()
	{
		StartFreeMemory( Device.HasLowMemory() );
	}
	
	public bool IsFreeing()
	{
		return m_freeing;
	}
	
	public void ReceivedMemoryWarning( string message )
	{
		Debug.Log( "MemoryManager: RECEIVED LOW MEMORY WARNING!" );
		StartFreeMemory(true);
	}

	void StartFreeMemory( bool freeBuildingPrefabs = false )
	{
		if( !m_freeing )
			StartCoroutine( DoFreeMemory() );
	}

	IEnumerator DoFreeMemory()
	{
		m_freeing = true;
		
		// Do an unload on Cleanup, then lets collect.
		yield return Resources.UnloadUnusedAssets();
		
		System.GC.Collect();

		m_freeing = false;
	}

	void Awake()
	{
		g_instance = this;
	}

	public static MemoryManager Instance() { return g_instance; }
}
