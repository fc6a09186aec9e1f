using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// Owns the player's profiles. A profile slot is one file under Application.persistentDataPath,
/// written and read through DataSerialisationTool. The data objects are this object and everything
/// under it (the persistent ExtractionData tree): on save each of them gets OnSaveProfile, on load
/// OnLoadProfile, on reset OnResetProfile. Every object answers under a key path of its own name,
/// so two objects may use the same value names. The device settings (language, notifications, the
/// app-running flag) live in PlayerPrefs and are not part of a profile.
/// </summary>
public class ProfileManager : MonoBehaviour
{
    private const string PROFILE_KEY_PATH = "ProfileManager";

    private const string LANGUAGE_KEY = "Language";
    private const string NOTIFICATIONS_KEY = "NotificationsEnabled";
    private const string APP_RUNNING_KEY = "AppRunning";

    private static ProfileManager g_instance = null;

    private AsyncGameSaver m_saver = null;

    /// <summary>
    /// The slot whose profile is in play; -1 before any sign in.
    /// </summary>
    private int m_currentSlot = -1;

    /// <summary>
    /// Player names by slot, read from the profile files when first asked for.
    /// </summary>
    private Dictionary<int, string> m_playerNames = new Dictionary<int, string>();

    private string m_language = string.Empty;
    private bool m_notificationsEnabled = true;
    private bool m_appCrashed = false;

    private int m_loadingSlot = -1;

    public static ProfileManager Instance()
    {
        return g_instance;
    }

    void Awake()
    {
        g_instance = this;

        m_saver = gameObject.GetComponent<AsyncGameSaver>();
        if (m_saver == null)
        {
            m_saver = gameObject.AddComponent<AsyncGameSaver>();
        }

        m_language = PlayerPrefs.GetString(LANGUAGE_KEY, string.Empty);
        m_notificationsEnabled = PlayerPrefs.GetInt(NOTIFICATIONS_KEY, 1) != 0;

        // The flag is cleared whenever the app quits or pauses cleanly, so finding it still set
        // means the last run ended without either.
        m_appCrashed = PlayerPrefs.GetInt(APP_RUNNING_KEY, 0) != 0;

        SetAppRunning(true);
        SaveSettings();
    }

    #region Profiles
    public static string GetProfilePath(int slot)
    {
        return Path.Combine(Application.persistentDataPath, "profile" + slot + ".sav");
    }

    public bool ProfileExists(int slot)
    {
        return File.Exists(GetProfilePath(slot));
    }

    /// <summary>
    /// Names the profile in the slot, signs in to it and saves what the data objects hold now. It
    /// does not reset them: a new game starts from the values the last reset gave, and a restore
    /// from the cloud names the data it has just read.
    /// </summary>
    public void CreateProfile(int slot, string playerName)
    {
        m_playerNames[slot] = playerName;
        SignIn(slot, false);
        Save(false);
    }

    /// <summary>
    /// Makes the slot the one in play; with load, its profile is read in as well.
    /// </summary>
    public bool SignIn(int slot, bool load)
    {
        m_currentSlot = slot;

        if (load)
        {
            return Load(slot);
        }

        return true;
    }

    public bool IsSignedIn()
    {
        return m_currentSlot >= 0;
    }

    /// <summary>
    /// Signs in to the slot and reads its profile into the data objects, then tells them through
    /// OnProfileUpdated. A missing or damaged file cannot be read (DataSerialisationTool logs why):
    /// every data object is then reset to its starting values, so nothing half-read stays in play,
    /// and false is returned.
    /// </summary>
    public bool Load(int slot)
    {
        m_currentSlot = slot;
        m_loadingSlot = slot;

        bool loaded = DataSerialisationTool.Load(GetProfilePath(slot), LoadProfileCallback);

        m_loadingSlot = -1;

        if (!loaded)
        {
            Debug.LogWarning("Profile " + slot + " could not be loaded, starting it afresh");
            Reset();
            return false;
        }

        RefreshPersistantObjects();

        gameObject.SendMessage("OnProfileUpdated", SendMessageOptions.DontRequireReceiver);

        return true;
    }

    /// <summary>
    /// Writes the profile in play. The file is written beside the old one first and then moved over
    /// it, so a save that fails leaves the last good profile in place. The saver then copies the
    /// profile into PlayerPrefs, on a worker thread when async.
    /// </summary>
    public void Save(bool async)
    {
        if (!IsSignedIn())
        {
            return;
        }

        string path = GetProfilePath(m_currentSlot);
        string tempPath = path + ".tmp";

        Directory.CreateDirectory(Path.GetDirectoryName(path));

        if (!DataSerialisationTool.Save(tempPath, SaveProfileCallback))
        {
            Debug.LogWarning("Profile " + m_currentSlot + " could not be saved");
            File.Delete(tempPath);
            return;
        }

        File.Move(tempPath, path, true);

        RefreshPersistantObjects();

        m_saver.Save(async);
    }

    /// <summary>
    /// Gives every data object its starting values.
    /// </summary>
    public void Reset()
    {
        SendToDataObjects("OnResetProfile", null);
    }

    /// <summary>
    /// Removes the slot's profile and its PlayerPrefs copy. Deleting the profile in play also
    /// signs out and resets the data objects.
    /// </summary>
    public void Delete(int slot)
    {
        string path = GetProfilePath(slot);
        if (File.Exists(path))
        {
            File.Delete(path);
        }

        foreach (PersistantGameObject pgo in GetPersistantObjects(slot))
        {
            pgo.Clear();
        }

        m_playerNames.Remove(slot);

        if (slot == m_currentSlot)
        {
            m_currentSlot = -1;
            Reset();
        }
    }

    public bool IsSaving()
    {
        return m_saver != null && m_saver.IsBusy();
    }

    /// <summary>
    /// False while a save is still being written, and, when checkLevelLoading is set, while a
    /// level is loading (the data objects may be half set up then).
    /// </summary>
    public bool IsSafeToSave(bool checkLevelLoading)
    {
        if (IsSaving())
        {
            return false;
        }

        return !(checkLevelLoading && Application.isLoadingLevel);
    }

    /// <summary>
    /// The name of the profile in play, or an empty string before any sign in.
    /// </summary>
    public string GetPlayerName()
    {
        if (!IsSignedIn())
        {
            return string.Empty;
        }

        return GetPlayerName(m_currentSlot);
    }

    /// <summary>
    /// The name saved in the slot's profile; an empty string for an empty slot or an unreadable
    /// file.
    /// </summary>
    public string GetPlayerName(int slot)
    {
        string playerName;
        if (m_playerNames.TryGetValue(slot, out playerName))
        {
            return playerName;
        }

        if (!ProfileExists(slot))
        {
            return string.Empty;
        }

        playerName = string.Empty;
        DataSerialisationTool.Load(GetProfilePath(slot), delegate (SerializationInfo info)
        {
            LoadProfileUtil profile = new LoadProfileUtil(info);
            profile.PushPath(PROFILE_KEY_PATH);
            playerName = profile.GetString("m_playerName");
            profile.PopPath();
            return true;
        });

        m_playerNames[slot] = playerName;
        return playerName;
    }

    private bool SaveProfileCallback(SerializationInfo info)
    {
        SaveProfileUtil profile = new SaveProfileUtil(info);

        profile.PushPath(PROFILE_KEY_PATH);
        profile.AddString("m_playerName", GetPlayerName());
        profile.PopPath();

        SendToDataObjects("OnSaveProfile", profile);
        return true;
    }

    private bool LoadProfileCallback(SerializationInfo info)
    {
        LoadProfileUtil profile = new LoadProfileUtil(info);

        profile.PushPath(PROFILE_KEY_PATH);
        m_playerNames[m_loadingSlot] = profile.GetString("m_playerName");
        profile.PopPath();

        SendToDataObjects("OnLoadProfile", profile);
        return true;
    }

    /// <summary>
    /// Sends the message to this object and every object under it, inactive ones too, each under
    /// a key path of its own name. The list is taken first, so objects that a handler creates (a
    /// loaded stage, helicopters) are left to the handler that made them.
    /// </summary>
    private void SendToDataObjects(string message, BaseSerialiseProfileUtil profile)
    {
        Transform[] dataObjects = gameObject.GetComponentsInChildren<Transform>(true);

        foreach (Transform dataObject in dataObjects)
        {
            if (dataObject == null)
            {
                continue;
            }

            if (profile == null)
            {
                dataObject.gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                profile.PushPath(dataObject.name);
                dataObject.gameObject.SendMessage(message, profile, SendMessageOptions.DontRequireReceiver);
                profile.PopPath();
            }
        }
    }

    private List<PersistantGameObject> GetPersistantObjects(int slot)
    {
        List<PersistantGameObject> result = new List<PersistantGameObject>();
        foreach (PersistantGameObject pgo in gameObject.GetComponentsInChildren<PersistantGameObject>(true))
        {
            if (pgo.m_slot == slot)
            {
                result.Add(pgo);
            }
        }
        return result;
    }

    /// <summary>
    /// The persistent objects of the profile in play take the file just written or read, so what
    /// the saver and the cloud backup send is the profile as it is now.
    /// </summary>
    private void RefreshPersistantObjects()
    {
        foreach (PersistantGameObject pgo in GetPersistantObjects(m_currentSlot))
        {
            pgo.Read();
        }
    }
    #endregion

    #region Settings
    public string GetLanguage()
    {
        return m_language;
    }

    public void SetLanguage(string language)
    {
        m_language = language ?? string.Empty;
        PlayerPrefs.SetString(LANGUAGE_KEY, m_language);
    }

    public bool GetNotificationsEnabled()
    {
        return m_notificationsEnabled;
    }

    /// <summary>
    /// Marks whether the app is running; SaveSettings stores it. It is set on start and resume and
    /// cleared on pause and quit.
    /// </summary>
    public void SetAppRunning(bool running)
    {
        PlayerPrefs.SetInt(APP_RUNNING_KEY, running ? 1 : 0);
    }

    /// <summary>
    /// True when the run before this one ended without a clean pause or quit.
    /// </summary>
    public bool HasAppCrashed()
    {
        return m_appCrashed;
    }

    public void SaveSettings()
    {
        PlayerPrefs.SetString(LANGUAGE_KEY, m_language);
        PlayerPrefs.SetInt(NOTIFICATIONS_KEY, m_notificationsEnabled ? 1 : 0);
        PlayerPrefs.Save();
    }
    #endregion
}
