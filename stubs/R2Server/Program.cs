// Stand-in for the game's own server (not part of the project): runs R2Server on its own, on 127.0.0.1.
using System;
using System.Threading;

public static class Program
{
    /// <summary>
    /// R2Server [port]: serves on the port given (a free one when none or 0 is given) until Ctrl+C.
    /// </summary>
    public static int Main(string[] args)
    {
        int port = 0;
        if (args.Length > 0 && !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: R2Server [port]");
            return 1;
        }

        R2Server server = new R2Server();
        server.Start(port);
        Console.WriteLine("R2Server listening at " + server.Url);

        ManualResetEvent stop = new ManualResetEvent(false);
        Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e)
        {
            e.Cancel = true;
            stop.Set();
        };
        stop.WaitOne();
        server.Stop();
        return 0;
    }
}
