// The Player: plays the engine's part for the game's scripts and reads a person's commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Player
{
    public static class Program
    {
        const string Usage = "usage: Player.exe --data DIR [--offline] [--screen WIDTHxHEIGHT]";

        public static int Main(string[] args)
        {
            string data = null;
            bool offline = false;
            UnityEngine.Vector2? screen = null;
            for (int i = 0; i < args.Length; i++)
            {
                // Options are read in order; an unknown option, or one that lacks its value,
                // prints the usage and exits with 2.
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--offline") offline = true;
                else if (args[i] == "--screen" && i + 1 < args.Length)
                {
                    var size = args[++i].Split('x');
                    // Expects WIDTHxHEIGHT such as 1280x720; a size without "x" or with a
                    // non-number throws.
                    screen = new UnityEngine.Vector2(int.Parse(size[0]), int.Parse(size[1]));
                }
                else { Console.Error.WriteLine(Usage); return 2; }
            }
            if (data == null) { Console.Error.WriteLine(Usage); return 2; }

            var player = new Host(data, offline, Console.Out, realTime: true, screen);
            var lines = new BlockingCollection<string>();
            // A background reader thread queues each line and, at the end of input, a final quit,
            // so piping a file of commands ends the game cleanly.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

            // Only this thread touches the Host: it runs one queued command when one is waiting
            // and otherwise one frame, so commands and frames never overlap.
            while (!player.HasQuit)
            {
                if (lines.TryTake(out var line))
                {
                    var answer = player.Command(line);
                    if (answer.Length > 0) Console.Write(answer);
                }
                else player.Frame();
            }
            return 0;
        }
    }
}
