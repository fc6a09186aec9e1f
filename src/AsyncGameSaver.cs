/*
 * Collects a save stream from every PersistantGameObject under this object, compresses each with
 * zlib, encrypts it to a string and stores the strings in PlayerPrefs keyed by object name. Save
 * starts the DoSave coroutine, which gathers the streams on the main thread and then runs
 * ProcessSaveData either inline or on a worker thread that it polls once per frame. m_saveData is
 * shared by the coroutine and that worker, and the coroutine reads it again only after the thread
 * has ended. m_isBusy stops a second save from starting until the first one finishes.
 */
using UnityEngine;

using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Ionic.Zlib;

public class AsyncGameSaver : MonoBehaviour
{
    class SaveData
    {
        public string name = string.Empty;
        public MemoryStream source = null;
        public string dest = null;
    }

    /// <summary>
    /// DoSave sets this when it starts and clears it at its end; Save and IsBusy read it to refuse
    /// overlapping saves.
    /// </summary>
    private volatile bool m_isBusy = false;
    private List<SaveData> m_saveData = new List<SaveData>();

    /// <summary>
    /// Returns false and starts nothing while a save is running. When async is false DoSave never
    /// yields, so the whole save finishes inside this call.
    /// </summary>
    public bool Save( bool async )
    {
        if (!m_isBusy)
        {
            StartCoroutine(DoSave(async));
            return true;
        }

        return false;
    }

    #region Public Methods
    public bool IsBusy()
    {
        return m_isBusy;
    }
    #endregion

    private IEnumerator DoSave( bool async )
    {
        m_isBusy = true;
        m_saveData.Clear();

        // Streams are gathered here on the main thread, before any worker starts, because this
        // step touches scene objects.
        PersistantGameObject[] persistantG0s = this.gameObject.GetComponentsInChildren<PersistantGameObject>();
        foreach (PersistantGameObject pgo in persistantG0s)
        {
            if(pgo != null)
            {
                SaveData data = new SaveData();
                data.name = pgo.gameObject.name;
                data.source = pgo.GetSaveStream();
                m_saveData.Add(data);
            }
        }

        if(m_saveData.Count > 0)
        {
            if(async)
            {
                Thread processStringThread = new Thread(ProcessSaveData);
                processStringThread.Start();

                // Yields one frame at a time until the worker ends, so the game keeps running
                // while compression and encryption happen.
                while (processStringThread.IsAlive)
                {
                    yield return 0;
                }
            }
            else
            {
                ProcessSaveData();
            }

            // Entries whose source was null keep a null dest and are skipped, so their earlier
            // PlayerPrefs value stays as it was.
            foreach( SaveData data in m_saveData)
            {
                if(!string.IsNullOrEmpty(data.dest))
                {
                    PlayerPrefs.SetString(data.name, data.dest);
                }
            }

            PlayerPrefs.SetInt("SaveGameVersion", 1 );
            PlayerPrefs.Save();

            Debug.Log("Game data saved");
        }

        m_saveData.Clear();
        m_isBusy = false;
    }

    private void ProcessSaveData()
    {
        foreach(SaveData data in m_saveData)
        {
            if(data.source != null)
            {
                // Disposing the ZlibStream at the end of the using block flushes the compressed
                // tail into memoryStream. ToArray therefore has to come after it, and it still
                // works on a closed MemoryStream.
                MemoryStream memoryStream = new MemoryStream();
                using(ZlibStream outStream = new ZlibStream(memoryStream, CompressionMode.Compress, CompressionLevel.BestCompression))
                {
                    data.source.WriteTo(outStream);
                }

                // Dropping the reference lets the uncompressed buffer be collected before
                // encryption.
                data.source = null;

                data.dest = Encryption.Instance().EncryptToString(memoryStream.ToArray());
            }
        }
    }

}
