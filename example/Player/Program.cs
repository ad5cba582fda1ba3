// The Player: plays the engine's part for the game's scripts and reads a person's commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            bool offline = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
                else if (args[i] == "--offline") offline = true;
                else { Console.Error.WriteLine("usage: Player.exe --data DIR [--offline]"); return 2; }
            }
            if (data == null) { Console.Error.WriteLine("usage: Player.exe --data DIR [--offline]"); return 2; }

            var player = new Host(data, offline, Console.Out, realTime: true);
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.Add("quit");
            }) { IsBackground = true }.Start();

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
