namespace Tests
{
    /// <summary>The stand-in game server, in this process, on the port the player's settings name.</summary>
    public static class ServerFixture
    {
        /// <summary>Starts it seeded from its data.json; the test disposes it (and may change its Store first).</summary>
        public static GameServer.Server Start() => GameServer.Server.Start(PlayerFixture.ServerPort);
    }
}
