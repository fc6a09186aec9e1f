/*
 * Shows a syncing message when the app resumes and the server time has not synced. Awake registers
 * the static instance and hides the dialog root. On resume, a coroutine waits 60 frames and
 * returns early if the sync is already done. Otherwise it shows the dialog until the sync finishes
 * and is no longer busy. A second coroutine changes the label to a connection prompt after 300
 * frames. Pausing hides the dialog and stops both coroutines. TestingServerTime replays the resume
 * path.
 */
using UnityEngine;
using System.Collections;

class SyncingDialog : MonoBehaviour
{
    UILabel m_label;
    GameObject m_dialogRoot;

    static SyncingDialog g_instance;

    public static SyncingDialog Instance()
    {
        return g_instance;
    }
    void Awake()
    {
		g_instance = this;
		
		// Uses the first UILabel found, inactive ones included; the dialog root is the first child
		// transform.
		m_label = gameObject.GetComponentsInChildren<UILabel>(true)[0];
		m_dialogRoot = transform.GetChild(0).gameObject;
		GameObjectUtils.SetActiveRecursively(m_dialogRoot, false);
	}

    public void TestingServerTime()
    {
        OnApplicationPause(false);
    }
	
	void OnApplicationPause(bool pause)
	{
		// Runs Awake by hand if the instance has not been registered yet, so the cached fields are
		// set.
		if(g_instance == null)
		{
			Awake();
		}

		// Hides the dialog on both pause and resume before deciding what to start.
		GameObjectUtils.SetActiveRecursively(m_dialogRoot, false);

		if(pause)
		{
			// Stops both ShowSyncingMessage and UpdateLabel, since both run on this component.
			StopAllCoroutines();
		}
		else
		{
			StartCoroutine(ShowSyncingMessage());
		}
	}
	
    System.Collections.IEnumerator ShowSyncingMessage()
    {
        // A 60-frame grace period, about one second at 60 fps, before anything is shown.
        for (int i = 0; i < (60); ++i)
            yield return 0;

        if (R2TimeSync.Instance().HasSynced())
            yield break;

        GameObjectUtils.SetActiveRecursively(m_dialogRoot, true);

        StartCoroutine(UpdateLabel());        

        while (R2TimeSync.Instance().IsBusy())
            yield return 0;

        // Waits until a sync has completed and no request is still in progress.
        while (!R2TimeSync.Instance().HasSynced() || R2TimeSync.Instance().IsBusy())
            yield return 0;

        GameObjectUtils.SetActiveRecursively(m_dialogRoot, false);
    }

    System.Collections.IEnumerator UpdateLabel()
    {
        if (!BuildSettings.UseLocalisedStrings())
        {
            m_label.text = "Syncing With Server";
        }
        else
        {
            m_label.text = Localization.instance.Get("TEXT_Syncing");
        }

        // After 300 frames of syncing, about five seconds at 60 fps, the label switches to the
        // connection prompt.
        for (int i = 0; i < (300); ++i)
            yield return 0;

        if (!BuildSettings.UseLocalisedStrings())
        {
            m_label.text = "Please turn on your net connection";
        }
        else
        {
            m_label.text = Localization.instance.Get("TEXT_Net_Turn_On");
        }
    }
}
