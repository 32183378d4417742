// Stands in for the game's REST server: buying in the store and changing the garage. Buying takes the store
// item's price from the rider's point and adds it to the rider's owned list (api/players/buy-bicycle, buy-avatar,
// buy-helmet, buy-item); wearing sets the rider's worn bicycle (with its frame state and colour), avatar or helmet
// to one the rider owns (api/players/customize-bicycle, avatar, helmet); api/bicycle/{id} reads one bicycle.
// Point packs (data "pointPacks": {id, points, price}, the client's MasterStorePointContainer) are billing:
// api/transaction/buy-points only hands out a payment code, the payment page says no payment can be made here and
// never completes; only a test's own call, Endpoints.CompletePayment(store, code), credits a code's points.
using System;
using System.Linq;
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        // The texts of a refused purchase or change (403), which the client shows as they are.
        const string NotEnoughPoints = "ポイントが不足しています。";
        const string AlreadyOwned = "すでに購入済みです。";
        const string NotOwned = "このアイテムは所持していません。";

        // The buying route, the body's id key, the data's collection and the rider's owned list; items are
        // bought by quantity and may be bought again.
        static readonly (string Path, string Key, string Items, string Owned)[] Purchases =
        {
            ("buy-bicycle", "bicycleId", "bicycles", "bicycles"),
            ("buy-avatar", "avatarId", "avatars", "avatars"),
            ("buy-helmet", "helmetId", "helmets", "helmets"),
            ("buy-item", "itemId", "specialItems", "items"),
        };

        // The wearing route, the body's id key, the rider's owned list and the rider's worn field.
        static readonly (string Path, string Key, string Owned, string Used)[] Wearing =
        {
            ("customize-bicycle", "bicycleId", "bicycles", "bicycleId"),
            ("avatar", "avatarId", "avatars", "avatarId"),
            ("helmet", "helmetId", "helmets", "helmetId"),
        };

        /// <summary>The in-memory payment codes: {code, userId, packId, points, price, status: "pending" | "paid"}.</summary>
        const string PaymentCodes = "pointPayments";

        static void MapBuy(IEndpointRouteBuilder app, Store store)
        {
            // Each answers the rider's profile after the purchase (the client reads nothing from it).
            foreach (var shop in Purchases)
            {
                app.MapPut("/api/players/" + shop.Path, async (HttpRequest request) =>
                {
                    var rider = store.RiderOf(request);
                    if (rider == null) return Unauthorized();
                    var body = await Body(request);
                    var id = BuyIntOf(body?[shop.Key]);
                    if (id == null) return Error(400, "Bad Request");
                    var item = store.List(shop.Items).OfType<JsonObject>().FirstOrDefault(i => (int)i["id"] == id.Value);
                    if (item == null) return Error(404, "Not Found");

                    var byQuantity = shop.Owned == "items";
                    long quantity = 1;
                    if (byQuantity)
                    {
                        quantity = BuyIntOf(body["quantity"]) ?? 0;
                        if (quantity <= 0) return Error(400, "Bad Request");
                    }
                    else if (Owns(rider, shop.Owned, id.Value)) return Error(403, AlreadyOwned);

                    var cost = (long)NumberOf(item["price"]) * quantity;
                    var point = (long)NumberOf(rider["point"]);
                    if (cost > point) return Error(403, NotEnoughPoints);
                    rider["point"] = (int)(point - cost);

                    if (rider[shop.Owned] is not JsonArray owned) rider[shop.Owned] = owned = new JsonArray();
                    if (!byQuantity) owned.Add(id.Value);
                    else if (owned.OfType<JsonObject>().FirstOrDefault(e => (int)e["id"] == id.Value) is JsonObject entry)
                        entry["quantity"] = (int)NumberOf(entry["quantity"]) + (int)quantity;
                    else owned.Add(new JsonObject { ["id"] = id.Value, ["quantity"] = (int)quantity });
                    return Json(Profile(rider));
                });
            }

            // Only an owned id may be worn; each answers the rider's profile after the change.
            foreach (var part in Wearing)
            {
                app.MapPut("/api/players/" + part.Path, async (HttpRequest request) =>
                {
                    var rider = store.RiderOf(request);
                    if (rider == null) return Unauthorized();
                    var body = await Body(request);
                    var id = BuyIntOf(body?[part.Key]);
                    if (id == null) return Error(400, "Bad Request");
                    if (!Owns(rider, part.Owned, id.Value)) return Error(403, NotOwned);
                    rider[part.Used] = id.Value;
                    if (part.Used == "bicycleId")
                    {
                        // The colour is kept as the client sends it (a number as text, or "string" when none was picked).
                        if (BuyIntOf(body["bicycleFrameChangeState"]) is int state) rider["bicycleFrameChangeState"] = state;
                        if (body["bicycleFrameColor"] is JsonValue color) rider["bicycleFrameColor"] = color.ToString();
                    }
                    return Json(Profile(rider));
                });
            }

            // One bicycle as the client's Bicycle (StoreBase) reads it, marked owned and in use for the rider.
            app.MapGet("/api/bicycle/{id:int}", (HttpRequest request, int id) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var bicycle = store.List("bicycles").OfType<JsonObject>().FirstOrDefault(b => (int)b["id"] == id);
                if (bicycle == null) return Error(404, "Not Found");
                var answer = bicycle.DeepClone().AsObject();
                answer["ownerStatus"] = Owns(rider, "bicycles", id) ? 1 : 0;
                answer["useStatus"] = (int?)rider["bicycleId"] == id ? 1 : 0;
                answer["iconUrl"] = Absolute(request, (string)bicycle["iconUrl"]);
                return Json(answer);
            });

            // A fresh payment code for a point pack ({option: pack id}); nothing is paid or credited here.
            app.MapPost("/api/transaction/buy-points", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var packId = BuyIntOf((await Body(request))?["option"]);
                if (packId == null) return Error(400, "Bad Request");
                var pack = store.List("pointPacks").OfType<JsonObject>().FirstOrDefault(p => (int)p["id"] == packId.Value);
                if (pack == null) return Error(404, "Not Found");
                var code = Guid.NewGuid().ToString("N");
                store.List(PaymentCodes).Add(new JsonObject
                {
                    ["code"] = code,
                    ["userId"] = rider["userId"]?.DeepClone(),
                    ["packId"] = packId.Value,
                    ["points"] = pack["points"]?.DeepClone(),
                    ["price"] = pack["price"]?.DeepClone(),
                    ["status"] = "pending",
                });
                return Json(new JsonObject { ["code"] = code }, 201);
            });

            // The page the client's web view opens for a code: no payment can be made here, it never moves on.
            app.MapGet("/api/transaction/payment", (string access_token = null, string code = null) =>
            {
                var rider = store.RiderOfToken(access_token);
                if (rider == null) return Unauthorized();
                var payment = PaymentOf(store, code);
                if (payment == null || (int?)payment["userId"] != (int?)rider["userId"]) return Error(404, "Not Found");
                var paid = (string)payment["status"] == "paid";
                return Results.Content(
                    "<!DOCTYPE html><html lang=\"ja\"><head><meta charset=\"utf-8\"><title>ポイント購入</title></head><body>" +
                    "<h1>ポイント購入</h1>" +
                    "<p>" + WebUtility.HtmlEncode(NumberOf(payment["points"]) + "ポイント / " + NumberOf(payment["price"]) + "円") + "</p>" +
                    "<p>" + (paid ? "この決済はすでに完了しています。" : "この環境では決済できません。") + "</p>" +
                    "</body></html>", "text/html; charset=utf-8");
            });

            // Where the web view would land after a completed payment: a blank page; it credits nothing.
            app.MapGet("/api/transaction/success", (string access_token = null) =>
                store.RiderOfToken(access_token) == null
                    ? Unauthorized()
                    : Results.Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"></head><body></body></html>", "text/html; charset=utf-8"));
        }

        /// <summary>
        /// For a test only (no route calls it): completes a pending payment code, crediting its pack's points to the
        /// code's rider, and marks it paid. False when the code is unknown, already paid or its rider is gone.
        /// </summary>
        public static bool CompletePayment(Store store, string code)
        {
            var payment = PaymentOf(store, code);
            if (payment == null || (string)payment["status"] != "pending") return false;
            var rider = store.Rider((int)payment["userId"]);
            if (rider == null) return false;
            rider["point"] = (int)NumberOf(rider["point"]) + (int)NumberOf(payment["points"]);
            payment["status"] = "paid";
            return true;
        }

        static JsonObject PaymentOf(Store store, string code) =>
            string.IsNullOrEmpty(code) ? null
                : store.List(PaymentCodes).OfType<JsonObject>().FirstOrDefault(p => (string)p["code"] == code);

        /// <summary>A whole number of the body (a JSON number, or a number as text); null otherwise.</summary>
        static int? BuyIntOf(JsonNode node)
        {
            if (node is not JsonValue value) return null;
            if (value.TryGetValue<int>(out var number)) return number;
            return value.TryGetValue<string>(out var text) && int.TryParse(text, out number) ? number : null;
        }
    }
}
