using UnityEngine;
using System.Collections;

/// <summary>
/// Loads one scene from a bundle named after this GameObject, and unloads the bundle once a scene
/// it doesn't own becomes active.
/// </summary>
public class SceneAssetBundle : MonoBehaviour
{
	public enum eState
	{
		InProgress	= 0,
		Failure		= 1,
		Success		= 2
	}
	
	public class AsyncBundleLoad
	{
		private SceneAssetBundle m_bundle = null;		
		private AsyncOperation m_asyncOp = null;
		
		public AsyncBundleLoad(SceneAssetBundle bundle)
		{
			m_bundle = bundle;
			m_asyncOp = null;
		}
		
		public AsyncBundleLoad(AsyncOperation asyncOp)
		{
			m_asyncOp = asyncOp;
			m_bundle = null;
		}
		
		/// <summary>
		/// Reports done either from the bundle's own state or from the plain Unity operation.
		/// </summary>
		public bool isDone
		{
			get
			{
				if(m_bundle != null)
				{
					return m_bundle.IsLoaded();
				}
				else
				{
					return m_asyncOp.isDone;
				}
			}
		}
	}
	
	public int m_versionNumber = 0;
	
	private eState m_state = eState.InProgress;
	
	private AssetBundle m_assetBundle = null;
	
	private string m_owningLevelName = string.Empty;
	
	public bool IsLoaded()
	{
		return m_state == eState.Success;
	}
	
	public AsyncBundleLoad Load(string uri)
	{
		StartCoroutine(_Load(uri, false));
		return new AsyncBundleLoad(this);
	}
	
	public AsyncBundleLoad LoadAdditive(string uri)
	{
		StartCoroutine(_Load(uri, true));
		return new AsyncBundleLoad(this);
	}
	
	/// <summary>
	/// An additive load records the scene active at the time as its owner, so the bundle stays
	/// loaded while that scene is current.
	/// </summary>
	private void OnLevelWasLoaded(int levelIndex)
	{
		if(m_assetBundle != null && m_owningLevelName != Application.loadedLevelName)
	    {
			Debug.Log("Unloading AssetBundle " + this.name);
            StartCoroutine(Unload());
        }
	}
		
    private IEnumerator Unload()
    {
        while (Application.isLoadingLevel) yield return 0;

        // wait until all other scenes have exited since the streamed tiles depend 
        // on which scenes are open. could be simplified to just wait a frame if
        // all scene loads were additive

        if (m_assetBundle != null)
        {
            // The true argument also destroys objects created from the bundle.
            m_assetBundle.Unload(true);
            m_assetBundle = null;
        }
    }
	
	private IEnumerator _Load(string uri, bool additive)
	{
		// A second call while a bundle is held does nothing and leaves the state unchanged.
		if(m_assetBundle == null)
		{
			//add the necessary file path and extension
			uri += (this.name + ".unity3d");
			Debug.Log("Loading AssetBundle from " + uri);
			// The version number decides whether the cache copy is reused, so it must be raised
			// when the bundle changes.
			WWW www = WWW.LoadFromCacheOrDownload(uri, m_versionNumber);
			
			yield return www;
			Device.ClearShaderCache();
			
			// If the download fails, the scene is still loaded by name from the build, and the
			// result is reported as Success.
			if(www.error != null)
			{
				m_state = eState.Failure;
				if (additive)
				{
					// Just incase we are loading while the tile system is running.
					m_owningLevelName = Application.loadedLevelName;  // ensures we don't get stuck loading (trying to unload asset bundle while still loading it)
					yield return Application.LoadLevelAdditiveAsync(this.name); 
				}
				else
				{
					// Just incase we are loading while the tile system is running.
					m_owningLevelName = this.name;
					yield return Application.LoadLevelAsync(this.name); 
				}
				
				m_state = eState.Success;
			}
			else
			{
				// The bundle is opened before the load, so that the scene it holds can be found.
				m_assetBundle = www.assetBundle;
				// Just incase we are loading while the tile system is running.
				if (additive)
				{
					m_owningLevelName = Application.loadedLevelName;  // ensures we don't get stuck loading (trying to unload asset bundle while still loading it)
					yield return Application.LoadLevelAdditiveAsync(this.name); 
				}
				else
				{
					m_owningLevelName = this.name;
					yield return Application.LoadLevelAsync(this.name); 
				}
				
				// One extra frame passes before Success is reported.
				yield return 0;
				m_state = eState.Success;
			}
		}
	}
}
