// Starts the game's server stand-in: dotnet run --project stubs/GameServer -- --port N [--hash H] [--state FILE]
using System;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 9001;
            string hash = "";
            string state = GameServer.DefaultStateFile;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--hash") hash = args[i + 1];
                if (args[i] == "--state") state = args[i + 1];
            }

            using var server = new GameServer(port, hash) { StateFile = state };
            server.Start();
            Console.WriteLine("Game server stand-in listening on " + server.Url);
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
            return 0;
        }
    }
}
