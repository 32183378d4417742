// Stands in for the game's REST server: the reads of the signed-in rider's mailbox (api/mailbox, a page of
// mails newest first; api/mailbox/count) and friends (api/friend, the friend list; api/friend/request, the
// requests the rider sent; api/friend/invite, the requests the rider received), as the home shell makes them
// when it starts. The data: mails (the client's Mail per rider), friendRequests ({id, userId: sender,
// receivedId, status: 0 pending, mailId, createdDate}) and friendships ({userId, friendId}, either way round).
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
                    .Select(m => (JsonNode)m.DeepClone());
                return Json(new JsonArray(mails.ToArray()));
            });

            // The bare number of the rider's mails, read or not.
            app.MapGet("/api/mailbox/count", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                return rider == null ? Unauthorized() : Json(JsonValue.Create(MailsOf(store, rider).Count()));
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
                    .Select(other => RiderById(store, other.Value))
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
        }

        static IEnumerable<JsonObject> MailsOf(Store store, JsonObject rider) =>
            store.List("mails").OfType<JsonObject>().Where(m => (int)m["userId"] == (int)rider["userId"]);

        static JsonObject RiderById(Store store, int id) =>
            store.List("riders").OfType<JsonObject>().FirstOrDefault(r => (int)r["userId"] == id);

        /// <summary>The friend requests whose `side` is the rider, each with the rider on the `other` side as `user`.</summary>
        static JsonArray FriendRequests(Store store, string side, int riderId, string other)
        {
            var answer = new JsonArray();
            foreach (var entry in store.List("friendRequests").OfType<JsonObject>().Where(r => (int)r[side] == riderId))
            {
                var item = entry.DeepClone().AsObject();
                var user = RiderById(store, (int)entry[other]);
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
