// Stands in for the game's REST server: sign-up (api/email_check "mails" a code to a free address, api/verify-game
// checks it, api/avatar/free and api/bicycle/free list the free gear, api/register adds the rider).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        // The sent fields the rider keeps, under the names the profile reads: the client's key -> the rider's field.
        static readonly (string, string)[] RegisterFields =
        {
            ("email", "email"), ("password", "password"), ("nickname", "nickname"), ("gender", "gender"),
            ("birthday", "birthDay"), ("height", "height"), ("weight", "weight"), ("nationalityId", "nationalityId"),
            ("iconId", "iconId"), ("iconUrl", "iconUrl"), ("introduction", "introduction"), ("title", "title"),
            ("avatarId", "avatarId"), ("bicycleId", "bicycleId"), ("bicycleFrameChangeState", "bicycleFrameChangeState"),
            ("bicycleFrameColor", "bicycleFrameColor"), ("teamId", "teamId"),
        };

        static void MapRegister(IEndpointRouteBuilder app, Store store)
        {
            // A taken address answers the id of its rider, which the client reads as "exists"; a free one gets a
            // code and no id. (An error status would bring up the client's ErrorResolver popup, back to the title.)
            app.MapPost("/api/email_check", async (HttpRequest request) =>
            {
                var email = (string)(await Body(request))?["email"];
                if (string.IsNullOrEmpty(email)) return Error(400, "email should not be empty");
                var rider = store.RiderByEmail(email);
                if (rider != null) return Json(new JsonObject { ["id"] = rider["userId"].ToString() }, 201);
                store.MailCode(email);
                return Json(new JsonObject(), 201);
            });

            app.MapGet("/api/verify-game", (string token, string email) =>
                Json(new JsonObject { ["success"] = token != null && token == store.MailedCode(email) }));

            foreach (var (path, items) in new[] { ("avatar", "avatars"), ("bicycle", "bicycles") })
                app.MapGet("/api/" + path + "/free", (HttpRequest request) =>
                {
                    var all = WithAddresses(request, store.List(items), "iconUrl");
                    return Json(new JsonObject { ["items"] = new JsonArray(all.Where(i => (int)i["price"] == 0).Select(i => i.DeepClone()).ToArray()) });
                });

            // A new rider: the sent profile, the chosen free avatar and bicycle and the first free helmet owned and worn.
            app.MapPost("/api/register", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var email = (string)body?["email"];
                // Refusals answer 403, whose message the client reads.
                if (string.IsNullOrEmpty(email) || store.RiderByEmail(email) != null) return Error(403, "This email is already registered");
                if (((string)body["nickname"] ?? "").Length > 16) return Error(403, "nickname must be shorter than or equal to 16 characters");
                var riders = store.List("riders");
                var rider = new JsonObject
                {
                    ["userId"] = riders.OfType<JsonObject>().Select(r => (int)r["userId"]).DefaultIfEmpty(0).Max() + 1,
                    ["username"] = email, ["status"] = 1, ["rankId"] = 1, ["point"] = 0, ["pointRank"] = 0,
                    ["items"] = new JsonArray(),
                    ["totalDistance"] = 0, ["totalCalories"] = 0, ["totalTime"] = 0,
                    // The zeroed records every seeded rider has.
                    ["best"] = new JsonObject { ["powerMax"] = 0, ["speedMax"] = 0 },
                    ["total"] = new JsonObject(RecordPeriods.Select(period =>
                        KeyValuePair.Create(period, (JsonNode)new JsonObject { ["mileages"] = 0, ["calories"] = 0, ["time"] = 0 }))),
                    ["createdAt"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                };
                foreach (var (key, field) in RegisterFields)
                    rider[field] = body[key]?.DeepClone();
                rider["iconUrl"] ??= "";
                rider["avatars"] = new JsonArray(rider["avatarId"]?.DeepClone());
                rider["bicycles"] = new JsonArray(rider["bicycleId"]?.DeepClone());
                // The starting helmet, which no step chooses: the first free one.
                rider["helmetId"] = store.List("helmets").OfType<JsonObject>().Where(h => (int)h["price"] == 0).Select(h => (int)h["id"]).FirstOrDefault();
                rider["helmets"] = new JsonArray(rider["helmetId"].DeepClone());
                riders.Add(rider);
                return Json(new JsonObject { ["access_token"] = store.IssueToken(rider) }, 201);
            });
        }
    }
}
