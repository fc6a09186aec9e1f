/*
 * Drives scene flow between the title, story, front end, mission and results screens, using a
 * state enum and a loading flag. Most load requests are ignored when they repeat the current state
 * or arrive while a load is underway. Otherwise they set the state, stop running coroutines and
 * show the loading screen. The loading screen's ready callback then starts a coroutine that swaps
 * scenes, unloads atlases and assets, and waits for the new scene's key singleton before hiding
 * the loading screen and clearing the flag. The object persists across loads, so its coroutines
 * keep running through scene clears.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

internal class FlowController : MonoBehaviour
{
    public bool m_simulateMissions  = true;
	private eState m_state;
	/// <summary>
	/// Set at the start of a load and cleared at the end of its coroutine; while true, the guarded
	/// load methods return without acting.
	/// </summary>
	private bool m_loading = false;

    public enum eState
	{
		UNINITIALISED,
		INITIALISED,

		TITLE_SCREEN,

		PRE_TUTORIAL,
		POST_TUTORIAL,
		
		FRONTEND,

		MISSION,
		RESULTS,
	}

	private static FlowController g_instance = null;
	public static FlowController Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
	    g_instance = this;
        DontDestroyOnLoad(gameObject);
	}

	public void BootGame()
    {
		m_state = eState.INITIALISED;
		StartCoroutine(LoadTitleScreen());
	}

	public eState GetState()
	{
		return m_state;
	}

    private void CreateLoadingScreen()
    {
    }

    public IEnumerator LoadTitleScreen()
	{
		// Waits one frame before any loading starts.
		yield return 0;
		
		// Loads the data scene only when no ExtractionData exists; the persistent instance makes
		// later returns to the title skip this.
		if(ExtractionData.Instance() == null)
		{
          Device.ClearShaderCache();
          Application.LoadLevelAdditiveAsync("ExtractionData15");
		}

		// Reload the strings now the GUIText will be set up
		if (Localization.instance != null)
			Localization.instance.currentLanguage = Localization.instance.currentLanguage;

		// Removes any existing globe so the title flow loads a fresh one at the end.
		if(GlobeController.Instance() != null)
		{
			Object.Destroy(GlobeController.Instance().gameObject);
		}

		yield return 0;
		Debug.Log("Load TitleScreen15");
        Device.ClearShaderCache();
        Application.LoadLevelAdditiveAsync("TitleScreen15");
		m_state = eState.TITLE_SCREEN;

		if(R2TimeSync.Instance() != null)
		{
			R2TimeSync.Instance().SyncTimeWithServer();
		}

		// The globe scene is requested only after a GlobeDataController appears, which is checked
		// once per frame.
		while(GlobeDataController.Instance() == null)
		{
			yield return 0;
		}
        Device.ClearShaderCache();
        Application.LoadLevelAdditiveAsync("Globe");
	}

	public void LoadNewGame()
	{
		LoadFrontEnd();
	}

	public void LoadPreMissionStory()
	{
        if (m_state == eState.PRE_TUTORIAL)
			return;

		if (m_loading)
			return;

		// Saves the campaign coordinates so the next front-end load aims the globe there.
		PettyData.Instance().m_globeLong = PlayerLocationData.Instance().GetCampaignLong();
		PettyData.Instance().m_globeLat = PlayerLocationData.Instance().GetCampaignLat();

		m_state = eState.PRE_TUTORIAL;
		m_loading = true;
		// Cancels any unfinished load coroutine on this object, such as a title load still waiting
		// for GlobeDataController.
		StopAllCoroutines();

        // Scene work starts only when the loading screen calls back, so the swap happens behind
        // it.
        LoadingScreen15.Instance().Show(LoadingScreenReadyForPreMissionStory);
    }

	private void LoadingScreenReadyForPreMissionStory()
	{
		StartCoroutine(LoadFreshSceneCoroutine("Pre_Mission_StoryScreen"));
	}

	public void LoadPostMissionStory()
	{
        if (m_state == eState.POST_TUTORIAL)
			return;

		if (m_loading)
			return;

		m_state = eState.POST_TUTORIAL;
		m_loading = true;
		StopAllCoroutines();
        LoadingScreen15.Instance().Show(LoadingScreenReadyForPostMissionStory);
    }

	private void LoadingScreenReadyForPostMissionStory()
	{
		StartCoroutine(LoadFreshSceneCoroutine("Post_Mission_StoryScreen"));
	}

	private IEnumerator LoadFreshSceneCoroutine(string sceneName)
	{
		// load an empty scene, this clears all current objects and kills cross level inctances of things
        Device.ClearShaderCache();
        // Clears the scene with an async empty-scene load, then loads the target synchronously.
        // The flag clears only after the fade-out and the removal of pause requests.
        AsyncOperation async = Application.LoadLevelAsync("EmptyScene");

		yield return async;
        Device.ClearShaderCache();
        Application.LoadLevel(sceneName);

        LoadingScreen15.Instance().Hide();

        while (!LoadingScreen15.Instance().IsFinishedFading())
            yield return 0;

        TimeScaleController.Instance().RemoveAllPauseRequests();
		m_loading = false;
	}

	public void LoadFrontEnd()
	{
		if(m_state == eState.FRONTEND)
			return;

		if(m_loading)
			return;

        m_state = eState.FRONTEND;
		StopAllCoroutines();

		m_loading = true;
        LoadingScreen15.Instance().Show(LoadingScreenReadyForFrontEnd);
    }

	/// <summary>
	/// Skips both guards, so it reruns the front-end load even while already in FRONTEND or
	/// mid-load.
	/// </summary>
	public void ReloadFrontEnd()
	{
		m_state = eState.FRONTEND;
		StopAllCoroutines();

		m_loading = true;
        LoadingScreen15.Instance().Show(LoadingScreenReadyForFrontEnd);
    }

	private void LoadingScreenReadyForFrontEnd()
	{
		StartCoroutine(LoadFrontEndCoroutine());
	}

    private IEnumerator LoadFrontEndCoroutine()
    {
		Debug.Log("Load EmptyScene");
        Device.ClearShaderCache();
        Application.LoadLevel("EmptyScene");
        // Waits until Unity reports that the level load has finished.
        while (Application.isLoadingLevel)
		{
			yield return 0;
		}

		// Atlas names are a prefix plus the name of the current texture compression enum value.
		string textureSet = GLExtManager.Instance().GetTextureCompression().ToString();
		AtlasSwitcher.Instance().UnloadAtlas("HUD15_" + textureSet);
		AtlasSwitcher.Instance().UnloadAtlas("Results_" + textureSet);

		// Yields eight frames before unloading unused assets and forcing a garbage collection.
		for(int i = 0; i < 8; i++)
		{
			yield return 0;
		}

		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		// The globe scene loads only if no globe exists; the loop below waits for it either way.
		if(GlobeController.Instance() == null)
		{
            Device.ClearShaderCache();
            Application.LoadLevelAdditive("Globe");
		}

		while(GlobeController.Instance() == null)
		{
			yield return 0;
		}
		GlobeController.Instance().EnableRenderering(true);
		// Restores the view saved in PettyData by the mission load or the story load.
		GlobeController.Instance().SetTarget(PettyData.Instance().m_globeLong, PettyData.Instance().m_globeLat, 1.0f);
		GlobeController.Instance().SetTargetZoomScale(PettyData.Instance().m_globeZoomScale);

        Device.ClearShaderCache();
        Application.LoadLevelAdditive("Frontend15");

        while (FrontEndStateController.Instance() == null)
        {
			yield return 0;
		}

        LoadingScreen15.Instance().Hide();
        m_loading = false;
	}

	/// <summary>
	/// Returns false when the request is ignored (already in a mission or loading), and true once
	/// the load has started.
	/// </summary>
	public bool LoadMission()
	{
		if(m_state == eState.MISSION)
			return false;

		if(m_loading)
			return false;

        if (LoadingScreen15.Instance() == null)
        {
            CreateLoadingScreen();
        }
		
		m_loading = true;
		m_state = eState.MISSION;
		StopAllCoroutines();
		LoadingScreen15.Instance().Show(LoadingScreenReadyForLoadMission);

		return true;
	}

	private void LoadingScreenReadyForLoadMission()
	{
		StartCoroutine(LoadMissionCoroutine());
	}

	private IEnumerator LoadMissionCoroutine()
    {
		// Saves globe position and zoom to PettyData before destroying the globe, so the next
		// front-end load can restore them.
		if(GlobeController.Instance() != null)
        {
			PettyData.Instance().m_globeLong = GlobeController.Instance().GetLong();
			PettyData.Instance().m_globeLat = GlobeController.Instance().GetLat();
			PettyData.Instance().m_globeZoomScale = GlobeController.Instance().GetZoomScale();
			GlobeController.Instance().SetTargetZoomScale(PettyData.Instance().m_globeZoomScale);

			Object.Destroy(GlobeController.Instance().gameObject);
		}

		// Wait a frame for the object to really be destroyed
		while(GlobeController.Instance() != null)
		{
			yield return 0;
		}

        Debug.Log("Load EmptyScene");
        Device.ClearShaderCache();
        Application.LoadLevel("EmptyScene");
        while (Application.isLoadingLevel)
		{
			yield return 0;
		}

		if(AtlasSwitcher.Instance() != null)
		{
			string textureSet = GLExtManager.Instance().GetTextureCompression().ToString();
			AtlasSwitcher.Instance().UnloadAtlas("FrontEnd15_" + textureSet);
			AtlasSwitcher.Instance().UnloadAtlas("InApp_" + textureSet);
			AtlasSwitcher.Instance().UnloadAtlas("Results_" + textureSet);
			AtlasSwitcher.Instance().UnloadAtlas("Weapons_" + textureSet);
		}

		yield return 0;

		Resources.UnloadUnusedAssets();
        System.GC.Collect();

		for(int i = 0; i < 8; i++)
		{
			yield return 0;
		}

        Device.ClearShaderCache();
        Application.LoadLevel("LoadLevel");

        // The loading screen hides only once WorldGrid exists and reports that it is ready.
        while (WorldGrid.Instance() == null || WorldGrid.Instance().IsReady() == false)
        {
			yield return 0;
		}

        LoadingScreen15.Instance().Hide();
        m_loading = false;
	}

   	public void LoadResultsScreen()
	{
		// Unlike the other loads, this one neither checks the loading flag nor waits for a loading
		// screen; only a repeat of RESULTS is ignored.
		if(m_state == eState.RESULTS)
			return;

		Debug.Log("LoadResultsScreen");
		StopAllCoroutines();
		StartCoroutine(LoadResultsScreenCoroutine());
	}

	private IEnumerator LoadResultsScreenCoroutine()
	{
        m_loading = true;
		m_state = eState.RESULTS;

        Device.ClearShaderCache();
        Application.LoadLevel("EmptyScene");
        while (Application.isLoadingLevel)
		{
			yield return 0;
		}

		string textureSet = GLExtManager.Instance().GetTextureCompression().ToString();
		AtlasSwitcher.Instance().UnloadAtlas("HUD15_" + textureSet);

		for(int i = 0; i < 8; i++)
		{
			yield return 0;
		}

		Debug.Log("Now LoadResultsScreen");
        Device.ClearShaderCache();
        Application.LoadLevel("ResultsScreen15");
        // The flag clears right after the LoadLevel call, without waiting for any object from the
        // results scene.
        m_loading = false;
	}
}
