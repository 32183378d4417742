// Stands in for the game's REST server: the signed-in rider's profile (api/profile GET and PUT).
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        // What PUT api/profile may change: the client's key -> the rider's field.
        static readonly (string, string)[] ProfileFields =
        {
            ("iconId", "iconId"), ("iconUrl", "iconUrl"), ("nickname", "nickname"), ("title", "title"), ("gender", "gender"),
            ("birthday", "birthDay"), ("nationalityId", "nationalityId"), ("height", "height"), ("weight", "weight"),
            ("introduction", "introduction"),
        };

        static void MapUser(IEndpointRouteBuilder app, Store store)
        {
            app.MapGet("/api/profile", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                return rider == null ? Unauthorized() : Json(Profile(rider));
            });

            app.MapPut("/api/profile", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var body = await Body(request);
                if (body == null) return Error(400, "Bad Request");
                foreach (var (key, field) in ProfileFields)
                    if (body.ContainsKey(key)) rider[field] = body[key]?.DeepClone();
                return Json(Profile(rider));
            });
        }

        /// <summary>
        /// The rider as the client's UserInfo reads it: no password, and the worn and owned gear as its garage.
        /// No subscription unless a test gave the rider one.
        /// </summary>
        static JsonObject Profile(JsonObject rider)
        {
            var profile = rider.DeepClone().AsObject();
            profile.Remove("password");
            profile["garage"] = new JsonObject
            {
                ["userId"] = rider["userId"]?.DeepClone(),
                ["useAvatarId"] = rider["avatarId"]?.DeepClone(),
                ["useBicycleId"] = rider["bicycleId"]?.DeepClone(),
                ["useHelmetId"] = rider["helmetId"]?.DeepClone(),
                ["avatarId"] = rider["avatars"]?.DeepClone(),
                ["bicycleId"] = rider["bicycles"]?.DeepClone(),
                ["helmetId"] = rider["helmets"]?.DeepClone(),
                ["items"] = rider["items"]?.DeepClone(),
                ["bicycleFrameChangeState"] = rider["bicycleFrameChangeState"]?.DeepClone(),
                ["bicycleFrameColor"] = rider["bicycleFrameColor"]?.DeepClone(),
            };
            foreach (var flat in new[] { "avatarId", "bicycleId", "helmetId", "avatars", "bicycles", "helmets", "items" })
                profile.Remove(flat);
            return profile;
        }
    }
}
