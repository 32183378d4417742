// Stands in for the game's REST server: the program (`--port N`, default 5080; `--data FILE`, default data.json).
using System;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = 5080;
            string dataFile = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--data": dataFile = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: GameServer [--port N] [--data FILE]");
                        return 2;
                }
            }
            using var server = Server.Start(port, dataFile);
            Console.WriteLine("GameServer listening on " + server.Url + " (data: " + server.Store.DataFile + ")");
            // Ctrl+C or SIGTERM ends it.
            server.WaitForShutdown();
            return 0;
        }
    }
}
