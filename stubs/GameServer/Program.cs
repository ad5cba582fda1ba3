// Stand-in for the game's server: command line that runs GameServer.Server until killed, stdin closes or "quit" is typed.
using System;
using System.IO;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0, appVersion = 1;
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": data = args[i + 1]; break;
                    case "--app-version": appVersion = int.Parse(args[i + 1]); break;
                    default: Console.Error.WriteLine("usage: GameServer.exe --port N [--data DIR] [--app-version V]"); return 2;
                }
            }
            if (args.Length % 2 != 0) { Console.Error.WriteLine("usage: GameServer.exe --port N [--data DIR] [--app-version V]"); return 2; }

            var server = new Server(data, port == 0 ? Server.FreePort() : port) { AppVersion = appVersion };
            server.Start();
            Console.WriteLine("GameServer listening on " + server.BaseUrl);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit") { }
            server.Stop();
            return 0;
        }
    }
}
