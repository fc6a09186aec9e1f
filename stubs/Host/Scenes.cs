// The scenes of the boot flow, as Unity would load them from the project's scene files (which are not
// part of the project): each registered action creates that scene's objects with the fields the
// inspector would have set, and the game's own Awake / Start take it from there.
using UnityEngine;

public static class Scenes
{
    /// <summary>Registers with the engine every scene that the boot flow loads; serverUrl is the game server stand-in.</summary>
    public static void Register(string serverUrl)
    {
        Engine.RegisterScene("BootFrontEnd", BootFrontEnd);
        Engine.RegisterScene("ExtractionData15", () => ExtractionData15(serverUrl));
        Engine.RegisterScene("TweakFilesA", TweakFilesA);
        Engine.RegisterScene("TitleScreen15", TitleScreen15);
        Engine.RegisterScene("Globe", Globe);
    }

    /// <summary>The first scene: the flow controller, the splash, and the singletons that keep themselves across scenes.</summary>
    private static void BootFrontEnd()
    {
        GameObject flow = Root("FlowController");
        flow.AddComponent<FlowController>();

        GameObject boot = Root("BootFrontend");
        BootFrontend frontend = boot.AddComponent<BootFrontend>();
        frontend.m_prinetiaLogo = Child(boot, "PrinetiaLogo");
        frontend.m_sylaVoLogo = Child(boot, "SylaVoLogo");
        frontend.m_LoadingScreenLogo = Child(boot, "LoadingScreenLogo");
        frontend.m_LoadingScreenSpinner = Child(boot, "LoadingScreenSpinner");
        Child(frontend.m_LoadingScreenSpinner, "LoadingText").AddComponent<UILabel>();
        frontend.m_blackPanel = Child(boot, "BlackPanel");

        GameObject bundles = Root("AssetBundleManager");
        bundles.AddComponent<AssetBundleManager>();
        GameObject music = Root("MusicManager");
        music.AddComponent<MusicManager>();
        GameObject loading = Root("LoadingScreen15");
        loading.AddComponent<LoadingScreen15>();
        GameObject device = Root("DeviceTweaks");
        device.AddComponent<DeviceTweaks>();

        Activate(flow, boot, bundles, music, loading, device);
    }

    /// <summary>The persistent data: ExtractionData with the profile's data objects and the online singletons under it.</summary>
    private static void ExtractionData15(string serverUrl)
    {
        GameObject data = Root("ExtractionData");
        data.AddComponent<ExtractionData>();
        data.AddComponent<ProfileManager>();

        R2Settings settings = Child(data, "R2Settings").AddComponent<R2Settings>();
        settings.MAIN_STAGING_URL = serverUrl;
        settings.MAIN_PRODUCTION_URL = serverUrl;
        settings.BI_STAGING_URL = serverUrl;
        settings.BI_PRODUCTION_URL = serverUrl;

        Child(data, "R2TimeSync").AddComponent<R2TimeSync>();
        Child(data, "TimeScaleController").AddComponent<TimeScaleController>();
        Child(data, "AnalyticsTracker").AddComponent<AnalyticsTracker>();
        Child(data, "GPSController").AddComponent<GPSController>();
        Child(data, "GeoIP").AddComponent<GeoIP>();
        Child(data, "DownloadObb").AddComponent<DownloadObb>();
        Child(data, "GLExtManager").AddComponent<GLExtManager>();
        // The atlases to switch are art, which the project does not hold: the list is empty.
        Child(data, "AtlasSwitcher").AddComponent<AtlasSwitcher>().m_atlases = new AtlasSwitcher.AtlasConfiguration[0];

        // The profile's data objects: each answers OnResetProfile / OnLoadProfile / OnSaveProfile.
        GameObject player = Child(data, "PlayerData");
        player.AddComponent<PlayerData15>();
        player.AddComponent<PettyData>();
        player.AddComponent<MessageData>();
        player.AddComponent<PlayerLocationData>();
        player.AddComponent<StatsData>();
        player.AddComponent<SpecialOfferData>();
        player.AddComponent<PlayerInventory>();
        Child(data, "TimeData").AddComponent<TimeData>();
        Child(data, "GameStateDataController").AddComponent<GameStateDataController>();
        Child(data, "InGameProgressionData").AddComponent<InGameProgressionData>();
        Child(data, "SoldierRoster").AddComponent<SoldierRoster>();
        Child(data, "HelicopterDataController").AddComponent<HelicopterDataController>();
        Child(data, "TowerLocationDataController").AddComponent<TowerLocationDataController>();
        Child(data, "ZomberryPot").AddComponent<ZomberryPot>();
        GameObject globeData = Child(data, "GlobeDataController");
        globeData.AddComponent<GlobeDataController>();
        globeData.AddComponent<OutbreakDataController>();
        globeData.AddComponent<DynamicInfectionController>();
        Child(data, "InfectionNodeDataController").AddComponent<InfectionNodeDataController>();
        Child(data, "GlobeSideMissionDataController").AddComponent<GlobeSideMissionDataController>();
        Child(data, "GlobeProtectionMissionDataController").AddComponent<GlobeProtectionMissionDataController>();

        Activate(data);
    }

    /// <summary>The tweak values: a second ExtractionData whose children move into the first.</summary>
    private static void TweakFilesA()
    {
        GameObject data = Root("ExtractionData");
        data.AddComponent<ExtractionData>();
        Child(data, "MetaGameParams").AddComponent<MetaGameParams>();
        Child(data, "WarPointParams").AddComponent<WarPointParams>();
        Child(data, "ZomberryParams").AddComponent<ZomberryParams>();
        Child(data, "DifficultySettings").AddComponent<DifficultySettings>();
        Child(data, "InAppPurchaseParams").AddComponent<InAppPurchaseParams>();

        Activate(data);
    }

    /// <summary>
    /// The title screen under its UI camera: the dialogs, the language buttons and the tap-to-start
    /// button. The localised logo (TitleLogo) is left out: it shows a prefab per language, which is art
    /// the project does not hold, and without one it asks for the English one again without end.
    /// </summary>
    private static void TitleScreen15()
    {
        GameObject title = Root("TitleScreen15");
        TitleScreen15 screen = title.AddComponent<TitleScreen15>();
        screen.m_collisionCamera = Child(title, "CollisionCamera");
        screen.m_collisionCamera.AddComponent<Camera>();
        screen.m_collisionCamera.AddComponent<UICamera>();
        GameObject ui = screen.m_collisionCamera;

        screen.m_tapToStart = Child(ui, "TapToStart");
        screen.m_tapToStart.AddComponent<BoxCollider>();
        UIButtonMessage tap = screen.m_tapToStart.AddComponent<UIButtonMessage>();
        tap.target = title;
        tap.functionName = "StartGame";
        Child(screen.m_tapToStart, "Label").AddComponent<UILabel>();

        screen.m_internetDialog = Child(ui, "InternetDialog");
        Child(screen.m_internetDialog, "Label").AddComponent<UILabel>();
        screen.m_prolilePopup = Child(ui, "ProfilePopup");
        screen.m_languageSelectPopup = Child(ui, "LanguageSelectPopup");
        screen.m_languageChangeButton = Child(ui, "LanguageChangeButton");
        screen.m_englishFlag = Child(screen.m_languageChangeButton, "EnglishFlag");
        screen.m_chineseFlag = Child(screen.m_languageChangeButton, "ChineseFlag");
        screen.m_japaneseFlag = Child(screen.m_languageChangeButton, "JapaneseFlag");
        screen.m_koreanFlag = Child(screen.m_languageChangeButton, "KoreanFlag");
        screen.m_r2NetworkButton = Child(ui, "R2NetworkButton");

        Activate(title);
    }

    /// <summary>The globe with the helicopters' map objects on it, and the controller of its camera.</summary>
    private static void Globe()
    {
        GameObject globe = Root("Globe");
        globe.AddComponent<Globe>();
        Child(globe, "Helicopters").AddComponent<GlobeHelicopterRenderer>();

        GameObject controller = Root("GlobeController");
        controller.AddComponent<GlobeController>();
        Child(controller, "GlobeCamera").AddComponent<Camera>();
        Child(controller, "Grid");

        Activate(globe, controller);
    }

    /// <summary>
    /// A top-level object of the scene being built, inactive until Activate: as in a scene load, every
    /// object and field is in place before the first Awake runs.
    /// </summary>
    private static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>A new object under parent, as the scene's hierarchy holds it.</summary>
    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    /// <summary>The scene is built: its objects wake.</summary>
    private static void Activate(params GameObject[] roots)
    {
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }
}
