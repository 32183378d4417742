using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Host;
using Xunit;

namespace Tests
{
    [CollectionDefinition("player", DisableParallelization = true)]
    public class PlayerCollection { }

    /// <summary>Starts the host's player on a fresh persistent data folder, with the game's server settings
    /// pointing at a loopback port of this test run (the settings are read once a process).</summary>
    public static class PlayerFixture
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        public static readonly int ServerPort = PointSettingsAtFreePort();

        public static Player Start(TextWriter output)
        {
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", Path.Combine(Root, Guid.NewGuid().ToString("N")));
            return Launch(output);
        }

        /// <summary>Quits the player and launches the program again on the same persistent data.</summary>
        public static Player Relaunch(Player player)
        {
            player.Stop();
            return Launch(new StringWriter());
        }

        static Player Launch(TextWriter output)
        {
            // Also makes this thread the main thread: the frame loop runs the game's continuations, not xunit.
            UnityEngine.EngineHost.Reset();
            Colyseus.Server.RoomServer.Reset();
            // The program builds one ErrorResolver, which stays subscribed; so does one per earlier start here.
            typeof(Networking.RequestBase).GetField("OnServerError", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .SetValue(null, null);
            // UniRx's dispatcher of an earlier start is gone (or quitting): it starts no coroutine, so a new one is made.
            foreach (var field in new[] { "isQuitting", "initialized" })
                typeof(UniRx.MainThreadDispatcher).GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(null, false);
            var player = new Player(output);
            player.Start();
            return player;
        }

        static int PointSettingsAtFreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Directory.CreateDirectory(Root);
            var shipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "api_config.json"));
            var settings = Path.Combine(Root, "api_config.json");
            File.WriteAllText(settings, shipped.Replace("127.0.0.1:5080", "127.0.0.1:" + port));
            Environment.SetEnvironmentVariable("GAME_API_CONFIG", settings);
            return port;
        }
    }
}
