using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// The player's profile through ProfileManager: a named profile saved and read back into a fresh
/// set of data objects, the ways a load fails, the PlayerPrefs copy of a profile, and the rules of
/// the player's own data.
/// </summary>
public class ProfileTests
{
    public ProfileTests()
    {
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
        public PersistantGameObject m_slot0;

        public SaveWorld()
        {
            m_root = new GameObject("ExtractionData");
            m_profiles = m_root.AddComponent<ProfileManager>();

            GameObject playerData = new GameObject("PlayerData");
            playerData.transform.parent = m_root.transform;
            m_petty = playerData.AddComponent<PettyData>();
            m_messages = playerData.AddComponent<MessageData>();
            m_location = playerData.AddComponent<PlayerLocationData>();

            GameObject slot0 = new GameObject("Profile0");
            slot0.transform.parent = m_root.transform;
            m_slot0 = slot0.AddComponent<PersistantGameObject>();

            m_profiles.Reset();
        }

        /// <summary>
        /// The app closing: every object goes, the files and PlayerPrefs stay.
        /// </summary>
        public void Destroy()
        {
            Object.DestroyImmediate(m_root);
        }
    }

    [Fact]
    public void NamedProfileSavedAndLoadedIntoAFreshWorld()
    {
        SaveWorld world = new SaveWorld();
        world.m_petty.m_playedThroughTutorial = true;
        world.m_petty.m_globeZoomScale = 2.5f;
        world.m_location.SetCampaignLocation(-0.12f, 51.5f, "London");
        world.m_messages.AddMessage("Welcome back, Commander");

        world.m_profiles.CreateProfile(0, "Alice");
        world.Destroy();

        world = new SaveWorld();
        Assert.False(world.m_petty.m_playedThroughTutorial);
        Assert.True(world.m_profiles.ProfileExists(0));
        Assert.Equal("Alice", world.m_profiles.GetPlayerName(0));

        Assert.True(world.m_profiles.Load(0));

        Assert.Equal("Alice", world.m_profiles.GetPlayerName());
        Assert.True(world.m_profiles.IsSignedIn());
        Assert.True(world.m_petty.m_playedThroughTutorial);
        Assert.Equal(2.5f, world.m_petty.m_globeZoomScale);
        Assert.Equal("London", world.m_location.GetCampaignLocationName());
        Assert.Equal(51.5f, world.m_location.GetCampaignLat());
        Assert.Equal(1, world.m_messages.GetNumMessages());
        Assert.Equal("Welcome back, Commander", world.m_messages.GetLastAddedMessage().m_message);
    }

    [Fact]
    public void LoadOfAMissingProfileFailsAndStartsAfresh()
    {
        SaveWorld world = new SaveWorld();
        world.m_petty.m_shownResearchReminder = true;

        Assert.False(world.m_profiles.ProfileExists(1));
        Assert.False(world.m_profiles.Load(1));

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
        File.WriteAllBytes(path, new byte[bytes.Length / 2]);

        world.m_petty.m_timesShownAccelerationBarTimeout = 2;
        Assert.False(world.m_profiles.Load(0));
        Assert.Equal(0, world.m_petty.m_timesShownAccelerationBarTimeout);

        world.m_petty.m_timesShownAccelerationBarTimeout = 3;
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
        for (int i = 0; i < 200 && world.m_profiles.IsSaving(); ++i)
        {
            Engine.Step();
        }
        Assert.False(world.m_profiles.IsSaving());
        Assert.True(PlayerPrefs.HasKey("Profile0"));
        world.Destroy();

        File.Delete(ProfileManager.GetProfilePath(0));

        world = new SaveWorld();
        Assert.False(world.m_profiles.ProfileExists(0));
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
        Assert.False(world.m_petty.m_shownEliteSolderIAPReminder);
        Assert.False(PlayerPrefs.HasKey("Profile0"));
    }

    [Fact]
    public void AppThatDidNotCloseCleanlyIsReportedAsCrashed()
    {
        SaveWorld world = new SaveWorld();
        Assert.False(world.m_profiles.HasAppCrashed());
        world.m_profiles.SetLanguage("Japanese");
        world.m_profiles.SaveSettings();
        world.Destroy();

        // Started again without a pause or quit in between.
        world = new SaveWorld();
        Assert.True(world.m_profiles.HasAppCrashed());
        Assert.Equal("Japanese", world.m_profiles.GetLanguage());

        world.m_profiles.SetAppRunning(false);
        world.m_profiles.SaveSettings();
        world.Destroy();

        world = new SaveWorld();
        Assert.False(world.m_profiles.HasAppCrashed());
    }
}
