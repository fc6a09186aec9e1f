/*
 * Exercises ProfileManager's saving and loading of the player's data objects, and the rules those
 * objects keep, all run frame by frame through Engine. A SaveWorld builds the persistent object
 * tree the scene holds. A test fills its data, saves a profile, destroys the tree as a closing app
 * would, and builds a new one. The new tree's defaults are checked before Load brings the saved
 * values back. Profile files and PlayerPrefs outlive Destroy but not Engine.Reset, which the cloud
 * test uses to play a second device restored from a local R2Server.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// The player's profile through ProfileManager: a named profile saved and read back into a fresh
/// set of data objects, backed up to the cloud and restored on another device, the ways a load
/// fails, the PlayerPrefs copy of a profile, and the rules of the player's own data.
/// </summary>
public class ProfileTests
{
    public ProfileTests()
    {
        // Each test gets a new instance, so Engine.Reset leaves it no objects, profile files or
        // preferences from an earlier test.
        Engine.Reset();
    }

    /// <summary>
    /// The persistent data tree as the scene holds it: the save root with ProfileManager, a data
    /// object with the player's components, and the persistent object of profile slot 0.
    /// </summary>
    private class SaveWorld
    {
        public GameObject m_root;
        public ProfileManager m_profiles;
        public PettyData m_petty;
        public MessageData m_messages;
        public PlayerLocationData m_location;
        public GameStateDataController m_gameState;
        /// <summary>
        /// The persistent object of slot 0. Its Read brings a lost profile file back from the
        /// PlayerPrefs copy.
        /// </summary>
        public PersistantGameObject m_slot0;
        public CloudSaveManager m_cloud;

        /// <summary>
        /// With cloud, the root is the whole persistent ExtractionData object (signals, cloud
        /// backup) and the player's inventory is kept in step with the server.
        /// </summary>
        public SaveWorld(bool cloud = false)
        {
            m_root = new GameObject("ExtractionData");
            // Only a cloud world gets ExtractionData and CloudSaveManager, and both go on the root
            // before ProfileManager.
            if (cloud)
            {
                m_root.AddComponent<ExtractionData>();
                m_cloud = m_root.AddComponent<CloudSaveManager>();
            }
            m_profiles = m_root.AddComponent<ProfileManager>();

            GameObject playerData = new GameObject("PlayerData");
            playerData.transform.parent = m_root.transform;
            m_petty = playerData.AddComponent<PettyData>();
            m_messages = playerData.AddComponent<MessageData>();
            m_location = playerData.AddComponent<PlayerLocationData>();
            if (cloud)
            {
                playerData.AddComponent<PlayerInventory>();
            }

            GameObject gameState = new GameObject("GameStateData");
            gameState.transform.parent = m_root.transform;
            m_gameState = gameState.AddComponent<GameStateDataController>();
            m_gameState.m_stages = new GameObject[1];

            GameObject slot0 = new GameObject("Profile0");
            slot0.transform.parent = m_root.transform;
            m_slot0 = slot0.AddComponent<PersistantGameObject>();

            // Reset runs last, once every data component is under the root, so the whole tree
            // starts from new-profile values before any test writes to it.
            m_profiles.Reset();
        }

        /// <summary>
        /// The app closing: every object goes, the files and PlayerPrefs stay.
        /// </summary>
        public void Destroy()
        {
            // DestroyImmediate removes the tree at once, so a SaveWorld built right after finds no
            // old components.
            Object.DestroyImmediate(m_root);
        }
    }

    /// <summary>
    /// The signals PlayerData15 and TimeData send, as ExtractionData registers them.
    /// </summary>
    private static bool g_signalsRegistered = false;

    private static void RegisterPlayerSignals()
    {
        // The flag is static and lasts the whole run like the signal registry, so the signals are
        // registered on the first call only.
        if (g_signalsRegistered)
        {
            return;
        }
        g_signalsRegistered = true;

        string[] signals = { "OnMissionStarted", "OnPointsRewarded", "OnWarPointsBoostAwarded", "OnResearchPointsRewarded",
                             "OnResearchPointsBoostAwarded", "OnResearchPointsSpent", "OnZomberriesRewarded", "OnDoomsday" };
        foreach (string signal in signals)
        {
            SigslotController.ResisterSignal(signal, 8);
        }
    }

    private class DoomsdayListener : MonoBehaviour
    {
        public int m_doomsdays;

        void Start()
        {
            // The slot is registered in Start, so the doomsday test steps a frame after creating
            // the listener and before any time lapse.
            SigslotController.RegisterSlot(this, "OnDoomsday");
        }

        void OnDestroy()
        {
            // Unregisters as the listener goes, pairing the registration made in Start.
            SigslotController.UnRegisterSlot(this, "OnDoomsday");
        }

        void OnDoomsday()
        {
            ++m_doomsdays;
        }
    }

    /// <summary>
    /// The front-end services a cloud restore calls on: the server settings, the globe, the flow
    /// with its loading screen, the pause requests, the analytics with the GPS they report, and the
    /// server clock.
    /// </summary>
    private static void MakeFrontEndServices(R2Server server, string appUid)
    {
        GameObject settingsObject = new GameObject("R2Settings");
        // The object stays inactive while the URLs and token are set, so R2Settings' start-up code
        // sees them when the object is turned on.
        settingsObject.SetActive(false);
        R2Settings settings = settingsObject.AddComponent<R2Settings>();
        // All four URLs lead to the test server, whichever of staging or production the settings
        // pick.
        settings.MAIN_STAGING_URL = server.Url;
        settings.MAIN_PRODUCTION_URL = server.Url;
        settings.BI_STAGING_URL = server.Url;
        settings.BI_PRODUCTION_URL = server.Url;
        settings.GAME_TOKEN = "zombie-game";
        settingsObject.SetActive(true);
        // The app id is set after activation. The cloud test checks that a restore replaces it
        // with the backing-up device's id.
        settings.SetAppUid(appUid);

        new GameObject("Globe").AddComponent<Globe>();
        new GameObject("FlowController").AddComponent<FlowController>();
        new GameObject("LoadingScreen").AddComponent<LoadingScreen15>();
        new GameObject("TimeScaleController").AddComponent<TimeScaleController>();
        new GameObject("Analytics").AddComponent<AnalyticsTracker>();
        // No location service on this machine: the controller's fake fix, as set for testing.
        new GameObject("GPS").AddComponent<GPSController>().m_useFakeGPS = true;
        new GameObject("TimeSync").AddComponent<R2TimeSync>();
    }

    /// <summary>
    /// Runs frames until done holds, for at most ten seconds of real time (a worker thread or the
    /// server answers meanwhile).
    /// </summary>
    private static void RunUntil(System.Func<bool> done)
    {
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done())
        {
            // The test fails instead of looping forever if done never holds.
            Assert.True(clock.Elapsed.TotalSeconds < 10, "not done in time");
            Engine.Step();
            // A short sleep gives the worker thread or the server time to answer between frames.
            System.Threading.Thread.Sleep(1);
        }
    }

    private static void Login(CloudSaveManager cloud, bool create)
    {
        bool? loggedIn = null;
        string message = null;
        // create is true on the first device, which makes the account, and false on the second,
        // which logs into it.
        cloud.Login("player@example.com", "secret", create, delegate (bool success, string answer)
        {
            loggedIn = success;
            message = answer;
        });
        RunUntil(() => loggedIn != null);
        // The server's answer becomes the failure message.
        Assert.True(loggedIn, message);
    }

    [Fact]
    public void NamedProfileSavedAndLoadedIntoAFreshWorld()
    {
        SaveWorld world = new SaveWorld();
        world.m_petty.m_playedThroughTutorial = true;
        world.m_petty.m_globeZoomScale = 2.5f;
        world.m_location.SetCampaignLocation(-0.12f, 51.5f, "London");
        world.m_messages.AddMessage("Welcome back, Commander");
        world.m_gameState.DebugUnlockAllStages();

        // CreateProfile names slot 0 and also writes the current data to it, as the reload shows.
        world.m_profiles.CreateProfile(0, "Alice");
        world.Destroy();

        world = new SaveWorld();
        // The new tree shows new-profile values, so the checks after Load can pass only if the
        // file supplied the values.
        Assert.False(world.m_petty.m_playedThroughTutorial);
        Assert.Equal(0, world.m_gameState.GetUnlockedStageIndex());
        // The existence and name of slot 0 can be read from the file without loading it.
        Assert.True(world.m_profiles.ProfileExists(0));
        Assert.Equal("Alice", world.m_profiles.GetPlayerName(0));

        Assert.True(world.m_profiles.Load(0));

        // With no index, the name is that of the loaded, signed-in profile.
        Assert.Equal("Alice", world.m_profiles.GetPlayerName());
        Assert.True(world.m_profiles.IsSignedIn());
        Assert.True(world.m_petty.m_playedThroughTutorial);
        Assert.Equal(2.5f, world.m_petty.m_globeZoomScale);
        Assert.Equal("London", world.m_location.GetCampaignLocationName());
        Assert.Equal(51.5f, world.m_location.GetCampaignLat());
        Assert.Equal(1, world.m_messages.GetNumMessages());
        Assert.Equal("Welcome back, Commander", world.m_messages.GetLastAddedMessage().m_message);
        // The unlocked stage index comes back as DebugUnlockAllStages left it, while no stage is
        // restored as in progress.
        Assert.Equal(12345, world.m_gameState.GetUnlockedStageIndex());
        Assert.False(world.m_gameState.IsStageInProgress());
    }

    [Fact]
    public void CloudBackupBringsTheProfileToAnotherDevice()
    {
        R2Server server = new R2Server();
        server.Start(0);
        try
        {
            MakeFrontEndServices(server, "device-a");
            SaveWorld world = new SaveWorld(true);
            world.m_petty.m_globeZoomScale = 3.0f;
            world.m_location.SetCampaignLocation(2.35f, 48.85f, "Paris");
            world.m_profiles.CreateProfile(0, "Frank");
            // One frame passes between creating the profile and logging in.
            Engine.Step();

            Login(world.m_cloud, true);
            bool? backedUp = null;
            world.m_cloud.BackupToCloud(delegate (bool success, string message) { backedUp = success; });
            RunUntil(() => backedUp != null);
            Assert.True(backedUp);

            // A new device: nothing on it but the server.
            Engine.Reset();
            // The server object keeps running across Engine.Reset, while the first device's scene,
            // files and preferences are gone, so slot 0 is absent until the restore writes it.
            MakeFrontEndServices(server, "device-b");
            world = new SaveWorld(true);
            Engine.Step();
            Assert.False(world.m_profiles.ProfileExists(0));

            Login(world.m_cloud, false);
            // The callback is null, so completion is detected by polling ProfileExists(0).
            world.m_cloud.RestoreFromCloud(null);
            RunUntil(() => world.m_profiles.ProfileExists(0));

            Assert.Equal("Frank", world.m_profiles.GetPlayerName());
            Assert.Equal(3.0f, world.m_petty.m_globeZoomScale);
            Assert.Equal("Paris", world.m_location.GetCampaignLocationName());
            // The restore also brings back the app id of the device that made the backup.
            Assert.Equal("device-a", R2Settings.Instance().AppUid());
            // The engine counted no exception during the whole flow.
            Assert.Equal(0, Engine.ExceptionCount);
        }
        finally
        {
            // The server is stopped even when an assertion fails.
            server.Stop();
        }
    }

    [Fact]
    public void CurrenciesAndTimersComeBackWithTheProfile()
    {
        RegisterPlayerSignals();
        SaveWorld world = new SaveWorld();
        PlayerData15 player = world.m_petty.gameObject.AddComponent<PlayerData15>();
        TimeData time = world.m_petty.gameObject.AddComponent<TimeData>();
        // Reset runs again after adding the two components, so they also start from new-profile
        // values like the rest of the tree.
        world.m_profiles.Reset();

        player.AwardCredits(250);
        player.AwardZomberries(5, "Mission Rewards");
        player.AwardPoints(1000);
        player.AddHealthPacks(2);
        // One game hour of elapsed time, sent as the message the data objects receive.
        time.SendMessage("OnApplyTimeLapse", 3600.0f);
        world.m_profiles.CreateProfile(0, "Erin");
        world.Destroy();

        world = new SaveWorld();
        player = world.m_petty.gameObject.AddComponent<PlayerData15>();
        time = world.m_petty.gameObject.AddComponent<TimeData>();
        world.m_profiles.Reset();
        Assert.True(world.m_profiles.Load(0));

        // Start values come from the component's own fields, so only the awarded amounts are
        // fixed; for example, credits = m_startCredits + 250.
        Assert.Equal(player.m_startCredits + 250, player.GetNumCredits());
        Assert.Equal(player.m_startZomberries + 5, player.GetNumZomberries());
        Assert.Equal(1000, player.GetPoints());
        // Points restored from a profile are still marked dirty.
        Assert.True(player.GetPointsDirty());
        Assert.Equal(player.m_startHealthPacks + 2, player.GetNumHealthPacks());
        Assert.Equal(3600.0f, time.GetTimePassed());
    }

    [Fact]
    public void LoadOfAMissingProfileFailsAndStartsAfresh()
    {
        SaveWorld world = new SaveWorld();
        world.m_petty.m_shownResearchReminder = true;

        Assert.False(world.m_profiles.ProfileExists(1));
        Assert.False(world.m_profiles.Load(1));

        // The failed load still resets the data, and the player name is empty.
        Assert.False(world.m_petty.m_shownResearchReminder);
        Assert.Equal(string.Empty, world.m_profiles.GetPlayerName());
    }

    [Fact]
    public void LoadOfADamagedProfileFailsAndTheNextSaveReplacesIt()
    {
        SaveWorld world = new SaveWorld();
        world.m_profiles.CreateProfile(0, "Bob");

        string path = ProfileManager.GetProfilePath(0);
        byte[] bytes = File.ReadAllBytes(path);
        // Zeros of half the file's length replace the profile, so neither its bytes nor its length
        // match what was saved.
        File.WriteAllBytes(path, new byte[bytes.Length / 2]);

        world.m_petty.m_timesShownAccelerationBarTimeout = 2;
        Assert.False(world.m_profiles.Load(0));
        // The failed load reset the field from 2 to 0.
        Assert.Equal(0, world.m_petty.m_timesShownAccelerationBarTimeout);

        world.m_petty.m_timesShownAccelerationBarTimeout = 3;
        // Save still targets slot 0 after the failed load and writes over the damaged file, as the
        // immediate Load shows.
        world.m_profiles.Save(false);
        world.m_petty.m_timesShownAccelerationBarTimeout = 0;
        Assert.True(world.m_profiles.Load(0));
        Assert.Equal(3, world.m_petty.m_timesShownAccelerationBarTimeout);
    }

    [Fact]
    public void SaveLeavesAnEncryptedCopyThatRestoresALostProfileFile()
    {
        SaveWorld world = new SaveWorld();
        world.m_petty.m_globeLong = 12.0f;
        world.m_profiles.CreateProfile(0, "Carol");

        // The threaded save runs over frames until the saver is done.
        world.m_profiles.Save(true);
        RunUntil(() => !world.m_profiles.IsSaving());
        // The save also leaves a PlayerPrefs copy under the key Profile0.
        Assert.True(PlayerPrefs.HasKey("Profile0"));
        world.Destroy();

        File.Delete(ProfileManager.GetProfilePath(0));

        world = new SaveWorld();
        Assert.False(world.m_profiles.ProfileExists(0));
        // Read on the slot's persistent object rebuilds the missing file from that copy.
        world.m_slot0.Read();
        Assert.True(world.m_profiles.ProfileExists(0));
        Assert.True(world.m_profiles.Load(0));
        Assert.Equal("Carol", world.m_profiles.GetPlayerName());
        Assert.Equal(12.0f, world.m_petty.m_globeLong);
    }

    [Fact]
    public void DeletingTheProfileInPlaySignsOutAndResets()
    {
        SaveWorld world = new SaveWorld();
        world.m_profiles.CreateProfile(0, "Dave");
        world.m_petty.m_shownEliteSolderIAPReminder = true;

        world.m_profiles.Delete(0);

        Assert.False(world.m_profiles.ProfileExists(0));
        Assert.False(world.m_profiles.IsSignedIn());
        // Deleting the profile in play resets the data as well as removing the file.
        Assert.False(world.m_petty.m_shownEliteSolderIAPReminder);
        // Delete also removes the PlayerPrefs copy.
        Assert.False(PlayerPrefs.HasKey("Profile0"));
    }

    [Fact]
    public void AppThatDidNotCloseCleanlyIsReportedAsCrashed()
    {
        SaveWorld world = new SaveWorld();
        Assert.False(world.m_profiles.HasAppCrashed());
        // The language is stored with the settings, beside the running flag.
        world.m_profiles.SetLanguage("Japanese");
        world.m_profiles.SaveSettings();
        world.Destroy();

        // Started again without a pause or quit in between.
        world = new SaveWorld();
        // The running flag was saved as set and never cleared, so the next start reports a crash,
        // while the language survives.
        Assert.True(world.m_profiles.HasAppCrashed());
        Assert.Equal("Japanese", world.m_profiles.GetLanguage());

        // Clearing the flag and saving the settings stops the next start from reporting a crash.
        world.m_profiles.SetAppRunning(false);
        world.m_profiles.SaveSettings();
        world.Destroy();

        world = new SaveWorld();
        Assert.False(world.m_profiles.HasAppCrashed());
    }

    [Fact]
    public void SpendingMoreThanThePlayerHasIsRefused()
    {
        RegisterPlayerSignals();
        PlayerData15 player = new GameObject("PlayerData").AddComponent<PlayerData15>();
        player.m_startZomberries = 10;
        player.m_startHealthPacks = 0;
        // OnResetProfile applies the start values just set: 10 zomberries and no health packs.
        player.SendMessage("OnResetProfile");

        // Spending 11 of 10 is refused and leaves the balance. Spending exactly the balance is
        // allowed and leaves 0.
        Assert.False(player.SpendZomberries(11, "Ammo Refill"));
        Assert.Equal(10, player.GetNumZomberries());
        Assert.True(player.SpendZomberries(10, "Ammo Refill"));
        Assert.Equal(0, player.GetNumZomberries());
        // With 0 health packs, spending is refused and the count does not go negative.
        Assert.False(player.SpendHealthPack());
        Assert.Equal(0, player.GetNumHealthPacks());
    }

    [Fact]
    public void BoostsAddTheirShareWhileTheyRun()
    {
        RegisterPlayerSignals();
        PlayerData15 player = new GameObject("PlayerData").AddComponent<PlayerData15>();
        player.SendMessage("OnResetProfile");

        // The XP boost of 0.25 gives a multiplier of 1 + 0.25 = 1.25, and the war points boost of
        // 0.1 adds a tenth to points.
        player.AwardBoost(PlayerData15.eBoostType.XP, 0.25f, 1.0f);
        player.AwardBoost(PlayerData15.eBoostType.WAR_POINTS, 0.1f, 1.0f);
        Assert.Equal(1.25f, player.GetXPMultiplier());
        // The amount is read through eBoostType.BOOST_XP, although the boost was awarded as XP.
        Assert.Equal(0.25f, player.GetBoostAmount(PlayerData15.eBoostType.BOOST_XP));

        player.AwardPoints(100);
        // 100 points with the 0.1 war points boost give 100 + 10 = 110.
        Assert.Equal(110, player.GetPoints());

        // The leaderboard has the points: nothing left to upload.
        player.PointsSyncedFromServer(110);
        Assert.False(player.GetPointsDirty());
    }

    [Fact]
    public void AccelerationBarDrainsAndRefillsBySegment()
    {
        TimeData time = new GameObject("TimeData").AddComponent<TimeData>();
        // With one second for a full bar, 40 frames are enough to drain it. Each of the 3 segments
        // takes 60 game minutes (3600 seconds) to come back.
        time.m_fullBarSeconds = 1.0f;
        time.m_numAccelerationSegments = 3;
        time.m_segmentRechargeMinutes = 60.0f;
        time.SendMessage("OnResetProfile");

        time.StartUberAcceleration();
        // Starting acceleration switches to the accelerated time scale at once.
        Assert.Equal(time.m_acceleratedTimeScale, time.GetTimeScale());

        Engine.Run(40);

        Assert.False(time.IsAccelerating());
        Assert.False(time.IsTimeAccelerationAvailable());
        Assert.Equal(time.m_timeScale, time.GetTimeScale());
        // The time to replenish is close to one segment's 3600 seconds, with up to 10 seconds
        // already counted down.
        Assert.InRange(time.GetTimeToReplenish(), 3590.0f, 3600.0f);

        time.FillAccelerationBar();
        Assert.True(time.IsTimeAccelerationAvailable());
        // A filled bar needs no time to replenish.
        Assert.Equal(0.0f, time.GetTimeToReplenish());
    }

    [Fact]
    public void StageClockRunsOutIntoDoomsdayOnce()
    {
        RegisterPlayerSignals();
        TimeData time = new GameObject("TimeData").AddComponent<TimeData>();
        // A two-hour stage gives 7200 seconds on the clock.
        time.m_stageLengthHours = 2.0f;
        DoomsdayListener listener = new GameObject("Listener").AddComponent<DoomsdayListener>();
        time.SendMessage("OnResetProfile");
        // This frame runs the listener's Start, which registers it for OnDoomsday.
        Engine.Step();

        time.SendMessage("OnApplyTimeLapse", 3600.0f);
        // 3600 of 7200 seconds gives a proportion of 0.5.
        Assert.Equal(0.5f, time.GetTimeProportion());
        Assert.Equal(0, listener.m_doomsdays);

        time.SendMessage("OnApplyTimeLapse", 3600.0f);
        // This runs 60 seconds past the end. Remaining time stops at 0, and doomsday fires once,
        // not again for the overshoot.
        time.SendMessage("OnApplyTimeLapse", 60.0f);
        Assert.Equal(0.0f, time.GetTimeRemaining());
        Assert.Equal(1, listener.m_doomsdays);

        time.SendMessage("OnStartScenario");
        // A new scenario refills the clock to the full 7200 seconds.
        Assert.Equal(2.0f * 3600.0f, time.GetTimeRemaining());
    }
}
