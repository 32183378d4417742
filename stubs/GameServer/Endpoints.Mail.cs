// Stands in for the game's REST server: the signed-in rider's mailbox (api/mailbox, a page of mails newest
// first; api/mailbox/count; api/mailbox/{mailId}, one mail; PUT api/mailbox/{id}, read it, or with readOnly
// false also receive its points, credited once) and friends (api/friend, the friend list; api/friend/request,
// the requests the rider sent, and POST to send one, which mails the rider asked; api/friend/invite, the
// requests the rider received; PUT api/friend/agree and disagree answer the invite of the rider `receivedId`),
// and the player search (api/players?keyword=, riders whose nickname or username holds the keyword). The data:
// mails (the client's Mail per rider), friendRequests ({id, userId: sender, receivedId, status: 0 pending,
// 1 agreed, 2 refused, mailId, createdDate}) and friendships ({userId, friendId}, either way round).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapMail(IEndpointRouteBuilder app, Store store)
        {
            // A bare array of the client's Mail, newest first: `skip` mails passed over, then at most `take`.
            app.MapGet("/api/mailbox", (HttpRequest request, int? take, int? skip) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var mails = MailsOf(store, rider)
                    .OrderByDescending(m => DateTimeOffset.Parse((string)m["emailDate"], CultureInfo.InvariantCulture))
                    .ThenByDescending(m => (int)m["id"])
                    .Skip(Math.Max(0, skip ?? 0))
                    .Take(Math.Max(0, take ?? int.MaxValue))
                    .Select(m => m.DeepClone());
                return Json(new JsonArray(mails.ToArray()));
            });

            // The bare number of the rider's mails, read or not.
            app.MapGet("/api/mailbox/count", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                return rider == null ? Unauthorized() : Json(JsonValue.Create(MailsOf(store, rider).Count()));
            });

            // One of the rider's mails by its mailId (a friend invite's mail), as the client's inviteInfo.
            app.MapGet("/api/mailbox/{mailId:int}", (HttpRequest request, int mailId) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var mail = MailsOf(store, rider).FirstOrDefault(m => (int)m["mailId"] == mailId);
                return mail == null ? Error(404, "Not Found") : Json(mail.DeepClone());
            });

            // Marks the mail read; with readOnly false its points, if any are still unreceived, go to the rider once.
            app.MapPut("/api/mailbox/{id:int}", async (HttpRequest request, int id) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var body = await Body(request);
                var mail = MailsOf(store, rider).FirstOrDefault(m => (int)m["id"] == id);
                if (body == null || mail == null) return Error(404, "Not Found");
                mail["status"] = 1;
                if (body["readOnly"]?.GetValue<bool>() == false && (int)mail["point"] == 1 && (int)mail["pointReceiptStatus"] == 0)
                {
                    rider["point"] = (int)NumberOf(rider["point"]) + (int)NumberOf(mail["pointNumber"]);
                    mail["pointReceiptStatus"] = 1;
                }
                return Json(new JsonObject());
            });

            // A bare array of the client's UserInfo: the riders whose nickname or username holds the keyword.
            app.MapGet("/api/players", (HttpRequest request, string keyword) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var found = store.List("riders").OfType<JsonObject>()
                    .Where(r => !string.IsNullOrEmpty(keyword) && new[] { "nickname", "username" }
                        .Any(key => ((string)r[key] ?? "").Contains(keyword, StringComparison.OrdinalIgnoreCase)))
                    .Select(r => (JsonNode)Profile(r));
                return Json(new JsonArray(found.ToArray()));
            });
        }

        static void MapFriend(IEndpointRouteBuilder app, Store store)
        {
            // A bare array of the client's friend: the other rider of each friendship, with its garage.
            app.MapGet("/api/friend", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var id = (int)rider["userId"];
                var friends = store.List("friendships").OfType<JsonObject>()
                    .Select(f => (int)f["userId"] == id ? (int?)f["friendId"] : (int)f["friendId"] == id ? (int?)f["userId"] : null)
                    .Where(other => other != null)
                    .Select(other => store.Rider(other.Value))
                    .Where(other => other != null)
                    .Select(other => (JsonNode)RequestUser(other, asFriend: true));
                return Json(new JsonArray(friends.ToArray()));
            });

            // A bare array of the client's friendRequestInfo: what the rider sent, each with the rider asked.
            app.MapGet("/api/friend/request", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                return rider == null ? Unauthorized() : Json(FriendRequests(store, "userId", (int)rider["userId"], "receivedId"));
            });

            // A bare array of the client's friendInviteInfo: what the rider received, each with the rider asking.
            app.MapGet("/api/friend/invite", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                return rider == null ? Unauthorized() : Json(FriendRequests(store, "receivedId", (int)rider["userId"], "userId"));
            });

            // Sends a request to the rider `receivedId` (once while it is pending) with a mail in that rider's mailbox.
            app.MapPost("/api/friend/request", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var body = await Body(request);
                var other = body?["receivedId"] == null ? null : store.Rider((int)body["receivedId"]);
                if (other == null) return Error(404, "Not Found");
                var requests = store.List("friendRequests");
                if (PendingRequest(store, (int)rider["userId"], (int)other["userId"]) == null)
                {
                    var mails = store.List("mails");
                    var mailId = mails.OfType<JsonObject>().Select(m => Math.Max((int)m["id"], (int)m["mailId"])).DefaultIfEmpty(0).Max() + 1;
                    var now = DateTimeOffset.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
                    mails.Add(new JsonObject
                    {
                        ["id"] = mailId, ["userId"] = other["userId"]?.DeepClone(), ["mailId"] = mailId,
                        ["senderName"] = rider["nickname"]?.DeepClone(), ["senderIconId"] = rider["iconId"]?.DeepClone(),
                        ["title"] = "フレンド申請", ["content"] = rider["nickname"] + "さんからフレンド申請が届きました。",
                        ["status"] = 0, ["emailDate"] = now, ["point"] = 0, ["pointNumber"] = 0, ["pointReceiptStatus"] = 0,
                    });
                    requests.Add(new JsonObject
                    {
                        ["id"] = requests.OfType<JsonObject>().Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1,
                        ["userId"] = rider["userId"]?.DeepClone(), ["receivedId"] = other["userId"]?.DeepClone(),
                        ["status"] = 0, ["mailId"] = mailId, ["createdDate"] = now,
                    });
                }
                return Json(new JsonObject());
            });

            // Answers the pending invite from the rider `receivedId`: agreeing makes the two friends.
            foreach (var (path, status) in new[] { ("agree", 1), ("disagree", 2) })
                app.MapPut("/api/friend/" + path, async (HttpRequest request) =>
                {
                    var rider = store.RiderOf(request);
                    if (rider == null) return Unauthorized();
                    var body = await Body(request);
                    var invite = body?["receivedId"] == null ? null : PendingRequest(store, (int)body["receivedId"], (int)rider["userId"]);
                    if (invite == null) return Error(404, "Not Found");
                    invite["status"] = status;
                    if (status == 1)
                        store.List("friendships").Add(new JsonObject { ["userId"] = invite["userId"]?.DeepClone(), ["friendId"] = rider["userId"]?.DeepClone() });
                    return Json(new JsonObject());
                });
        }

        static JsonObject PendingRequest(Store store, int from, int to) =>
            store.List("friendRequests").OfType<JsonObject>()
                .FirstOrDefault(r => (int)r["userId"] == from && (int)r["receivedId"] == to && (int)r["status"] == 0);

        static IEnumerable<JsonObject> MailsOf(Store store, JsonObject rider) =>
            store.List("mails").OfType<JsonObject>().Where(m => (int)m["userId"] == (int)rider["userId"]);

        /// <summary>The friend requests whose `side` is the rider, each with the rider on the `other` side as `user`.</summary>
        static JsonArray FriendRequests(Store store, string side, int riderId, string other)
        {
            var answer = new JsonArray();
            foreach (var entry in store.List("friendRequests").OfType<JsonObject>().Where(r => (int)r[side] == riderId))
            {
                var item = entry.DeepClone().AsObject();
                var user = store.Rider((int)entry[other]);
                item["user"] = user == null ? null : RequestUser(user);
                answer.Add(item);
            }
            return answer;
        }

        /// <summary>
        /// A rider as the client's userInfo (friend requests) reads it, or its friend (the friend list) with the
        /// birthday key spelled birthdday, the introduction and the profile's garage.
        /// </summary>
        static JsonObject RequestUser(JsonObject rider, bool asFriend = false)
        {
            var user = new JsonObject
            {
                ["userId"] = rider["userId"]?.DeepClone(),
                ["nickname"] = rider["nickname"]?.DeepClone(),
                ["iconId"] = rider["iconId"]?.DeepClone(),
                ["gender"] = rider["gender"]?.DeepClone(),
                [asFriend ? "birthdday" : "birthday"] = rider["birthDay"]?.DeepClone(),
                ["nationalityId"] = rider["nationalityId"]?.DeepClone(),
                ["height"] = rider["height"]?.DeepClone(),
                ["weight"] = rider["weight"]?.DeepClone(),
                ["rankId"] = rider["rankId"]?.DeepClone(),
                ["teamId"] = rider["teamId"]?.DeepClone() ?? 0,
            };
            if (asFriend)
            {
                user["introduction"] = rider["introduction"]?.DeepClone();
                user["garage"] = Profile(rider)["garage"]?.DeepClone();
            }
            return user;
        }
    }
}
