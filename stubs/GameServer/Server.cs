// Stands in for the game's REST server: starts it on 127.0.0.1 with its store and the endpoints of every area.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public sealed class Server : IDisposable, IAsyncDisposable
    {
        readonly WebApplication app;

        public Store Store { get; }
        public string Url { get; }

        Server(WebApplication app, Store store, int port)
        {
            this.app = app;
            Store = store;
            Url = "http://127.0.0.1:" + port + "/";
        }

        /// <summary>Starts the server on 127.0.0.1:port, seeded from dataFile (default: data.json beside the program).</summary>
        public static Server Start(int port, string dataFile = null)
        {
            var store = new Store(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            var app = builder.Build();

            // The store is plain JSON nodes: one request at a time, and any fault answers 500 as the real server does.
            var gate = new SemaphoreSlim(1, 1);
            app.Use(async (context, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    await next(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("GameServer: " + context.Request.Path + ": " + e);
                    await Endpoints.Error(500, "Internal server error").ExecuteAsync(context);
                }
                finally
                {
                    gate.Release();
                }
            });
            Endpoints.MapAll(app, store);
            app.MapFallback(() => Endpoints.Error(404, "Not Found"));

            // Off the caller's synchronization context: the game's frame loop runs that one, not this wait.
            Task.Run(() => app.StartAsync()).GetAwaiter().GetResult();
            return new Server(app, store, port);
        }

        public void WaitForShutdown() => app.WaitForShutdown();

        public void Dispose() => Task.Run(() => DisposeAsync().AsTask()).GetAwaiter().GetResult();

        bool disposed;

        // A test may stop the server before its using block ends.
        public async ValueTask DisposeAsync()
        {
            if (disposed) return;
            disposed = true;
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }

    /// <summary>
    /// The endpoints, one file per area (Endpoints.Start.cs, ...). Each area has a static method named Map...
    /// taking (IEndpointRouteBuilder app, Store store); MapAll calls every one of them.
    /// </summary>
    public static partial class Endpoints
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        internal static void MapAll(IEndpointRouteBuilder app, Store store)
        {
            var areas = typeof(Endpoints).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(m => m.Name.StartsWith("Map") && m.Name != nameof(MapAll));
            foreach (var area in areas) area.Invoke(null, new object[] { app, store });
        }

        /// <summary>A JSON answer written as the client reads it (Japanese text unescaped).</summary>
        public static IResult Json(JsonNode node, int status = 200) =>
            Results.Text(node?.ToJsonString(JsonOptions) ?? "{}", "application/json", null, status);

        /// <summary>The server's error body: {statusCode, message} with that HTTP status.</summary>
        public static IResult Error(int status, string message) =>
            Json(new JsonObject { ["statusCode"] = status, ["message"] = message }, status);

        public static IResult Unauthorized() => Error(401, "Unauthorized");

        /// <summary>A collection's records with one path field turned into this server's address.</summary>
        public static JsonArray WithAddresses(HttpRequest request, JsonArray list, string field)
        {
            var answers = new JsonArray();
            foreach (var record in list.OfType<JsonObject>())
            {
                var answer = record.DeepClone().AsObject();
                answer[field] = Absolute(request, (string)record[field]);
                answers.Add(answer);
            }
            return answers;
        }

        /// <summary>An address of this server for a path the data holds (images, files).</summary>
        public static string Absolute(HttpRequest request, string path) =>
            string.IsNullOrEmpty(path) || path.Contains("://") ? path : request.Scheme + "://" + request.Host + "/" + path.TrimStart('/');
    }
}
