// Stands in for the game's REST server: share rides (the list, one ride, create, edit, delete), their booked riders
// (the list, join, leave), the free-ride courses a ride is made on, and the voice chat domain's room of a new ride.
using System;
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
        const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

        static void MapShareRide(IEndpointRouteBuilder app, Store store)
        {
            // The seeded rides start and finish at offsets from the server's start; each rider's profile carries how
            // many rides it hosts and has booked (hostCount, registedCount), as UserInfo reads them.
            var now = DateTime.UtcNow;
            foreach (var ride in store.List("shareRides").OfType<JsonObject>())
                foreach (var (offset, date) in new[] { ("startInSeconds", "startAt"), ("finishInSeconds", "finishAt") })
                {
                    if (ride[offset] == null) continue;
                    ride[date] = now.AddSeconds((double)ride[offset]).ToString(DateFormat, CultureInfo.InvariantCulture);
                    ride.Remove(offset);
                }
            foreach (var rider in store.List("riders").OfType<JsonObject>()) Count(store, (int)rider["userId"]);

            // The open rides (status), those the rider hosts or booked (userId), by start (order asc|desc), the first `take`.
            app.MapGet("/api/share-rides", (HttpRequest request, int? take, int? status, int? userId, string order) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var rides = store.List("shareRides").OfType<JsonObject>()
                    .Where(r => status == null || (int)r["status"] == status)
                    .Where(r => userId == null || (int)r["hostId"] == userId || Booked(r, userId.Value) != null);
                rides = order == "desc"
                    ? rides.OrderByDescending(r => (string)r["startAt"], StringComparer.Ordinal)
                    : rides.OrderBy(r => (string)r["startAt"], StringComparer.Ordinal);
                return Json(new JsonArray(rides.Take(take ?? int.MaxValue).Select(r => (JsonNode)RideAnswer(request, store, r)).ToArray()));
            });

            app.MapGet("/api/share-rides/{id:int}", (HttpRequest request, int id) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var ride = Ride(store, id);
                return ride == null ? Error(404, "Share ride not found") : Json(RideAnswer(request, store, ride));
            });

            // A host's new ride (403 for a rider who is no host or already hosts one), the host booked on it.
            app.MapPost("/api/share-rides", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var body = await Body(request);
                if (body == null || CourseIdOf(body) is not int courseId || Course(store, courseId) == null) return Error(400, "Bad Request");
                if (rider["isHost"]?.GetValue<bool>() != true) return Error(403, "ホストではありません。");
                if ((int)rider["hostCount"] >= 1) return Error(403, "シェアライドはすでに作成されています。");
                var rides = store.List("shareRides");
                var id = rides.OfType<JsonObject>().Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1;
                var ride = new JsonObject
                {
                    ["id"] = id, ["status"] = 0, ["courseId"] = courseId, ["hostId"] = rider["userId"]?.DeepClone(),
                    ["players"] = new JsonArray(new JsonObject { ["playerId"] = rider["userId"]?.DeepClone(), ["registerAt"] = DateTime.UtcNow.ToString(DateFormat, CultureInfo.InvariantCulture) }),
                };
                var error = SetRide(store, ride, body);
                if (error != null) return error;
                rides.Add(ride);
                Count(store, (int)rider["userId"]);
                return Json(new JsonObject { ["id"] = id }, 201);
            });

            // The host edits its ride's fields; others are refused.
            app.MapPut("/api/share-rides/{id:int}", async (HttpRequest request, int id) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var ride = Ride(store, id);
                if (ride == null) return Error(404, "Share ride not found");
                if ((int)ride["hostId"] != (int)rider["userId"]) return Error(403, "ホストのみ編集できます。");
                var body = await Body(request);
                if (body == null) return Error(400, "Bad Request");
                return SetRide(store, ride, body) ?? Json(RideAnswer(request, store, ride));
            });

            app.MapDelete("/api/share-rides/{id:int}", (HttpRequest request, int id) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var ride = Ride(store, id);
                if (ride == null) return Error(404, "Share ride not found");
                if ((int)ride["hostId"] != (int)rider["userId"]) return Error(403, "ホストのみ削除できます。");
                store.List("shareRides").Remove(ride);
                foreach (var player in ride["players"].AsArray().OfType<JsonObject>()) Count(store, (int)player["playerId"]);
                return Json(new JsonObject { ["id"] = id });
            });

            // The booked riders, first booked first, as PlayerInfo reads them.
            app.MapGet("/api/share-ride/{id:int}/players", (HttpRequest request, int id) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var ride = Ride(store, id);
                if (ride == null) return Error(404, "Share ride not found");
                var players = new JsonArray();
                var n = 0;
                foreach (var player in ride["players"].AsArray().OfType<JsonObject>().OrderBy(p => (string)p["registerAt"], StringComparer.Ordinal))
                {
                    var rider = store.Rider((int)player["playerId"]);
                    players.Add(new JsonObject
                    {
                        ["id"] = ++n, ["shareRideId"] = id, ["playerId"] = player["playerId"]?.DeepClone(),
                        ["registerAt"] = player["registerAt"]?.DeepClone(), ["isCanceled"] = false,
                        ["nickname"] = rider?["nickname"]?.DeepClone(), ["iconId"] = rider?["iconId"]?.DeepClone(),
                        ["iconUrl"] = rider?["iconUrl"]?.DeepClone(), ["gender"] = rider?["gender"]?.DeepClone(),
                        ["rankId"] = rider?["rankId"]?.DeepClone(), ["nationalityId"] = rider?["nationalityId"]?.DeepClone(),
                    });
                }
                return Json(players);
            });

            // Books the rider: 403 when the ride is full, already booked, or the rider holds three bookings.
            app.MapPost("/api/share-ride/{id:int}/players/join", (HttpRequest request, int id) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var ride = Ride(store, id);
                if (ride == null) return Error(404, "Share ride not found");
                var userId = (int)rider["userId"];
                var players = ride["players"].AsArray();
                if (Booked(ride, userId) != null) return Error(403, "すでに予約しています。");
                if (players.Count >= (int)ride["maxPlayer"]) return Error(403, "参加人数が上限に達しています。");
                if ((int)rider["registedCount"] >= 3) return Error(403, "予約は3件までです。");
                players.Add(new JsonObject { ["playerId"] = userId, ["registerAt"] = DateTime.UtcNow.ToString(DateFormat, CultureInfo.InvariantCulture) });
                Count(store, userId);
                return Json(new JsonObject { ["shareRideId"] = id, ["playerId"] = userId }, 201);
            });

            app.MapPost("/api/share-ride/{id:int}/players/leave", (HttpRequest request, int id) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var ride = Ride(store, id);
                if (ride == null) return Error(404, "Share ride not found");
                var userId = (int)rider["userId"];
                var booking = Booked(ride, userId);
                if (booking == null || (int)ride["hostId"] == userId) return Error(403, "予約していません。");
                ride["players"].AsArray().Remove(booking);
                Count(store, userId);
                return Json(new JsonObject { ["shareRideId"] = id, ["playerId"] = userId }, 201);
            });

            // The voice chat domain's room for a new ride (this server stands in for it too): the room, empty.
            app.MapPost("/rooms", async (HttpRequest request) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var body = await Body(request);
                if (body?["id"] == null) return Error(400, "Bad Request");
                return Json(new JsonObject { ["message"] = "created", ["data"] = new JsonArray(new JsonObject
                    { ["clients"] = 0, ["maxClients"] = body["visitorNumber"]?.DeepClone(), ["name"] = "voice", ["roomId"] = "SHARE_RIDE_" + body["id"] }) }, 201);
            });

            // The free-ride courses (type 0).
            app.MapGet("/api/course/freeride", (HttpRequest request) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                return Json(new JsonArray(store.List("courses").OfType<JsonObject>().Where(c => (int)c["type"] == 0)
                    .Select(c => (JsonNode)CourseAnswer(request, c)).ToArray()));
            });
        }

        static JsonObject Ride(Store store, int id) =>
            store.List("shareRides").OfType<JsonObject>().FirstOrDefault(r => (int)r["id"] == id);

        static JsonObject Booked(JsonObject ride, int userId) =>
            ride["players"].AsArray().OfType<JsonObject>().FirstOrDefault(p => (int)p["playerId"] == userId);

        /// <summary>The rider's hostCount and registedCount (rides booked that it does not host).</summary>
        static void Count(Store store, int userId)
        {
            var rider = store.Rider(userId);
            if (rider == null) return;
            var rides = store.List("shareRides").OfType<JsonObject>().ToList();
            rider["hostCount"] = rides.Count(r => (int)r["hostId"] == userId);
            rider["registedCount"] = rides.Count(r => (int)r["hostId"] != userId && Booked(r, userId) != null);
        }

        /// <summary>Copies the body's fields onto the ride; 400 for an empty text, a start not in the server's format,
        /// or riders outside 2 ≤ max ≤ 99, 1 ≤ min ≤ max.</summary>
        static IResult SetRide(Store store, JsonObject ride, JsonObject body)
        {
            foreach (var key in new[] { "title", "description", "thumbnailUrl", "startAt", "maxPlayer", "minPlayer", "isActiveVoiceChat" })
                if (body[key] == null && ride[key] == null) return Error(400, "Bad Request");
            string Text(string key) => (string)(body[key] ?? ride[key]);
            int Number(string key) => (int)(body[key] ?? ride[key]);
            if (new[] { "title", "description", "thumbnailUrl" }.Any(k => string.IsNullOrEmpty(Text(k)))) return Error(400, "Bad Request");
            if (!DateTime.TryParseExact(Text("startAt"), DateFormat, CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var start)) return Error(400, "Bad Request");
            var max = Number("maxPlayer");
            var min = Number("minPlayer");
            if (max < 2 || max > 99 || min < 1 || min > max) return Error(400, "Bad Request");
            foreach (var key in new[] { "title", "description", "thumbnailUrl", "startAt", "maxPlayer", "minPlayer", "isActiveVoiceChat" })
                if (body[key] != null) ride[key] = body[key].DeepClone();
            ride["finishAt"] = start.AddSeconds((double?)Course(store, (int)ride["courseId"])?["videoTime"] ?? 3600).ToString(DateFormat, CultureInfo.InvariantCulture);
            return null;
        }

        /// <summary>A ride as ShareRideCourse reads it: with its course.</summary>
        static JsonObject RideAnswer(HttpRequest request, Store store, JsonObject ride)
        {
            var answer = ride.DeepClone().AsObject();
            var course = Course(store, (int)ride["courseId"]);
            answer["course"] = course == null ? null : CourseAnswer(request, course);
            return answer;
        }
    }
}
