using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>Game scripts that rest on the engine's resources, location service, animation and particles.</summary>
public class EngineMiscTests : IDisposable
{
    private readonly string m_oldResourcesPath;
    private readonly string m_resources;

    public EngineMiscTests()
    {
        Engine.Reset();
        m_oldResourcesPath = Engine.ResourcesPath;
        // A GUID in N format is 32 hex digits with no hyphens, so each test instance gets its own
        // directory name.
        m_resources = Path.Combine(Path.GetTempPath(), "EngineMiscTests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_resources);
        Engine.ResourcesPath = m_resources;
    }

    public void Dispose()
    {
        Engine.ResourcesPath = m_oldResourcesPath;
        Time.timeScale = 1f;
        Directory.Delete(m_resources, true);
    }

    [Fact]
    public void StringTable_ReadsTheLanguageColumnOfTheResourcesFile()
    {
        // The table is read from Localisation/Text/StringTable.csv under the resources path, and
        // its first row names the language columns.
        string dir = Path.Combine(m_resources, "Localisation", "Text");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "StringTable.csv"), "Key,English,French\nGREETING,Hello,Bonjour\n");

        new GameObject("StringTable").AddComponent<StringTable>();

        // The lookup uses lowercase "greeting" and still finds GREETING, returning the English
        // column's value.
        Assert.Equal("Hello", StringTable.GetString("greeting"));
    }

    [Fact]
    public void StringTable_WithoutTheFileKnowsNoKeys()
    {
        new GameObject("StringTable").AddComponent<StringTable>();

        // With no file, the lookup returns a message that quotes the requested key rather than
        // throwing.
        Assert.Equal("Couldn't find key 'GREETING' in dictionary.", StringTable.GetString("GREETING"));
    }

    [Fact]
    public void LocationController_FailsWhenTheUserHasNotEnabledLocation()
    {
        LocationController controller = new GameObject("Location").AddComponent<LocationController>();

        Engine.Step();

        Assert.Equal(LocationController.eStatus.FAILED, controller.GetStatus());
        Assert.Equal(0f, controller.GetLatitude());
    }

    [Fact]
    public void PlayAnimationWhenPaused_MovesThePlayingClipByRealTimeWhilePaused()
    {
        GameObject go = new GameObject("Menu");
        Animation anim = go.AddComponent<Animation>();
        anim.clip = new AnimationClip { name = "Open", length = 10f };
        go.AddComponent<PlayAnimationWhenPaused>();
        anim.Play();
        // Game time is stopped after the clip starts, so any progress in the clip has to come from
        // real time.
        Time.timeScale = 0f;

        Engine.Step();
        Thread.Sleep(100);
        Engine.Step();

        // The two frames are 100 ms apart; the 0.09 bound leaves room for timer coarseness.
        Assert.True(anim["Open"].time >= 0.09f);
    }

    [Fact]
    public void PlayAnimationWhenPaused_LeavesTheClipToGameTimeWhenNotPaused()
    {
        GameObject go = new GameObject("Menu");
        Animation anim = go.AddComponent<Animation>();
        anim.clip = new AnimationClip { name = "Open", length = 10f };
        go.AddComponent<PlayAnimationWhenPaused>();
        anim.Play();

        Engine.Run(30);
        Thread.Sleep(100);
        Engine.Step();

        // Unpaused, the clip time matches Time.time even after a 100 ms real-time sleep, so the
        // script adds no real time of its own when the game isn't paused.
        Assert.Equal(Time.time, anim["Open"].time, 3);
    }

    [Fact]
    public void ResetParticlesOnEnable_RestartsTheEmittersWhenShownAgain()
    {
        GameObject go = new GameObject("Blood");
        GameObject child = new GameObject("Emitter");
        child.transform.parent = go.transform;
        ParticleEmitter emitter = child.AddComponent<ParticleEmitter>();
        emitter.minEmission = 5f;
        emitter.maxEmission = 5f;
        go.AddComponent<ResetParticlesOnEnable>();
        // Emission is switched off and a burst is emitted while the object is hidden, before it is
        // shown again.
        go.SetActive(false);
        emitter.emit = false;
        emitter.Emit();

        go.SetActive(true);

        Assert.True(emitter.emit);
        // With both minimum and maximum emission set to 5, the burst size is fixed, so exactly 5
        // particles are expected.
        Assert.Equal(5, emitter.particleCount);
    }
}
