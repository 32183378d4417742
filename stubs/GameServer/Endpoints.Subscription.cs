// Stands in for the game's REST server: the subscription (api/subscription/register, check, giftcode, cancel) and the
// card page of the payment provider that api/subscription/register points the desktop client at. Billing is not
// rebuilt: register answers {success: false, paymentUrl} with a fresh payment code, the card page says no payment can
// be made here and never completes, check answers {isMember: false}, and every gift code is refused. Only a test's own
// calls change that: Endpoints.PaySubscription(store, code) makes check answer paid for the code's rider (register
// then subscribes the rider), Endpoints.AddGiftCode(store, code) adds a valid code, Endpoints.Subscribe(rider, plan)
// gives a rider a subscription. Cancel ends the rider's subscription.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        /// <summary>The in-memory subscription payments: {code, userId, planId, status: "pending" | "paid"}.</summary>
        const string SubscriptionPayments = "subscriptionPayments";

        /// <summary>The in-memory valid gift codes (none unless a test adds one).</summary>
        const string GiftCodes = "giftCodes";

        static void MapSubscription(IEndpointRouteBuilder app, Store store)
        {
            // {planId}: a rider whose payment for the plan a test marked paid is subscribed; any other gets a card page.
            app.MapPost("/api/subscription/register", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var planId = BuyIntOf((await Body(request))?["planId"]);
                var plan = store.List("plans").OfType<JsonObject>().FirstOrDefault(p => (int)p["id"] == planId);
                if (plan == null) return Error(404, "Not Found");
                var paid = PaidSubscription(store, rider);
                if (paid != null && (int)paid["planId"] == planId)
                {
                    store.List(SubscriptionPayments).Remove(paid);
                    Subscribe(rider, plan);
                    return Json(new JsonObject { ["success"] = true });
                }
                var code = Guid.NewGuid().ToString("N");
                store.List(SubscriptionPayments).Add(new JsonObject
                {
                    ["code"] = code, ["userId"] = rider["userId"]?.DeepClone(), ["planId"] = planId, ["status"] = "pending",
                });
                return Json(new JsonObject { ["success"] = false, ["paymentUrl"] = Absolute(request, "api/subscription/payment?code=" + code) });
            });

            // The payment provider's card page: no payment can be made here, it never moves on.
            app.MapGet("/api/subscription/payment", (string code = null) =>
                store.List(SubscriptionPayments).OfType<JsonObject>().Any(p => (string)p["code"] == code)
                    ? Results.Content(
                        "<!DOCTYPE html><html lang=\"ja\"><head><meta charset=\"utf-8\"><title>クレジットカード決済</title></head><body>" +
                        "<h1>クレジットカード決済</h1><p>この環境では決済できません。</p></body></html>", "text/html; charset=utf-8")
                    : Error(404, "Not Found"));

            app.MapGet("/api/subscription/check", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                return Json(new JsonObject { ["isMember"] = PaidSubscription(store, rider) != null });
            });

            // {code}: a refused code answers {success: false} (an error status would send the client to the title).
            app.MapPost("/api/subscription/giftcode", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var code = (string)((await Body(request))?["code"] as JsonValue);
                var valid = store.List(GiftCodes).Any(c => (string)c == code);
                if (valid) Subscribe(rider, store.List("plans").OfType<JsonObject>().First());
                return Json(new JsonObject { ["success"] = valid });
            });

            // {type: 1 PC, 2 Android, 3 iOS}: the rider's subscription ends (a rider without one is left as is).
            app.MapPatch("/api/subscription/cancel", (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                rider.Remove("subscription");
                return Json(new JsonObject());
            });
        }

        /// <summary>For a test only (no route calls it): marks a pending payment code paid. False when it is unknown or
        /// not pending.</summary>
        public static bool PaySubscription(Store store, string code)
        {
            var payment = store.List(SubscriptionPayments).OfType<JsonObject>().FirstOrDefault(p => (string)p["code"] == code);
            if (payment == null || (string)payment["status"] != "pending") return false;
            payment["status"] = "paid";
            return true;
        }

        /// <summary>For a test only (no route calls it): adds a gift code that api/subscription/giftcode accepts.</summary>
        public static void AddGiftCode(Store store, string code) => store.List(GiftCodes).Add(code);

        /// <summary>Gives the rider an active subscription of the plan for a month, which the profile carries (the routes
        /// above, and a test's own call).</summary>
        public static void Subscribe(JsonObject rider, JsonObject plan)
        {
            rider["subscription"] = new JsonObject
            {
                ["id"] = rider["userId"]?.DeepClone(), ["status"] = 1, ["type"] = 1, ["plan"] = plan.DeepClone(),
                ["expiredTime"] = DateTime.Now.AddMonths(1).ToString("yyyy-MM-dd HH:mm:ss"),
                ["updatedTime"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
            };
        }

        static JsonObject PaidSubscription(Store store, JsonObject rider) =>
            store.List(SubscriptionPayments).OfType<JsonObject>()
                .LastOrDefault(p => (int?)p["userId"] == (int?)rider["userId"] && (string)p["status"] == "paid");
    }
}
