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

    /// <summary>Starts the host's player on fresh folders: a temporary persistent data folder, and a copy of
    /// StreamingAssets whose server settings point at the given loopback port.</summary>
    public static class PlayerFixture
    {
        public static Player Start(TextWriter output, int serverPort)
        {
            var root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            var assets = Path.Combine(root, "StreamingAssets");
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "StreamingAssets"), assets);
            ServerSettings.PointAt(assets, serverPort);
            Environment.SetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH", assets);
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", Path.Combine(root, "persistent"));
            UnityEngine.EngineHost.Reset();
            // The frame loop runs the game's continuations itself, not xunit's context.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            var player = new Player(output);
            player.Start();
            return player;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
