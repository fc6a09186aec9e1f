using UnityEngine;
using Xunit;

namespace Game.Tests;

using Assert = Xunit.Assert;

/// <summary>
/// The start: the scenes of the boot flow as the host registers them, BootFrontEnd loaded and frames
/// run until the title screen offers tap-to-start.
/// </summary>
public class BootTests
{
    public BootTests()
    {
        Engine.Reset();
    }

    [Fact]
    public void BootReachesTheTitleScreen()
    {
        TestScene.BootToTitle(title =>
        {
            Assert.Equal(FlowController.eState.TITLE_SCREEN, FlowController.Instance().GetState());
            Assert.NotNull(title);
            Assert.True(title.m_tapToStart.activeInHierarchy);
            Assert.True(R2TimeSync.Instance().HasSynced());
            Assert.Equal(0, Engine.ExceptionCount);

            // The tweak objects, moved under the first ExtractionData in the second one's Awake, woke
            // there; and the scene's objects hold their serialised fields, as the engine's serializer
            // leaves them.
            Assert.True(MetaGameParams.Instance() != null);
            Assert.True(WarPointParams.Instance() != null);
            Assert.True(ZomberryParams.Instance() != null);
            Assert.True(DifficultySettings.Instance() != null);
            Assert.True(InAppPurchaseParams.Instance() != null);
            Assert.NotNull(InAppPurchaseParams.Instance().m_mostPopular);
            Assert.NotNull(OutbreakDataController.Instance().m_outbreakParamsNew);
            Assert.NotNull(GameStateDataController.Instance().m_stages);
        });
    }
}
