// Stands in for the game's REST server: using a race item (api/players/use-item {itemId}) takes one from the
// rider's stock (the rider's "items": {id, quantity}); 403 when the rider has none of it left.
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        static void MapItem(IEndpointRouteBuilder app, Store store)
        {
            app.MapPut("/api/players/use-item", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var id = BuyIntOf((await Body(request))?["itemId"]);
                if (id == null) return Error(400, "Bad Request");
                var entry = (rider["items"] as JsonArray)?.OfType<JsonObject>().FirstOrDefault(e => (int)e["id"] == id.Value);
                if (entry == null || (int)NumberOf(entry["quantity"]) <= 0) return Error(403, NotOwned);
                entry["quantity"] = (int)NumberOf(entry["quantity"]) - 1;
                return Json(new JsonObject());
            });
        }
    }
}
