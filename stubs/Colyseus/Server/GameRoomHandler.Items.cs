// Stands in for the game's room server, its part for race items: a rider's "item" message (the client's
// ItemSkillData as JSON text: id, userId, rank, sessionId, action) that announces a use (action None) of an item
// whose skill targets the rival side (the master data's MasterItemSkill.Target, read from the shipped master files)
// is handed on, as a Hit, to the riders it targets by rank: the leader for SlowDown1st, else the first Condition
// riders ranked ahead of the user, nearest first. A Sync request goes to the rider it names. Watchers' mirroring of
// the riders' Hit/Active/Finish reports is not served here.
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Colyseus.Server
{
	public partial class GameRoomHandler
	{
		private const int ItemActionNone = 0, ItemActionHit = 2, ItemActionSync = 3;

		private void OnItem(RoomClient client, JToken payload)
		{
			var data = JObject.Parse((string)payload);
			var action = (int)data["action"];
			if (action == ItemActionSync)
			{
				Clients.FirstOrDefault(c => c.SessionId == (string)data["sessionId"])?.Send("item", data.ToString());
				return;
			}
			if (action != ItemActionNone) return;
			var item = Master("MasterItemContainer").FirstOrDefault(i => (int)i["Id"] == (int)data["id"]);
			var skill = item == null ? null : Master("MasterItemSkillContainer").FirstOrDefault(s => (int)s["Id"] == (int)item["ItemSkillId"]);
			if ((string)skill?["Target"] != "RivalSide") return;
			var rank = (int)data["rank"];
			var ranked = riders.Where(r => r.Key != client.SessionId).Select(r => (sessionId: r.Key, rank: (int)GetField(r.Value.Player, "rank")));
			var targets = (string)item["ItemType"] == "SlowDown1st"
				? ranked.Where(r => r.rank == 1)
				: ranked.Where(r => r.rank < rank).OrderByDescending(r => r.rank).Take((int)item["Condition"]);
			data["action"] = ItemActionHit;
			foreach (var target in targets.ToList())
				Clients.FirstOrDefault(c => c.SessionId == target.sessionId)?.Send("item", data.ToString());
		}

		private static JArray Master(string name) =>
			(JArray)JObject.Parse(File.ReadAllText(Path.Combine(UnityEngine.Application.streamingAssetsPath, "Addressables", "Master", name + ".json")))["DataList"];
	}
}
