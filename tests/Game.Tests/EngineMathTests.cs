using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>Game scripts that rest on the engine's vector, rotation, random and layer maths.</summary>
public class EngineMathTests : IDisposable
{
    /// <summary>
    /// These names go to layers 8 upward in this order, so World is 8, WorldNoBullets 9, Door 15
    /// and ShootableWorld 17; the mask asserts depend on this order.
    /// </summary>
    private static readonly string[] g_gameLayers =
    {
        "World", "WorldNoBullets", "Enemy", "Player", "DefectedEnemy", "PlayerTrigger",
        "DoorHelperTrigger", "Door", "Scenery", "ShootableWorld"
    };

    public EngineMathTests()
    {
        Engine.Reset();
    }

    public void Dispose()
    {
        for (int i = 0; i < g_gameLayers.Length; i++)
        {
            // Setting a null name clears the slot that the layer test filled.
            LayerMask.SetLayerName(8 + i, null);
        }
    }

    [Fact]
    public void InGameCamera_GlidesAlongAnArcToTheNewTargetThenFollowsIt()
    {
        InGameCamera camera = new GameObject("Camera").AddComponent<InGameCamera>();
        // The camera starts at (10,0,0) and the target is at (0,0,10): both are 10 from the origin
        // and 90 degrees apart, so an arc keeps the magnitude at 10, whereas the chord's midpoint
        // (5,0,5) is only about 7.07 out.
        camera.transform.position = new Vector3(10f, 0f, 0f);
        new GameObject("Interp").AddComponent<InterpToNewTargetCamera>();
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(0f, 0f, 10f);
        target.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        camera.Init();

        camera.InterpToNewTarget(target, 1.0f);
        Engine.Run(15);

        // Half way through the glide the camera is on the arc round the origin, not on the chord.
        Assert.True(camera.IsInterpolating());
        Assert.Equal(10f, camera.transform.position.magnitude, 3);
        Assert.InRange(camera.transform.position.z, 5f, 9.9f);

        // Thirty-five frames in all are expected to pass the one-second glide, leaving the camera
        // on the target with the target's 90-degree yaw.
        Engine.Run(20);

        Assert.False(camera.IsInterpolating());
        Assert.Same(target, camera.GetTarget());
        Assert.True(camera.transform.position == target.transform.position);
        Assert.Equal(90f, camera.transform.rotation.eulerAngles.y, 3);
    }

    [Fact]
    public void FaceCamera_PointsItsForwardAwayFromTheCamera()
    {
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        FaceCamera face = new GameObject("Sign").AddComponent<FaceCamera>();
        face.m_camera = camera;
        // The camera stays at the origin, so the direction away from it is (1,0,1) normalised,
        // which is a yaw of 45 degrees with up left as world up.
        face.transform.position = new Vector3(5f, 0f, 5f);

        Engine.Step();

        Assert.Equal(45f, face.transform.rotation.eulerAngles.y, 3);
        Assert.True(face.transform.up == Vector3.up);
    }

    [Fact]
    public void FaceCamera_StraightAboveTheCameraLooksUp()
    {
        Camera camera = new GameObject("Camera").AddComponent<Camera>();
        FaceCamera face = new GameObject("Sign").AddComponent<FaceCamera>();
        face.m_camera = camera;
        face.transform.position = new Vector3(0f, 10f, 0f);

        Engine.Step();

        Assert.True(face.transform.forward == Vector3.up);
        // Pointing straight up is a pitch of -90 degrees, which eulerAngles reports in the 0 to
        // 360 range as 270.
        Assert.Equal(270f, face.transform.rotation.eulerAngles.x, 3);
    }

    [Fact]
    public void PopRandomElement_TakesEveryElementOnceInAnOrderTheSeedRepeats()
    {
        // The same seed must give the same pop order; the sorted result must be 0 to 7 exactly, so
        // each element comes out once and none is repeated or lost.
        UnityEngine.Random.seed = 1234;
        List<int> first = PopAll();
        UnityEngine.Random.seed = 1234;
        List<int> second = PopAll();

        Assert.Equal(first, second);
        List<int> sorted = new List<int>(first);
        sorted.Sort();
        Assert.Equal(new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 }, sorted);
    }

    private static List<int> PopAll()
    {
        List<int> list = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 };
        List<int> popped = new List<int>();
        // The loop ends only because every pop shrinks the list by one.
        while (list.Count > 0)
        {
            popped.Add(list.PopRandomElement());
        }
        return popped;
    }

    [Fact]
    public void LayerManager_BuildsMasksFromTheProjectsLayerNames()
    {
        for (int i = 0; i < g_gameLayers.Length; i++)
        {
            LayerMask.SetLayerName(8 + i, g_gameLayers[i]);
        }

        // LayerManager reads the layer names when it is added, so the names have to be set before
        // this line.
        new GameObject("Layers").AddComponent<LayerManager>();

        Assert.Equal(8, LayerManager.m_worldLayerBit);
        // World and Door block explosions; WorldNoBullets (9) does not.
        Assert.Equal((1 << 8) | (1 << 15), LayerManager.m_explosionWorldLayers.value);
        // Layers 8, 9, 15 and 17 give 256 + 512 + 32768 + 131072 = 164608; the explosion mask
        // above is 256 + 32768 = 33024.
        Assert.Equal((1 << 8) | (1 << 9) | (1 << 15) | (1 << 17), (int)LayerManager.m_solidWorldLayers);
        Assert.True(Physics.GetIgnoreLayerCollision(8, 17));
        Assert.Equal(-1, LayerMask.NameToLayer("NoSuchLayer"));
    }
}
