// Stands in for the game's REST server: the endpoints of the start (version and asset check, title and top
// images, the asset bundle files of a release).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GameServer
{
    public static partial class Endpoints
    {
        /// <summary>The size the asset server gives the category bundle ({assetHash}/{assetVersion}.bundle) of a release.</summary>
        const int CategoryBundleSize = 4096;

        static readonly byte[] BlankImage = BlankPng(1920, 1080);

        static void MapStart(IEndpointRouteBuilder app, Store store)
        {
            // The release record itself is the body; "{}" when there is none (the client reads that as no record).
            app.MapGet("/api/update/lastest", (string environment = null, string platform = null, string assetVersion = null) =>
                Json(store.AppVersion(environment, platform, assetVersion)?.DeepClone() ?? new JsonObject()));

            // No token: the title screen asks before anyone signs in (and MaintenanceTracking polls it, so maintenance
            // answers 503 here). Image paths become this server's addresses.
            app.MapGet("/api/images/top/display", (HttpRequest request) =>
            {
                if (store.Maintenance) return Error(503, "Service Unavailable");
                var images = new JsonArray();
                foreach (var image in store.List("topImages").OfType<JsonObject>())
                {
                    var answer = image.DeepClone().AsObject();
                    answer["topUrl"] = Absolute(request, (string)image["topUrl"]);
                    answer["titleUrl"] = Absolute(request, (string)image["titleUrl"]);
                    images.Add(answer);
                }
                return Json(images);
            });

            // Every image is a blank placeholder.
            app.MapGet("/images/{name}", (string name) =>
                name.EndsWith(".png", StringComparison.OrdinalIgnoreCase)
                    ? Results.Bytes(BlankImage, "image/png")
                    : Error(404, "Image not found"));

            // The asset server's files: the bundles a release lists (of their listed sizes) and its category bundle.
            app.MapGet("/AssetBundle/{target}/{**path}", (string path) =>
            {
                long size = -1;
                foreach (var release in store.List("appVersions").OfType<JsonObject>())
                {
                    if (path == (string)release["assetHash"] + "/" + (string)release["assetVersion"] + ".bundle")
                        size = CategoryBundleSize;
                    var bundle = release["AssetBundleInfos"]?.AsArray().OfType<JsonObject>().FirstOrDefault(b => (string)b["path"] == path);
                    if (bundle != null) size = (long)bundle["size"];
                }
                if (size < 0) return Error(404, "Asset bundle not found");
                var bytes = new byte[size];
                for (var i = 0; i < bytes.Length; i++) bytes[i] = (byte)(i % 251);
                return Results.Bytes(bytes, "application/octet-stream");
            });
        }

        /// <summary>A white greyscale PNG of the given size.</summary>
        static byte[] BlankPng(int width, int height)
        {
            var pixels = new MemoryStream();
            using (var zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                var row = new byte[width + 1];
                Array.Fill(row, (byte)255, 1, width);
                for (var y = 0; y < height; y++) zlib.Write(row);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 });
            var header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8; // bit depth; colour type 0 (grey), no interlace
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", pixels.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        static void Chunk(Stream png, string type, byte[] body)
        {
            var typed = Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
            var number = new byte[4];
            WriteBigEndian(number, 0, body.Length);
            png.Write(number);
            png.Write(typed);
            WriteBigEndian(number, 0, (int)Crc32(typed));
            png.Write(number);
        }

        static uint Crc32(byte[] bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }

        static void WriteBigEndian(byte[] target, int at, int value)
        {
            target[at] = (byte)(value >> 24);
            target[at + 1] = (byte)(value >> 16);
            target[at + 2] = (byte)(value >> 8);
            target[at + 3] = (byte)value;
        }
    }
}
