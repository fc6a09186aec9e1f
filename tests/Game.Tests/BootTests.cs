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
        R2Server server = new R2Server();
        server.Start(0);
        try
        {
            Scenes.Register(server.Url);
            Application.LoadLevel("BootFrontEnd");

            // About 6 seconds: the splash shows for 3 seconds of real time, then the loading screen
            // fades; 20 seconds at most.
            TitleScreen15 title = null;
            Frames.Run(600, () =>
            {
                title = Object.FindObjectOfType(typeof(TitleScreen15)) as TitleScreen15;
                return title != null && title.m_tapToStart.activeInHierarchy;
            });

            Assert.Equal(FlowController.eState.TITLE_SCREEN, FlowController.Instance().GetState());
            Assert.NotNull(title);
            Assert.True(title.m_tapToStart.activeInHierarchy);
            Assert.True(R2TimeSync.Instance().HasSynced());
            Assert.Equal(0, Engine.ExceptionCount);
        }
        finally
        {
            server.Stop();
        }
    }
}
