/*
 * Keeps a persistent root object for game data. The first instance registers every named signal
 * with the signal controller, survives scene loads and additively loads a tweak-file scene. Its
 * Start waits for a flag that only a later instance's Awake sets; that later instance hands over
 * its children and destroys itself. After that, a profile reset goes to the object and its
 * children. The component also relays base position, profile update and stage lifecycle messages
 * down its hierarchy, and saves the profile on quit and pause.
 */
using System.Collections;
using UnityEngine;

public class ExtractionData : MonoBehaviour
{
  /// <summary>
  /// Becomes true only inside a later duplicate's Awake; Start polls it once per frame before
  /// resetting the profile.
  /// </summary>
  private bool m_tweaksLoaded;	
  /// <summary>
  /// Appended to "TweakFiles" to form the scene name loaded in Awake; with this default the name is
  /// "TweakFilesA".
  /// </summary>
  public string m_tweakFile = "A";
	
  private void Awake()
  {
    // A later instance moves its children under the first instance so they keep the first one's
    // persistence, then removes itself.
    if(g_instance != null)
    {
      // Make sure objects under this go to gInstance.
      Transform newParent = g_instance.transform;
      // Always takes child 0 because reparenting removes that child from this transform, so
      // childCount drops by one each pass until the loop ends.
      while(transform.childCount > 0)
      {
	transform.GetChild(0).parent = newParent;
      }

      // Setting the first instance's flag is what releases its waiting Start coroutine.
      g_instance.m_tweaksLoaded = true;

      // The duplicate is destroyed only after its children have moved, so they are not destroyed
      // with it.
      Destroy(gameObject);
      return;
    }

    g_instance = this;
    DontDestroyOnLoad(gameObject);

    // Body of signal registry
    SigslotController.ResisterSignal("OnLocationInfectionUpdated"     , 8 );
    SigslotController.ResisterSignal("OnLinkInfectionUpdated"         , 8 );
    SigslotController.ResisterSignal("OnLinkFullyInfected"            , 8 );
    SigslotController.ResisterSignal("OnOutbreakCreated"              , 8 );
    SigslotController.ResisterSignal("OnOutbreakStarted"              , 8 );
    SigslotController.ResisterSignal("OnOutbreakStopped"              , 8 );
    SigslotController.ResisterSignal("OnLocationSignedUp"             , 8 );
    SigslotController.ResisterSignal("OnInfectionMissionUpdated"      , 8 );
    SigslotController.ResisterSignal("OnLocationPaydayReady"          , 8 );
    SigslotController.ResisterSignal("OnLocationDoomsdayProtected"    , 8 );
    SigslotController.ResisterSignal("OnInfectionNodeCreated"         , 8 );
    SigslotController.ResisterSignal("OnInfectionNodeKilled"          , 8 );
    SigslotController.ResisterSignal("OnInfectionNodeHitLocation"     , 8 );
    SigslotController.ResisterSignal("OnPopulationNodeCreated"        , 8 );
    SigslotController.ResisterSignal("OnPopulationNodeHitLocation"    , 8 );
    SigslotController.ResisterSignal("OnMissionCreated"               , 8 );
    SigslotController.ResisterSignal("OnMissionCancelled"             , 8 );
    SigslotController.ResisterSignal("OnMissionFinished"              , 8 );
    SigslotController.ResisterSignal("OnMissionStarted"               , 8 );
    SigslotController.ResisterSignal("OnHelicopterBeingReassigned"    , 8 );
    SigslotController.ResisterSignal("OnHelicopterReturningToBase"    , 8 );
    SigslotController.ResisterSignal("OnHelicopterReturnedToBase"     , 8 );
    SigslotController.ResisterSignal("OnHelicopterCreated"            , 8 );
    SigslotController.ResisterSignal("OnHelicopterRemoved"            , 8 );
    SigslotController.ResisterSignal("OnHelicopterReadyForMission"    , 8 );

    SigslotController.ResisterSignal("OnTowerAvailable"               , 8 );
    SigslotController.ResisterSignal("OnTowerBuilding"                , 8 );
    SigslotController.ResisterSignal("OnTowerBuildingCanceled"        , 8 );
    SigslotController.ResisterSignal("OnTowerCreated"                 , 8 );
    SigslotController.ResisterSignal("OnTowerRemoved"                 , 8 );
    SigslotController.ResisterSignal("OnTowerDamaged"                 , 8 );
    SigslotController.ResisterSignal("OnTowerRepaired"                , 8 );
    SigslotController.ResisterSignal("OnProfileUpdated"               , 8 );
    SigslotController.ResisterSignal("OnPointsRewarded"               , 8 );
    SigslotController.ResisterSignal("OnEquipmentResearched"          , 32);
    SigslotController.ResisterSignal("OnEquipmentUpgraded"            , 64);
    SigslotController.ResisterSignal("OnSoldierLevelledUp"            , 8 );
    SigslotController.ResisterSignal("OnResearchPointsSpent"          , 8 );
    SigslotController.ResisterSignal("OnResearchPointsRewarded"       , 8 );
    SigslotController.ResisterSignal("OnZomberriesRewarded"           , 8 );
    SigslotController.ResisterSignal("OnDoomsday"                     , 8 );

    SigslotController.ResisterSignal("OnXpBoostAwarded"               , 8 );
    SigslotController.ResisterSignal("OnWarPointsBoostAwarded"        , 8 );
    SigslotController.ResisterSignal("OnResearchPointsBoostAwarded"   , 8 );
    
    // Cleared right before the additive load so that Start waits for an instance that awakes after
    // this point.
    m_tweaksLoaded = false;
    Device.ClearShaderCache();
    Application.LoadLevelAdditive("TweakFiles"+m_tweakFile);
  }
  private IEnumerator Start()
  {
    // Yields one frame per pass until the flag is set.
    while(!m_tweaksLoaded)
    {
      yield return 0;
    }

    // Plain SendMessage requires a receiver; the empty OnResetProfile below provides one on this
    // object.
    gameObject.SendMessage("OnResetProfile");	
    GameObjectUtils.SendMessageToChildren(transform, "OnResetProfile", true);	
  }

  /// <summary>
  /// DontRequireReceiver lets objects without an OnSetBasePosition handler ignore the message.
  /// </summary>
  private void SetBasePosition(Quaternion coords)
  {
    gameObject.SendMessage("OnSetBasePosition", coords, SendMessageOptions.DontRequireReceiver);	
    GameObjectUtils.SendMessageToChildren(transform, "OnSetBasePosition", coords, true);	
  }

  private void OnLoadProfile(LoadProfileUtil profile)
  {
  }
  
  private void OnSaveProfile(SaveProfileUtil profile)
  {
  }

  private void OnResetProfile()
  {
  }

  /// <summary>
  /// Set by the first Awake and kept, since that object persists across loads and later instances
  /// destroy themselves.
  /// </summary>
  private static ExtractionData g_instance = null;
  public static ExtractionData Instance()
  {
    return g_instance;
  }
  private void OnApplicationQuit()
  {
    // On quit, the app is marked as not running, then settings are saved, then the profile with
    // false.
    if (ProfileManager.Instance() != null)
    {
        ProfileManager.Instance().SetAppRunning(false);
        ProfileManager.Instance().SaveSettings();
        ProfileManager.Instance().Save(false);
    }
    
  }

  private void OnApplicationPause(bool pause)
  {
    if (ProfileManager.Instance() != null)
    {
        // Marks the app as not running while paused and running again on resume.
        ProfileManager.Instance().SetAppRunning(!pause);

        // The app is always saved when going into pause mode,
        // because we aren't guaranteed to come back out at any
        // point.
        if (pause)
        {
            ProfileManager.Instance().SaveSettings();
            ProfileManager.Instance().Save(false);
        }
        else
        {
            // Don't save now, wait until the app is safe to save because there may be
            // metagame stuff loading in, etc.
            StartCoroutine(SaveWhenSafe());
        }
    }
  }

  /// <summary>
  /// Polls each frame until the profile manager reports a safe moment or five real-time seconds
  /// pass, then saves either way. Time.realtimeSinceStartup ignores time scale, so a resume at
  /// 100.0 s always gives up at 105.0 s, even if the game is paused.
  /// </summary>
  private IEnumerator SaveWhenSafe()
  {
    // But imagine that the user has already quit the game - if we hang around doing nothing
    // forever then that would give a really bad/confusingexperience.
    float timeout = Time.realtimeSinceStartup + 5.0f;

    while (!ProfileManager.Instance().IsSafeToSave(true) && Time.realtimeSinceStartup < timeout)
    {
      yield return 0;
    }
    ProfileManager.Instance().SaveSettings();
    ProfileManager.Instance().Save(true);
  }

  /// <summary>
  /// Listeners reach this update through the signal controller, and children reach it through
  /// direct messages.
  /// </summary>
  private void OnProfileUpdated()
  {
    SigslotController.SendSignal("OnProfileUpdated");

    GameObjectUtils.SendMessageToChildren(transform, "OnProfileUpdated", false);	
  }

  public void QuitStage()
  {
    gameObject.BroadcastMessage("OnQuitScenario");	
  }

  public void StageComplete()
  {
    gameObject.BroadcastMessage("OnScenarioComplete");	
  }

  /// <summary>
  /// Order matters: the base position comes from the campaign coordinates before the stage is
  /// selected. The globe is then reset for stage 0 only. Scenario reset is broadcast before
  /// scenario start, and the profile update goes out last.
  /// </summary>
  public void LoadNewStage(int stageNuber)
  {
    // Ugly hack to do this...
    PlayerLocationData playerLocation = PlayerLocationData.Instance();
    SetBasePosition( Globe.Instance().GetCoordsQuat(playerLocation.GetCampaignLong(), playerLocation.GetCampaignLat()  ) );

    GameStateDataController.Instance().SelectStage(stageNuber);

    // Only stage 0 also resets the globe; any other stage number keeps the current globe state.
    if(stageNuber == 0)
    {
      gameObject.BroadcastMessage("OnResetGlobe", SendMessageOptions.DontRequireReceiver);	
    }

    // Reset must precede start so that scenario handlers begin from cleared state.
    gameObject.BroadcastMessage("OnResetScenario", SendMessageOptions.DontRequireReceiver);	
    gameObject.BroadcastMessage("OnStartScenario", SendMessageOptions.DontRequireReceiver);	

    OnProfileUpdated();
  }
}
