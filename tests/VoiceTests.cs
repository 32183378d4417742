using System;
using System.Collections.Generic;
using System.Linq;
using Colyseus;
using Colyseus.Server;
using jp.co.galvivio.Application.RoomManagement;
using UnityEngine;
using VoiceRoom.Schemas;
using Xunit;

namespace Tests
{
    /// <summary>Voice chat in a share ride with voice on (mode 6): the game controller joins the ride's voice room, the
    /// voice-call prefab publishes the rider and subscribes to each other publisher
    /// until it goes (VoiceRoomHandler).</summary>
    [Collection("player")]
    public class VoiceTests
    {
        [Fact]
        public void TwoRidersOfAShareRideHearEachOtherUntilOneLeaves()
        {
            using var server = ServerFixture.Start();
            // rider2, the host of ride 1 (voice on), enters its lobby from the share-ride screen and is ready at its start.
            var player = ShareLobbyTests.ReadyAtTheStart();
            Assert.True(player.WaitUntil(() => Voice()?.Clients.Count == 1, 15f), player.Show());
            var session = Voice().Clients[0].SessionId;
            // The ride's host (the one rider left unmuted) is the room's.
            Assert.Equal(2, RoomManager.Instance.GameRoom.HostId);

            // A second rider of the ride publishes: the first subscribes to it and is announced to it.
            var heard = new List<string>();
            var rival = new ColyseusClient(RoomManager.Endpoint).Join<VoiceRoomState>("VOICE_Room-1",
                new Dictionary<string, object> { ["userId"] = 1, ["name"] = "ライダー1", ["roomName"] = "Room-1" }).Result;
            rival.OnMessage<Newtonsoft.Json.Linq.JObject>("NEW_PUBLISHER", m => heard.Add((string)m["publisherId"]));
            rival.Send("publish", new Dictionary<string, object> { ["peerId"] = rival.SessionId, ["data"] = "ライダー1" });
            Assert.True(player.WaitUntil(() => Voice().Subscriptions[session].Contains(rival.SessionId) && heard.Contains(session)), player.Show());

            // The second rider leaves: its publisher goes and the first unsubscribes.
            rival.Leave().Wait();
            Assert.True(player.WaitUntil(() => Voice().Subscriptions[session].Count == 0), player.Show());
        }

        static VoiceRoomHandler Voice() => RoomServer.Rooms.OfType<VoiceRoomHandler>().SingleOrDefault(r => r.RoomName == "VOICE_Room-1");
    }
}
