/*
 * Persistent singleton that loads scenes additively, either from a child SceneAssetBundle whose
 * GameObject name matches the scene or from the player's built-in scene list. Both paths return an
 * AsyncBundleLoad, so callers poll isDone the same way.
 */
using UnityEngine;

public class AssetBundleManager : MonoBehaviour {
	
	private static AssetBundleManager g_instance = null;
	
	public bool m_useBundlesInEditor = false;
	public bool m_bundlesBuilt = false;
	
	public string m_editorBuildPath = "AssetBundles/";
	
	private SceneAssetBundle[] m_scenes = null;
	
	public static AssetBundleManager Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		
		g_instance = this;
		
		// Passing true includes inactive children, so bundle objects can sit disabled under this
		// one.
		m_scenes = gameObject.GetComponentsInChildren<SceneAssetBundle>(true);
	}
	
	public SceneAssetBundle.AsyncBundleLoad LoadLevelAdditiveAsync(string sceneName)
	{
		SceneAssetBundle sceneBundle = FindSceneBundle(sceneName);
		
		// The bundle path needs all three: not in the editor unless m_useBundlesInEditor is set,
		// m_bundlesBuilt set, and a child with a matching name. Any miss falls back to the
		// built-in scene.
		if((m_useBundlesInEditor == true || !Application.isEditor) && m_bundlesBuilt == true && sceneBundle != null)
		{
			return sceneBundle.LoadAdditive(GetFullSceneFilePath());
		}
		else
		{
			Device.ClearShaderCache();
			AsyncOperation op = Application.LoadLevelAdditiveAsync(sceneName);
			SceneAssetBundle.AsyncBundleLoad bundleLoad = new SceneAssetBundle.AsyncBundleLoad(op);
			return bundleLoad;
		}
	}
	
	SceneAssetBundle FindSceneBundle(string sceneName)
	{
		foreach(SceneAssetBundle current in m_scenes)
		{
			if(current.name == sceneName)
			{
				return current;
			}
		}
		
		return null;
	}

	string GetFullSceneFilePath()
	{
		string mainObbPath = DownloadObb.Instance().GetMainObbPath();
		if (mainObbPath != null)
		{
			return "jar:file://" + mainObbPath + "!/";
		}
			//file path for editor
		return "file://" + Application.dataPath + "/../" + m_editorBuildPath;
	}
}
