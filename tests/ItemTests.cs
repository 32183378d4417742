using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Colyseus;
using Colyseus.Server;
using Host;
using jp.co.galvivio.Application.RoomManagement;
using Player = Host.Player;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Race items (mode 3, race 6 with items): the choice before the start (ChooseItemScreen), the ride's item
    /// button (ItemSkillController → api/players/use-item → the skill) and the room's hand-on of a rival's item as a Hit
    /// (GameRoomHandler.Items). rider1 owns item 1 (Boost) ×2.</summary>
    [Collection("player")]
    public class ItemTests
    {
        [Fact]
        public void TheChosenItemIsUsedInTheRaceAndARivalsSlowDownSlowsTheRider()
        {
            using var server = ServerFixture.Start();
            Rider(server)["items"].AsArray().Add(new JsonObject { ["id"] = 2, ["quantity"] = 1 });
            var player = AtRace(server);
            // The owned items are listed; an empty slot's click changes nothing; a row fills the first free slot.
            Assert.True(player.WaitUntil(() => player.Show().Contains("ChooseSkillItem(Clone)/nameText \"ブースト\"") && player.Show().Contains("ChooseSkillItem(Clone)/nameText \"シールド\""), 15f), player.Show());
            player.Execute("click slot2/unselectButton");
            player.Execute("click ChooseSkillItem(Clone)/btnClick#1");
            Assert.True(player.WaitUntil(() => player.Show().Contains("slot1/amountText \"2\"")), player.Show());
            Assert.DoesNotContain("slot2/amountText \"", player.Show());
            player.Execute("click ChooseSkillItem(Clone)/btnClick#2");
            player.Execute("click chooseItemScreen/btnClose");
            Assert.Equal(new[] { 1, 2 }, RuntimeData.itemSelected);
            Assert.True(player.WaitUntil(() => player.Show().Contains("itemSkill1/m_amount \"2\"")), player.Show());
            Start(player);

            // The boost: one taken from the stock, the sent speed up by its value.
            GameController.playerStats.Speed = 20;
            player.Execute("click itemSkill1/m_activeButton");
            Assert.True(player.WaitUntil(() => player.Show().Contains("itemSkill1/m_amount \"1\"")), player.Show());
            Assert.Equal(1, (int)Rider(server)["items"][0]["quantity"]);
            Assert.True(player.WaitUntil(() => Local().speed == 24f), $"{Local().speed}");

            // A rival behind uses a slow-down: the room hands it to the rider ahead, who is slowed when the boost ends.
            var rival = new ColyseusClient(RoomManager.Endpoint).Join<GameRoomState>("RACE_6",
                new Dictionary<string, object> { ["name"] = "ライダー3", ["userId"] = 3, ["clientType"] = "PLAYER" }).Result;
            Assert.True(player.WaitUntil(() => rival.State.players.Count == 2));
            rival.Send("item", JsonUtility.ToJson(new ItemSkillData { id = 3, userId = 3, rank = 2, sessionId = rival.SessionId }));
            Assert.True(player.WaitUntil(() => Local().speed == 16f, 10f), $"{Local().speed}");

            // A rival's block view turns the rider's post-process volume on for its time; under the rider's shield
            // another is not taken.
            var volume = Object.FindObjectOfType<UnityEngine.Rendering.PostProcessing.PostProcessVolume>();
            rival.Send("item", JsonUtility.ToJson(new ItemSkillData { id = 5, userId = 3, rank = 2, sessionId = rival.SessionId }));
            Assert.True(player.WaitUntil(() => volume.enabled, 10f));
            player.Execute("click itemSkill2/m_activeButton");
            Assert.True(player.WaitUntil(() => !volume.enabled, 10f));
            rival.Send("item", JsonUtility.ToJson(new ItemSkillData { id = 5, userId = 3, rank = 2, sessionId = rival.SessionId }));
            player.Execute("wait 1");
            Assert.False(volume.enabled);
        }

        [Fact]
        public void WithNoneLeftTheServerRefusesTheUse()
        {
            using var server = ServerFixture.Start();
            Rider(server)["items"][0]["quantity"] = 1;
            var player = AtRace(server);
            Assert.True(player.WaitUntil(() => player.Show().Contains("ChooseSkillItem(Clone)/nameText \"ブースト\""), 15f), player.Show());
            player.Execute("click ChooseSkillItem(Clone)/btnClick");
            player.Execute("click chooseItemScreen/btnClose");
            Start(player);
            // Another device of the rider used the last one: the server refuses, the stock shown stays.
            Rider(server)["items"][0]["quantity"] = 0;
            player.Execute("click itemSkill1/m_activeButton");
            player.Execute("wait 1");
            Assert.Contains("itemSkill1/m_amount \"1\"", player.Show());
            Assert.Equal(0, (int)Rider(server)["items"][0]["quantity"]);
        }

        /// <summary>The race's start time is reached: the room's waiting time (sent here as the room would once the start
        /// is past) starts the live countdown, which keeps the chosen items and starts the ride.</summary>
        static void Start(Player player)
        {
            RoomServer.Rooms.Single(r => r.RoomName == "RACE_6").Broadcast("WAITING_TIME", 0f);
            Assert.True(player.WaitUntil(() => PlayerManager.Instance.GetPlayerController(RoomManager.Instance.GameRoom.GetSessionId()) != null, 15f), player.Show());
        }

        static JsonObject Rider(GameServer.Server server) =>
            server.Store.List("riders").OfType<JsonObject>().First(r => (string)r["email"] == "rider1@example.com");

        static jp.co.galvivio.Application.RoomManagement.Player Local() =>
            PlayerManager.Instance.GetPlayerController(RoomManager.Instance.GameRoom.GetSessionId()).Player;

        /// <summary>rider1, registered for race 6 which opens a minute from now, joins it from the opening notice's demo
        /// button (the race map screen read the registered races first) into GameScene.</summary>
        static Player AtRace(GameServer.Server server)
        {
            // Only the race: rider1's seeded event, two minutes ahead, would take the join buttons.
            server.Store.List("reservations").Clear();
            server.Store.List("reservations").Add(new JsonObject { ["courseId"] = 6, ["userId"] = 1 });
            var race = server.Store.List("courses").OfType<JsonObject>().Single(c => (int)c["id"] == 6);
            race["startInSeconds"] = 60.0;
            // The seeded race has no video of its own: the training course's stream stands in.
            race["streamVideo"] = "videos/7.mp4";
            RuntimeData.registeredRaces = null;
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnRace");
            Assert.True(player.WaitUntil(() => RuntimeData.registeredRaces != null && RoomManager.Instance.WorldRoom.IsJoined), player.Show());
            HomeNoticeTests.Notify("RACE_OPEN", JsonUtility.ToJson(RuntimeData.registeredRaces.Single(r => r.id == 6)));
            Assert.True(player.WaitUntil(() => player.Show().Contains("joinButtons/btnDemo [button]") && RuntimeData.courseInfo?.ID == "6"), player.Show());
            player.Execute("click joinButtons/btnDemo");
            Assert.True(player.WaitUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameScene", 10f), player.Show());
            Assert.Equal(3, RoomManager.mode);
            return player;
        }
    }
}
