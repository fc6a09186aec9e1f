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
            Frames.Run(frames, null);
            Console.WriteLine("Ran " + Time.frameCount + " frames; flow state " + FlowController.Instance().GetState());
            TitleScreen15 title = UnityEngine.Object.FindObjectOfType(typeof(TitleScreen15)) as TitleScreen15;
            R2TimeSync timeSync = R2TimeSync.Instance();
            Console.WriteLine("Title screen: " + (title != null ? "shown" : "absent")
                + "; tap to start: " + (title != null && title.m_tapToStart.activeInHierarchy
                    ? "shown (\"" + title.m_tapToStart.GetComponentInChildren<UILabel>().text + "\")" : "hidden")
                + "; server time: " + (timeSync != null && timeSync.HasSynced() ? "synced with " + server.Url : "not synced")
                + "; exceptions: " + Engine.ExceptionCount);
        }
        finally
        {
            server.Stop();
        }
        return Engine.ExceptionCount == 0 ? 0 : 1;
    }
}
