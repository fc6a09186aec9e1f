/*
 * Runs the game's online components against a local R2Server, one fresh engine and server per
 * test. The constructor points every server URL of R2Settings at that server and sets a device id.
 * Each test adds the components it needs to new GameObjects and makes a request whose callback
 * fills a nullable local. It then steps frames with RunUntil until that local is set. Calling
 * SetAppUid between requests makes the later ones come from another device, which is how the tests
 * check names, tokens and balances across devices.
 */
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// The game's online classes against the stand-in for its own server (stubs/R2Server), started by each
/// test on a free loopback port, with R2Settings' server URLs set to it as the inspector would.
/// </summary>
public class ServerTests : IDisposable
{
    /// <summary>
    /// Given to the settings as its game token before the settings object is activated.
    /// </summary>
    private const string GAME_TOKEN = "zombie-game";

    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own server and settings;
    /// Dispose stops the server.
    /// </summary>
    private readonly R2Server m_server;
    private readonly R2Settings m_settings;

    public ServerTests()
    {
        // The reset comes before any GameObject is made, so the objects below belong to the run
        // that the tests step.
        Engine.Reset();

        m_server = new R2Server();
        m_server.Start(0);

        GameObject settingsObject = new GameObject("R2Settings");
        // The settings object stays inactive while its fields are set, so Unity defers its Awake
        // until the activation below, when the URLs and tokens are already in place.
        settingsObject.SetActive(false);
        m_settings = settingsObject.AddComponent<R2Settings>();
        // Staging and production, main and BI all point at the one server, so requests reach it
        // whichever environment the settings pick.
        m_settings.MAIN_STAGING_URL = m_server.Url;
        m_settings.MAIN_PRODUCTION_URL = m_server.Url;
        m_settings.BI_STAGING_URL = m_server.Url;
        m_settings.BI_PRODUCTION_URL = m_server.Url;
        m_settings.STAGING_DEV_TOKEN = "staging-dev";
        m_settings.PRODUCTION_DEV_TOKEN = "production-dev";
        m_settings.GAME_TOKEN = GAME_TOKEN;
        settingsObject.SetActive(true);
        // The id is set after activation; tests call it again later to act as a second device.
        m_settings.SetAppUid("device-a");
    }

    public void Dispose()
    {
        m_server.Stop();
    }

    /// <summary>Runs frames until done holds, for at most ten seconds of real time; no script may throw.</summary>
    private static void RunUntil(Func<bool> done)
    {
        // The condition is checked before each frame, so an already-true condition returns without
        // stepping at all.
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            // The time limit is checked before each step, so a test whose answer never comes fails
            // here with a message instead of hanging.
            Assert.True(clock.Elapsed.TotalSeconds < 10, "no answer from the server in time");
            Engine.Step();
            // Checked after every frame, so the first script exception fails the test at the frame
            // that threw it.
            Assert.Equal(0, Engine.ExceptionCount);
            // Yields briefly between frames so the server can answer on its own thread.
            Thread.Sleep(1);
        }
    }

    private static T AddTo<T>(string name) where T : MonoBehaviour
    {
        // The GameObject is active when the component is added, so its Awake runs at once.
        return new GameObject(name).AddComponent<T>();
    }

    [Fact]
    public void TimeSyncTakesTheServerClock()
    {
        // Puts the server clock an hour ahead. For example, with the device at 1000 s the server
        // reports about 4600 s, and the delta comes out near 3600.
        m_server.ClockOffsetSeconds = 3600;
        R2TimeSync timeSync = AddTo<R2TimeSync>("TimeSync");

        RunUntil(() => timeSync.HasSynced());

        double deviceNow = CurrentTime.GetSystemClockCurrentTimeInSecondsUnsafe();
        // The ranges allow a second or two of slack for time passing between the server's answer
        // and these reads.
        Assert.InRange(timeSync.GetLocalTimeDelta(), 3599, 3601);
        Assert.InRange(timeSync.GetServerTimeInSeconds(), deviceNow + 3598, deviceNow + 3602);
        // CurrentTime also follows the synced server time, not just R2TimeSync.
        Assert.InRange(CurrentTime.GetCurrentTimeInSecondsUnsafe() - deviceNow, 3599, 3601);
    }

    [Fact]
    public void UserNameIsRegisteredThenRefusedToAnotherDevice()
    {
        R2User user = AddTo<R2User>("User");
        R2User.eStatus? status = null;
        R2User.UserCallback answered = delegate (R2User.eStatus s) { status = s; };

        // The first name ends in a newline and the second does not, yet the second is refused as
        // taken, so the two count as the same name.
        Assert.True(user.RegisterUserName("Zed\n", answered));
        RunUntil(() => status != null);
        Assert.Equal(R2User.eStatus.SUCCESS, status);

        m_settings.SetAppUid("device-b");
        status = null;
        Assert.True(user.RegisterUserName("Zed", answered));
        RunUntil(() => status != null);
        Assert.Equal(R2User.eStatus.NAME_TAKEN, status);
    }

    [Fact]
    public void ScoresPostedAreReadBackBestFirst()
    {
        AddTo<R2TimeSync>("TimeSync");
        AddTo<WorldLocationData>("WorldLocationData");
        LeaderboardData leaderboardData = AddTo<LeaderboardData>("LeaderboardData");
        LeaderboardController controller = leaderboardData.GetComponent<LeaderboardController>();
        // Only the id is set; PostScore uses this object to look up the player's score in region
        // 1.
        LeaderboardData.RegionLeaderboard world = new LeaderboardData.RegionLeaderboard();
        world.m_id = 1;

        PostScore(controller, leaderboardData, world, "device-a", "Alice", 4200);
        // The token is read between the two posts; the assert below shows that the second device
        // gets a different player token.
        string aliceToken = m_settings.PlayerToken();
        PostScore(controller, leaderboardData, world, "device-b", "Bob", 9000);
        Assert.NotEqual(aliceToken, m_settings.PlayerToken());

        LeaderboardData.RegionLeaderboard read = null;
        leaderboardData.RequestLeaderboard(null, delegate (LeaderboardData.RegionLeaderboard lb) { read = lb; });
        RunUntil(() => read != null);

        Assert.Equal(1, read.m_id);
        Assert.Equal(LeaderboardData.RegionLeaderboard.eScoreType.WAR_POINTS, read.m_scoreType);
        Assert.Equal(2, read.m_scores.Count);
        Assert.Equal("Bob", read.m_scores[0].GetPlayerName());
        Assert.Equal(9000, read.m_scores[0].GetScore());
        // Ranks count from zero: Bob's 9000 is rank 0 and Alice's 4200 is rank 1.
        Assert.Equal(0, read.m_scores[0].GetRank());
        Assert.Equal("Alice", read.m_scores[1].GetPlayerName());
        Assert.Equal(aliceToken, read.m_scores[1].GetPlayerToken());
        Assert.Equal(1, read.m_scores[1].GetRank());
        Assert.True(read.m_scores[1].HasLongLat());
        // The latitude is posted as the string "51.5" and comes back as a float.
        Assert.Equal(51.5f, read.m_scores[1].GetLat());
        Assert.NotNull(WorldLocationData.Instance().GetRegion(1));
    }

    [Fact]
    public void LeaderboardFailsToStartWhenTheServerDoesNotAnswer()
    {
        LeaderboardData leaderboardData = AddTo<LeaderboardData>("LeaderboardData");
        LeaderboardController controller = leaderboardData.GetComponent<LeaderboardController>();
        // The server is stopped before Initialise, so no request is answered; RunUntil's
        // ten-second limit bounds the wait for the failed state.
        m_server.Stop();

        leaderboardData.Initialise("Alice");
        RunUntil(() => controller.State == LeaderboardController.eState.FAILED_TO_INITIALISE);
    }

    /// <summary>Identifies the device's player, posts the score and waits for the player's regions to show it.</summary>
    private void PostScore(LeaderboardController controller, LeaderboardData leaderboardData, LeaderboardData.RegionLeaderboard world, string device, string name, int score)
    {
        m_settings.SetAppUid(device);
        leaderboardData.Initialise(name);
        // Write is only called once the controller is ready and idle.
        RunUntil(() => controller.State == LeaderboardController.eState.READY && !controller.IsBusy);

        LeaderboardController.WriteData data = new LeaderboardController.WriteData();
        data.type = "level_complete";
        data.timeStamp = CurrentTime.GetCurrentTimeInSecondsUnsafe().ToString();
        data.experience = "0";
        data.war_points = score.ToString();
        data.latitude = "51.5";
        data.longitude = "-0.12";
        controller.Write(data);
        // Checks for null before reading the score, and keeps stepping until the score reported
        // back equals the one just posted.
        RunUntil(() => leaderboardData.GetPlayersScore(world) != null && leaderboardData.GetPlayersScore(world).GetScore() == score);
    }

    [Fact]
    public void CloudBackupIsWrittenAndReadBack()
    {
        GameObject cloud = new GameObject("Cloud");
        R2Account account = cloud.AddComponent<R2Account>();
        R2Dump dump = cloud.AddComponent<R2Dump>();

        bool? created = null;
        string accountToken = null;
        // On success the callback's message carries the account token; on failure it is shown as
        // the assert message.
        account.Create("player@example.com", "secret", delegate (bool success, string message)
        {
            created = success;
            accountToken = message;
        });
        RunUntil(() => created != null);
        Assert.True(created, accountToken);

        bool? restored = null;
        string restoredMessage = null;
        R2Dump.DumpCallback downloaded = delegate (bool success, string message)
        {
            restored = success;
            restoredMessage = message;
        };
        dump.DownloadData(accountToken, downloaded);
        RunUntil(() => restored != null);
        // Downloading before any upload fails with the localised no-backup text.
        Assert.False(restored);
        Assert.Equal(Localization.instance.Get("TEXT_Cloud_No_Backup_Found"), restoredMessage);

        // The download is compared whole against this text, so the upload and download must hand
        // it back unchanged.
        string backup = "Profile[JOIN]eJzLSM3JyVcozy/KSQEAGgQEXQ+/w==[JOIN]app_uid[JOIN]device-a[JOIN]playername[JOIN]Zed";
        bool? stored = null;
        dump.UploadData(accountToken, backup, delegate (bool success, string message) { stored = success; });
        RunUntil(() => stored != null);
        Assert.True(stored);

        restored = null;
        dump.DownloadData(accountToken, downloaded);
        RunUntil(() => restored != null);
        Assert.True(restored);
        Assert.Equal(backup, restoredMessage);
    }

    [Fact]
    public void CloudAccountRefusesATakenEmailAndAWrongPassword()
    {
        R2Account account = AddTo<R2Account>("Cloud");
        bool? ok = null;
        string message = null;
        R2Account.AccountCallback answered = delegate (bool success, string text)
        {
            ok = success;
            message = text;
        };

        account.Create("player@example.com", "secret", answered);
        RunUntil(() => ok != null);
        Assert.True(ok);
        string token = message;

        ok = null;
        // An email that differs only in letter case is refused as already taken.
        account.Create("Player@Example.com", "other", answered);
        RunUntil(() => ok != null);
        Assert.False(ok);
        Assert.Equal(Localization.instance.Get("TEXT_Cloud_Email_Taken"), message);

        ok = null;
        account.Authenticate("player@example.com", "wrong", answered);
        RunUntil(() => ok != null);
        Assert.False(ok);
        // A wrong password for a known email gets the same message as an unknown email.
        Assert.Equal(Localization.instance.Get("TEXT_Cloud_Email_Not_Found"), message);

        ok = null;
        account.Authenticate("player@example.com", "secret", answered);
        RunUntil(() => ok != null);
        Assert.True(ok);
        // Authenticating returns the same token that Create gave.
        Assert.Equal(token, message);
    }

    /// <summary>The cloud screens as their prefab holds them, a template under an inactive parent.</summary>
    private static GameObject MakeCloudScreensPrefab()
    {
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject screens = TestScene.Child(prefabs, "CloudScreens");
        GameObject login = TestScene.Child(screens, "Login");
        TestScene.AddChild<UILabel>(login, "EmailEntryLabel");
        TestScene.AddChild<UILabel>(login, "PasswordEntryLabel");
        TestScene.AddChild<UICheckbox>(login, "Remember");
        TestScene.AddChild<UICheckbox>(login, "AutoLogin");
        GameObject backup = TestScene.Child(screens, "Backup");
        TestScene.Child(backup, "BackupButton");
        foreach (GameObject screen in new[] { login, backup })
        {
            GameObject busy = TestScene.Child(screen, "BusyDialogue");
            TestScene.AddChild<UILabel>(busy, "Label");
            TestScene.Child(busy, "Spinner");
        }
        // The screen components are added last, after their children exist, and under the inactive
        // parent, so they only wake in copies.
        login.AddComponent<R2NetworkLoginScreen>();
        backup.AddComponent<R2CloudBackupScreen>();
        return screens;
    }

    [Fact]
    public void CloudLoginIsRememberedWithoutThePasswordInPlainTextAndLogsInAgain()
    {
        AddTo<TimeScaleController>("TimeScaleController");
        AddTo<AnalyticsTracker>("AnalyticsTracker");
        AddTo<GPSController>("GPSController");
        AddTo<ProfileManager>("ProfileManager");
        GameObject screensPrefab = MakeCloudScreensPrefab();
        CloudSaveManager cloud = AddTo<CloudSaveManager>("CloudSaveManager");
        cloud.m_cloudScreensPrefab = screensPrefab;
        bool? created = null;
        cloud.GetComponent<R2Account>().Create("player@example.com", "secret", delegate (bool success, string message) { created = success; });
        RunUntil(() => created != null);
        // One more frame runs after the account is created, before the UI is opened.
        Engine.Step();

        cloud.OpenUI();
        R2NetworkLoginScreen login = UnityEngine.Object.FindObjectOfType(typeof(R2NetworkLoginScreen)) as R2NetworkLoginScreen;
        GameObjectUtils.GetChildComponent<UILabel>(login.transform, "EmailEntryLabel").text = "player@example.com";
        GameObjectUtils.GetChildComponent<UILabel>(login.transform, "PasswordEntryLabel").text = "secret";
        GameObjectUtils.GetChildComponent<UICheckbox>(login.transform, "AutoLogin").isChecked = true;
        login.Login();
        RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(R2CloudBackupScreen)) != null);
        // The stored value must be non-empty and must not contain the typed password.
        string stored = PlayerPrefs.GetString("R2NetworkPassword");
        Assert.NotEqual(string.Empty, stored);
        Assert.DoesNotContain("secret", stored);
        cloud.CloseUI();
        // Unity defers Destroy to the end of the frame, so a step follows before a new manager is
        // made.
        UnityEngine.Object.Destroy(cloud.gameObject);
        Engine.Step();

        // the next start logs in by itself with the password it kept
        cloud = AddTo<CloudSaveManager>("CloudSaveManager");
        // The new manager uses the same prefab, and no Login call is made; reaching the backup
        // screen shows that the values kept in PlayerPrefs logged it in.
        cloud.m_cloudScreensPrefab = screensPrefab;
        cloud.OpenUI();
        RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(R2CloudBackupScreen)) != null);
    }

    [Fact]
    public void InventoryKeepsTheBalancesOfEachDevice()
    {
        AddTo<R2TimeSync>("TimeSync");
        R2Inventory inventory = AddTo<R2Inventory>("Inventory");
        bool? ok = null;
        System.Collections.Hashtable balances = null;
        R2Inventory.InventoryCallback answered = delegate (bool success, System.Collections.Hashtable table)
        {
            ok = success;
            balances = table;
        };

        Assert.True(inventory.Purchase("gold", 50, "USD", 4.99f, true, answered));
        RunUntil(() => ok != null);
        Assert.True(ok);
        // Balances come back as doubles, so the expected values are written as doubles.
        Assert.Equal(50.0, balances["gold"]);

        ok = null;
        Assert.True(inventory.Consume("gold", 20, answered));
        RunUntil(() => ok != null);
        // 50 bought less 20 consumed leaves 30.
        Assert.Equal(30.0, balances["gold"]);

        m_settings.SetAppUid("device-b");
        ok = null;
        // A purchase of zero from device-b reads back a balance of 0, so device-a's 30 is not
        // shared with it.
        Assert.True(inventory.Purchase("gold", 0, "USD", 0.0f, false, answered));
        RunUntil(() => ok != null);
        Assert.Equal(0.0, balances["gold"]);
    }

    [Fact]
    public void InAppPaymentIsRefused()
    {
        AddTo<LeaderboardData>("LeaderboardData");
        GameObject store = new GameObject("Store");
        store.AddComponent<Purchases>();
        R2InAppPayments payments = store.AddComponent<R2InAppPayments>();
        // A frame runs before Instance() is checked, so the components' start-up has run by then.
        Engine.Step();
        Assert.NotNull(Purchases.Instance());

        bool? gotResponse = null;
        bool valid = true;
        string validatedProduct = null;
        payments.StartValidation("{\"orderId\":\"1\"}", "signature", "gold_pack_1", "Gold", 100.0f,
            delegate (bool success, bool isValid, string purchaseData, string product)
            {
                gotResponse = success;
                valid = isValid;
                validatedProduct = product;
            });
        // Busy straight after the call, before any frame; the last assert shows it is cleared once
        // the callback has run.
        Assert.True(payments.IsBusy());
        RunUntil(() => gotResponse != null);

        Assert.True(gotResponse);
        // success is true because the server answered, while isValid is false because the purchase
        // was refused; the product id is still passed back.
        Assert.False(valid);
        Assert.Equal("gold_pack_1", validatedProduct);
        Assert.False(payments.IsBusy());
    }
}
