/*
 * These tests check the building blocks the rest of the game relies on. DataSerialisationTool
 * saves and loads values through SerializationInfo callbacks. SigslotController delivers a named
 * signal to registered slots. GameObjectPool lends out objects and takes them back.
 * LoadSceneOnStart waits a number of frames and then loads a registered scene additively. Each
 * test resets the engine first, and files are written under Application.persistentDataPath.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>The jobs of the first files in the build: the save format, signals, pools and Start coroutines.</summary>
public class FoundationTests
{
    public FoundationTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void SaveWrittenByDataSerialisationToolLoadsBack()
    {
        string file = Path.Combine(Application.persistentDataPath, "profile.sav");
        // The callback fills the SerializationInfo and returns true; Save reports success and must
        // leave a non-empty file.
        Assert.True(DataSerialisationTool.Save(file, info =>
        {
            info.AddValue("name", "Sarge");
            info.AddValue("credits", 1250);
            return true;
        }));
        Assert.True(new FileInfo(file).Length > 0);

        string name = null;
        int credits = 0;
        // Values are read back by the same names and types they were written with: a string and an
        // Int32.
        Assert.True(DataSerialisationTool.Load(file, info =>
        {
            name = info.GetString("name");
            credits = info.GetInt32("credits");
            return true;
        }));
        Assert.Equal("Sarge", name);
        Assert.Equal(1250, credits);
    }

    [Fact]
    public void DamagedOrMissingSaveFailsToLoad()
    {
        string file = Path.Combine(Application.persistentDataPath, "damaged.sav");
        // Sixteen arbitrary bytes are not a valid save, so Load returns false and never calls the
        // callback; a missing file behaves the same way.
        File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 });
        bool called = false;
        Assert.False(DataSerialisationTool.Load(file, info => called = true));
        Assert.False(DataSerialisationTool.Load(Path.Combine(Application.persistentDataPath, "none.sav"), info => called = true));
        Assert.False(called);
        // A failed load leaves the tool ready for the next save.
        Assert.True(DataSerialisationTool.Save(file, info => true));
    }

    class SignalReceiver : MonoBehaviour
    {
        public List<int> m_received = new List<int>();

        /// <summary>
        /// The method name matches the signal name, which is how the sent value reaches this
        /// method.
        /// </summary>
        void OnScoreChanged(int score)
        {
            m_received.Add(score);
        }
    }

    [Fact]
    public void SignalFiredThroughSigslotControllerReachesItsSlots()
    {
        // The signal is registered before any slot is attached to it.
        SigslotController.ResisterSignal("OnScoreChanged", 4);
        SignalReceiver receiver = new GameObject("Receiver").AddComponent<SignalReceiver>();
        SigslotController.RegisterSlot(receiver, "OnScoreChanged");

        // The slot gets 10; after it is unregistered, 20 is delivered to no one, so only one value
        // is recorded.
        SigslotController.SendSignal("OnScoreChanged", 10);
        SigslotController.UnRegisterSlot(receiver, "OnScoreChanged");
        SigslotController.SendSignal("OnScoreChanged", 20);

        Assert.Equal(new List<int> { 10 }, receiver.m_received);
    }

    [Fact]
    public void PooledObjectIsHandedOutAndReturned()
    {
        GameObject prefab = new GameObject("Zombie");
        Transform parent = new GameObject("Pool").transform;
        // The pool holds one object, so the first Instantiate empties it.
        GameObjectPool pool = new GameObjectPool(prefab, parent, 1, false);

        GameObject zombie = pool.Instantiate(new Vector3(1, 2, 3), Quaternion.identity);
        Assert.True(zombie.activeSelf);
        Assert.Equal(new Vector3(1, 2, 3), zombie.transform.position);
        // A fixed-size pool with nothing left hands out nothing.
        Assert.Null(pool.Instantiate());

        // Returning through the PooledGameObject component deactivates the object, puts it back
        // under the pool's parent, and makes it the next object handed out.
        zombie.GetComponent<PooledGameObject>().ReturnToPool();
        Assert.False(zombie.activeSelf);
        Assert.Same(parent, zombie.transform.parent);
        Assert.Same(zombie, pool.Instantiate());
    }

    [Fact]
    public void StartCoroutineWaitsItsFramesThenLoadsTheScene()
    {
        bool loaded = false;
        Engine.RegisterScene("Extras", () => loaded = true);
        LoadSceneOnStart loader = new GameObject("Loader").AddComponent<LoadSceneOnStart>();
        loader.m_sceneToLoad = "Extras";
        // With three frames to wait, the scene has not loaded after three frames but has loaded
        // after six.
        loader.m_yieldFrames = 3;

        Engine.Run(3);
        Assert.False(loaded);
        Engine.Run(3);
        Assert.True(loaded);
        // An additive load keeps the objects already there.
        Assert.True(loader != null);
    }
}
