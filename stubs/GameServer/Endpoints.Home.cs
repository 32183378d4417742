// Stands in for the game's REST server: what the home screens ask for (the places along the courses, a rider's
// ride results, the ad banners, the courses and their number, the events and races the signed-in rider registered for,
// the registered count of a course, registering and cancelling).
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
        static void MapHome(IEndpointRouteBuilder app, Store store)
        {
            // The first `take` places under "data", with the count of all of them as "total".
            app.MapGet("/api/place", (HttpRequest request, int? take) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var places = store.List("places");
                var answer = new JsonArray(places.Take(take ?? int.MaxValue).Select(p => p.DeepClone()).ToArray());
                return Json(new JsonObject { ["total"] = places.Count, ["data"] = answer });
            });

            // A rider's results (the signed-in one without userId), of one course with courseId, newest first, each
            // with its course and the rider's name, icon and gear.
            app.MapGet("/api/course-player/history", (HttpRequest request, int? userId, int? courseId, int? take) =>
            {
                var signedIn = store.RiderOf(request);
                if (signedIn == null) return Unauthorized();
                var id = userId ?? (int)signedIn["userId"];
                return Json(new JsonArray(store.List("results").OfType<JsonObject>()
                    .Where(r => (int)r["userId"] == id && (courseId == null || (int)r["courseId"] == courseId))
                    .OrderByDescending(r => (string)r["createdAt"], StringComparer.Ordinal)
                    .Take(take ?? int.MaxValue)
                    .Select(r => ResultAnswer(request, store, r)).ToArray()));
            });

            // The home banners, their images as this server's addresses.
            app.MapGet("/api/images/ads/display", (HttpRequest request) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                return Json(WithAddresses(request, store.List("adImages"), "url"));
            });

            // The bare number of courses.
            app.MapGet("/api/course/count", (HttpRequest request) =>
                store.RiderOf(request) == null ? Unauthorized() : Json(JsonValue.Create(store.List("courses").Count)));

            // The courses of a type (1 events, 2 races, 3 training; all without it), the first `take` of them.
            app.MapGet("/api/course", (HttpRequest request, int? take, int? type) =>
            {
                if (store.RiderOf(request) == null) return Unauthorized();
                var courses = new JsonArray();
                foreach (var course in store.List("courses").OfType<JsonObject>()
                    .Where(c => type == null || (int)c["type"] == type).Take(take ?? int.MaxValue))
                    courses.Add(CourseAnswer(request, course));
                return Json(courses);
            });

            // One course by its id (the result screen's); 404 for none.
            app.MapGet("/api/course/{id:int}", (HttpRequest request, int id) =>
                store.RiderOf(request) == null ? Unauthorized()
                    : Course(store, id) is JsonObject course ? Json(CourseAnswer(request, course)) : Error(404, "Course not found"));

            // The courses of a type (1 events, 2 races) the signed-in rider registered for, soonest first.
            foreach (var type in new[] { 1, 2 })
            {
                app.MapGet("/api/players/courses/" + type, (HttpRequest request) =>
                {
                    var rider = store.RiderOf(request);
                    if (rider == null) return Unauthorized();
                    var courses = new JsonArray();
                    foreach (var course in store.List("reservations").OfType<JsonObject>()
                        .Where(r => (int)r["userId"] == (int)rider["userId"])
                        .Select(r => Course(store, (int)r["courseId"]))
                        .Where(c => c != null && (int)c["type"] == type)
                        .Select(c => CourseAnswer(request, c))
                        .OrderBy(c => (string)c["startDate"], StringComparer.Ordinal))
                        courses.Add(course);
                    return Json(courses);
                });
            }

            // The bare number of riders registered for the course.
            app.MapGet("/api/course-reserved/count/{id:int}", (HttpRequest request, int id) =>
                store.RiderOf(request) == null
                    ? Unauthorized()
                    : Json(JsonValue.Create(store.List("reservations").OfType<JsonObject>().Count(r => (int)r["courseId"] == id))));

            // Registers the signed-in rider for {courseId} (403 once its playerNumber riders are registered); DELETE with the same body cancels. Each answers the registration.
            app.MapPost("/api/players/course-reserved", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var courseId = CourseIdOf(await Body(request));
                if (courseId == null) return Error(400, "Bad Request");
                if (Course(store, courseId.Value) == null) return Error(404, "Course not found");
                if (Reservation(store, rider, courseId.Value) != null) return Error(400, "Already registered for this course");
                if (store.List("reservations").OfType<JsonObject>().Count(r => (int)r["courseId"] == courseId) >= (int?)Course(store, courseId.Value)["playerNumber"]) return Error(403, "The course is full");
                var reservation = new JsonObject { ["courseId"] = courseId.Value, ["userId"] = rider["userId"]?.DeepClone() };
                store.List("reservations").Add(reservation);
                return Json(reservation.DeepClone(), 201);
            });

            app.MapDelete("/api/players/course-reserved", async (HttpRequest request) =>
            {
                var rider = store.RiderOf(request);
                if (rider == null) return Unauthorized();
                var courseId = CourseIdOf(await Body(request));
                if (courseId == null) return Error(400, "Bad Request");
                var reservation = Reservation(store, rider, courseId.Value);
                if (reservation == null) return Error(400, "Not registered for this course");
                store.List("reservations").Remove(reservation);
                return Json(reservation);
            });
        }

        static JsonObject Course(Store store, int id) =>
            store.List("courses").OfType<JsonObject>().FirstOrDefault(c => (int)c["id"] == id);

        static JsonObject Reservation(Store store, JsonObject rider, int courseId) =>
            store.List("reservations").OfType<JsonObject>()
                .FirstOrDefault(r => (int)r["courseId"] == courseId && (int)r["userId"] == (int)rider["userId"]);

        /// <summary>The body's courseId when it is a whole number; null otherwise.</summary>
        static int? CourseIdOf(JsonObject body) =>
            body?["courseId"] is JsonValue value && value.TryGetValue<int>(out var id) ? id : null;

        /// <summary>
        /// A course as the client's Course reads it: its image and its videos as this server's addresses, and a start or end the data
        /// gives in seconds from now (startInSeconds, endInSeconds) as the server's UTC date (2024-01-01T09:30:00.000Z).
        /// </summary>
        /// <summary>A ride result with its course and its rider's name, icon and gear.</summary>
        static JsonObject ResultAnswer(HttpRequest request, Store store, JsonObject result)
        {
            var answer = result.DeepClone().AsObject();
            var course = Course(store, (int)result["courseId"]);
            answer["course"] = course == null ? null : CourseAnswer(request, course);
            var rider = store.Rider((int)result["userId"]);
            if (rider != null)
            {
                answer["playerName"] = rider["nickname"]?.DeepClone();
                answer["iconId"] = rider["iconId"]?.DeepClone();
                answer["iconUrl"] = rider["iconUrl"]?.DeepClone();
                answer["avatarId"] = rider["avatarId"]?.DeepClone();
                answer["bicycleId"] = rider["bicycleId"]?.DeepClone();
                answer["bicycleFrameColor"] = rider["bicycleFrameColor"]?.DeepClone();
            }
            return answer;
        }

        static JsonObject CourseAnswer(HttpRequest request, JsonObject course)
        {
            var answer = course.DeepClone().AsObject();
            answer["imageUrl"] = Absolute(request, (string)course["imageUrl"]);
            answer["mapUrl"] = Absolute(request, "courses/" + (int)course["id"] + "/map.json");
            if (answer["resolutions"] != null) answer["resolutions"] = WithAddresses(request, answer["resolutions"].AsArray(), "url");
            answer.Remove("points");
            var now = DateTime.UtcNow;
            foreach (var (offset, date) in new[] { ("startInSeconds", "startDate"), ("endInSeconds", "endDate") })
            {
                if (course[offset] == null) continue;
                answer[date] = now.AddSeconds((double)course[offset]).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
                answer.Remove(offset);
            }
            return answer;
        }
    }
}
