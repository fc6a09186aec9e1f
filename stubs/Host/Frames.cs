// The frame loop of the start: Unity's player runs a frame, then waits for the next one at the frame
// rate; the engine stand-in's Engine.Step is the frame.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Frames
{
    /// <summary>
    /// Runs frames as the device does, 30 a second of real time (the rate DeviceTweaks asks for), since
    /// the game waits on the real clock too (the splash, the server's answers). Stops after that many
    /// frames, once Application.Quit was called, or once done (when given) says so.
    /// </summary>
    public static void Run(int frames, Func<bool> done)
    {
        const double FRAME_SECONDS = 1.0 / 30.0;
        Stopwatch clock = Stopwatch.StartNew();
        for (int i = 0; i < frames && !Engine.QuitRequested; i++)
        {
            Engine.Step();
            if (done != null && done())
            {
                return;
            }
            TimeSpan wait = TimeSpan.FromSeconds((i + 1) * FRAME_SECONDS) - clock.Elapsed;
            if (wait > TimeSpan.Zero)
            {
                Thread.Sleep(wait);
            }
        }
    }
}
