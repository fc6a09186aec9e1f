/*
 * Builds a gameplay level from the current mission setup in a single Start coroutine, and
 * registers itself as a static instance so other code can poll IsReady. The coroutine first
 * creates the object pools and audio. It then loads the locale scene additively from an asset
 * bundle and waits for the level creator and the world grid. After that it spawns the soldiers,
 * cameras, pickup controller, mode component and HUD, in that order. IsReady only becomes true
 * once all of these steps, several of which wait across frames, are done.
 */
using UnityEngine;
using System.Collections;


public class LevelBootup15 : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake, so it points at the most recently woken instance and is null before any
    /// instance has woken.
    /// </summary>
    static LevelBootup15 g_instance = null;

    static public LevelBootup15 Instance()
    {
        return g_instance;
    }

    private bool m_isReady;
    public bool IsReady()
    {
        return m_isReady;
    }

    void Awake()
    {
        g_instance = this;

    }

    IEnumerator Start()
    {
        m_isReady = false;

        // add object pools
        GameObject poolGO = new GameObject("GameObjectPools");
        poolGO.AddComponent<GameObjectPoolController>();
        poolGO.AddComponent<ExplosionPoolController>();
        poolGO.AddComponent<SharedObjectPoolController>();

        // create audio manager
        GameObject audioManagerPrefab = Resources.Load("Gameplay/AudioManager", typeof(GameObject)) as GameObject;
        Instantiate(audioManagerPrefab, Vector3.zero, Quaternion.identity);

        // Adds a listener only when the scene has none.
        if (FindObjectOfType(typeof(AudioListener)) == null)
        {
            GameObject audioListener = new GameObject("AudioListener");
            audioListener.AddComponent<AudioListener>();
        }
        
        CurrentMissionSetup setup = CurrentMissionSetup.Instance();
        LevelSpec levelSpec = setup.GetLevelSpec();

        float starttime = Time.realtimeSinceStartup;
        Debug.Log("Loading locale " + levelSpec.m_localeName);
        SceneAssetBundle.AsyncBundleLoad asyncLoad = AssetBundleManager.Instance().LoadLevelAdditiveAsync(levelSpec.m_localeName);
        // Polls once per frame until the asynchronous load completes. The logged times use
        // realtimeSinceStartup, which ignores time scale.
        while (!asyncLoad.isDone)
            yield return 0;
        Debug.Log("Finished Loading locale in " + (Time.realtimeSinceStartup - starttime));
        

        starttime = Time.realtimeSinceStartup;
        LevelCreator levelSetup = FindObjectOfType(typeof(LevelCreator)) as LevelCreator;
        // The level creator comes from the locale that was just loaded and can appear some frames
        // later, so it is searched for again each frame.
        while (levelSetup == null)
        {
            yield return 0;
            levelSetup = FindObjectOfType(typeof(LevelCreator)) as LevelCreator;
        }

        // Waits for the world grid to exist and report ready before the level creator's object is
        // destroyed and the spawn blocks are read.
        while (WorldGrid.Instance() == null || !WorldGrid.Instance().IsReady())
            yield return 0;
        Debug.Log("Finished creating level in " + (Time.realtimeSinceStartup - starttime));

        starttime = Time.realtimeSinceStartup;
        Destroy(levelSetup.gameObject);
       
        WorldGrid worldGrid = WorldGrid.Instance();
        // Uses the first spawn point of the first player spawn block, with y dropped to 0. Every
        // soldier is created at this same position and rotation.
        PlayerSpawnPoint[] spawnPoints = worldGrid.m_playerSpawnBlocks[0].GetComponentsInChildren<PlayerSpawnPoint>();
        Vector3 spawnPosition = spawnPoints[0].transform.position;
        spawnPosition.y = 0;
        Quaternion spawnRotation = spawnPoints[0].transform.rotation;

        CreateSoldiers(setup, spawnPosition, spawnRotation);

        // create the camera
        if (InGameCamera.Instance() == null)
        {
            GameObject inGameCameraPrefab = Resources.Load("Gameplay/InGameCamera", typeof(GameObject)) as GameObject;
            GameObject inGameCamera = Instantiate(inGameCameraPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        }
        else
        {
            Transform camTransform = InGameCamera.Instance().transform;
            camTransform.position = Vector3.zero;
            camTransform.localRotation = Quaternion.identity;
        }

        string camManFilename = "Gameplay/CameraManager_iphone";
        GameObject cameraManagerPrefab = Resources.Load(camManFilename, typeof(GameObject)) as GameObject;
        GameObject cameraManager = Instantiate(cameraManagerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        InGameCamera.Instance().transform.parent = cameraManager.transform;
        InGameCamera.Instance().Init();

        // create the scoreboard camera
        GameObject cameraPrefab = Resources.Load("Gameplay/PlayerCamera", typeof(GameObject)) as GameObject;
        Instantiate(cameraPrefab, Vector3.zero, Quaternion.identity);

        // create the pickup controller
        GameObject pickupControllerPrefab = Resources.Load("Gameplay/PickupController", typeof(GameObject)) as GameObject;
        GameObject pickupController = Instantiate(pickupControllerPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        // Lets one frame pass between creating the objects above and adding the mode component.
        yield return 0;

        eMode mode = setup.GetMode();

        // Only these six modes get a component here; any other mode value leaves this object
        // without one.
        if (mode == eMode.SEARCH)
            this.gameObject.AddComponent<SearchAndRescueMode>();
        else if (mode == eMode.ESCORT)
            this.gameObject.AddComponent<EscortMode>();
        else if (mode == eMode.REPAIR)
            this.gameObject.AddComponent<SearchAndRepairMode>();
        else if (mode == eMode.EXTERMINATE)
            this.gameObject.AddComponent<ExterminateMode>();
        else if (mode == eMode.REINFORCEMENT)
            this.gameObject.AddComponent<ReinforcementMode>();
        else if (mode == eMode.TUTORIAL)
            this.gameObject.AddComponent<TutorialMode>();


        GameObject hudPrefab = Resources.Load("Extraction15/UI/HUD15", typeof(GameObject)) as GameObject;
        GameObject hud = Instantiate(hudPrefab, Vector3.zero, Quaternion.identity) as GameObject;

        // Frees assets that are no longer referenced after setup, just before IsReady turns true.
        UnityEngine.Resources.UnloadUnusedAssets();

        m_isReady = true;
    }

    /// <summary>
    /// Uses the SoldierCreator component straight from the loaded prefab rather than from an
    /// instance. Each soldier in the setup is created at the given pose, parented under the
    /// instantiated local player controller, given its data and added to that controller.
    /// SetLeader(0) is then called, and a drone is placed 30, 15, 30 units from the spawn position.
    /// </summary>
    void CreateSoldiers(CurrentMissionSetup setup, Vector3 spawnPosition, Quaternion spawnRotation)
    {
        GameObject soldierCreatorPrefab = Resources.Load("Gameplay/SoldierCreator", typeof(GameObject)) as GameObject;
        SoldierCreator soldierCreator = soldierCreatorPrefab.GetComponent<SoldierCreator>();

        GameObject localSoldierControllerPrefab = Resources.Load("Extraction15/Management/LocalPlayerController", typeof(GameObject)) as GameObject;
        GameObject localSoldierControllerGO = Instantiate(localSoldierControllerPrefab) as GameObject;
        LocalSoldierController localSoldierController = localSoldierControllerGO.GetComponent<LocalSoldierController>();

        for (int i = 0; i < setup.GetNumSoldiers(); i++)
        {
            SoldierData soldierData = setup.GetSoldier(i);

            GameObject soldier = soldierCreator.CreateSoldier(soldierData, spawnPosition, spawnRotation);
            soldier.transform.parent = localSoldierControllerGO.transform;

            LocalPlayer localPlayer = soldier.GetComponent<LocalPlayer>();
            // should be no real need to do this as there's no difference between player1 and player2
            localPlayer.SetData(soldierData);  
            
            localSoldierController.AddSoldier(soldier.GetComponent<LocalPlayer>());
        }

        localSoldierController.SetLeader(0);

        GameObject droneGO = Resources.Load("SpecialWeapons/Drone", typeof(GameObject)) as GameObject;
        Instantiate(droneGO, spawnPosition + new Vector3(30, 15, 30), Quaternion.identity);        
    }
}
