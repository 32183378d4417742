// Stands in for the game's REST server: the store's counts and lists (avatars, bicycles, helmets, special
// items), each item marked owned and in use for the signed-in rider, and the subscription plans.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        // The path of each store, the data's collection, the rider's owned list and the rider's worn item.
        static readonly (string Path, string Items, string Owned, string Used)[] Stores =
        {
            ("avatar", "avatars", "avatars", "avatarId"),
            ("bicycle", "bicycles", "bicycles", "bicycleId"),
            ("helmet", "helmets", "helmets", "helmetId"),
            ("item", "specialItems", "items", null),
        };

        static void MapStore(IEndpointRouteBuilder app, Store store)
        {
            foreach (var shop in Stores)
            {
                app.MapGet("/api/" + shop.Path + "/count", (HttpRequest request) =>
                    store.RiderOf(request) == null ? Unauthorized() : Json(new JsonObject { ["count"] = store.List(shop.Items).Count }));

                // The first `take` items (all without it).
                app.MapGet("/api/" + shop.Path, (HttpRequest request, int? take) =>
                {
                    var rider = store.RiderOf(request);
                    if (rider == null) return Unauthorized();
                    var items = new JsonArray();
                    foreach (var item in store.List(shop.Items).OfType<JsonObject>().Take(take ?? int.MaxValue))
                    {
                        var answer = item.DeepClone().AsObject();
                        var id = (int)item["id"];
                        answer["ownerStatus"] = Owns(rider, shop.Owned, id) ? 1 : 0;
                        answer["useStatus"] = shop.Used != null && (int?)rider[shop.Used] == id ? 1 : 0;
                        answer["iconUrl"] = Absolute(request, (string)item["iconUrl"]);
                        items.Add(answer);
                    }
                    return Json(items);
                });
            }

            // Plans on offer (soft-deleted ones left out), under "data".
            app.MapGet("/api/plan", (HttpRequest request) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var plans = new JsonArray(store.List("plans").OfType<JsonObject>()
                    .Where(p => (int?)p["deleteFlg"] != 1).Select(p => p.DeepClone()).ToArray());
                return Json(new JsonObject { ["data"] = plans });
            });
        }

        /// <summary>Whether the rider's list holds the id (as a number, or as an {id, quantity} entry with some left).</summary>
        static bool Owns(JsonObject rider, string list, int id) =>
            (rider[list] as JsonArray ?? new JsonArray()).Any(e => e is JsonObject entry
                ? (int)entry["id"] == id && (int?)entry["quantity"] > 0
                : (int)e == id);
    }
}
