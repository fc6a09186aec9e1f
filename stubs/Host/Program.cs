// The start: does the engine's part of starting the game. Unity would load the first scene, BootFrontEnd,
// and run frames; scenes are not part of the project, so Scenes registers with the engine stand-in the
// objects of each scene this flow loads. The game's own code does the rest.
using System;
using UnityEngine;

public static class Program
{
    /// <summary>Host [frames]: boots the game and runs that many frames (default 900), or until it quits.</summary>
    public static int Main(string[] args)
    {
        int frames = 900;
        if (args.Length > 0 && !int.TryParse(args[0], out frames))
        {
            Console.Error.WriteLine("usage: Host [frames]");
            return 1;
        }

        R2Server server = new R2Server();
        server.Start(0);
        try
        {
            Scenes.Register(server.Url);
            Application.LoadLevel("BootFrontEnd");
            Engine.Run(frames);
            Console.WriteLine("Ran " + Time.frameCount + " frames; flow state " + FlowController.Instance().GetState());
        }
        finally
        {
            server.Stop();
        }
        return Engine.ExceptionCount == 0 ? 0 : 1;
    }
}
