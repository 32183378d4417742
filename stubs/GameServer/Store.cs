// Stands in for the game's REST server: its in-memory store, seeded from a plain data file (data.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    /// <summary>
    /// The seeded data as JSON nodes in the client's field names: riders, courses, store items (avatars,
    /// bicycles, helmets, specialItems), missions, rankingPoints, appVersions, topImages, places, results,
    /// adImages, reservations. Endpoints read and change it; a test may change it too through List.
    /// </summary>
    public class Store
    {
        readonly JsonObject data;
        // Access token -> rider id; a new sign-in supersedes the rider's earlier token.
        readonly Dictionary<string, int> riderIdByToken = new Dictionary<string, int>();
        // E-mail address -> the last code "mailed" to it (sign-up and password reset).
        readonly Dictionary<string, string> mailedCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly Random random = new Random();

        public string DataFile { get; }

        /// <summary>Under maintenance api/images/top/display answers 503 (data.json "maintenance"; a test may set it).</summary>
        public bool Maintenance { get; set; }

        public Store(string dataFile)
        {
            DataFile = Path.GetFullPath(dataFile);
            data = JsonNode.Parse(File.ReadAllText(DataFile)).AsObject();
            Maintenance = (bool?)data["maintenance"] ?? false;
        }

        /// <summary>A collection of the data (created empty when the file has none).</summary>
        public JsonArray List(string name)
        {
            if (data[name] is JsonArray list) return list;
            data[name] = list = new JsonArray();
            return list;
        }

        /// <summary>
        /// The release record of an environment and platform: the one of that asset version, or else the latest
        /// (the last in the file); null when there is none.
        /// </summary>
        public JsonObject AppVersion(string environment, string platform, string assetVersion)
        {
            return List("appVersions").OfType<JsonObject>().LastOrDefault(v =>
                (string)v["environment"] == environment && (string)v["platform"] == platform &&
                (assetVersion == null || (string)v["assetVersion"] == assetVersion));
        }

        /// <summary>Gives the rider a new access token; the rider's earlier tokens stop working.</summary>
        public string IssueToken(JsonObject rider)
        {
            RevokeTokens((int)rider["userId"]);
            var token = Jwt(rider);
            riderIdByToken[token] = (int)rider["userId"];
            return token;
        }

        /// <summary>
        /// A JWT-shaped token: its payload holds what the client reads of it (id, role, email, iat, exp); the
        /// unsigned last part is a fresh id, so that each sign-in gets its own token.
        /// </summary>
        static string Jwt(JsonObject rider)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string Part(JsonObject json) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json.ToJsonString()))
                .TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Part(new JsonObject { ["alg"] = "none", ["typ"] = "JWT" }) + "." + Part(new JsonObject
            {
                ["id"] = (int)rider["userId"], ["role"] = "user", ["email"] = (string)rider["email"], ["iat"] = now, ["exp"] = now + 86400,
            }) + "." + Guid.NewGuid().ToString("N");
        }

        /// <summary>The rider of the request's Bearer token; null when the token is missing, unknown or superseded.</summary>
        public JsonObject RiderOf(HttpRequest request)
        {
            var header = (string)request.Headers.Authorization;
            if (header == null || !header.StartsWith("Bearer ")) return null;
            return RiderOfToken(header.Substring("Bearer ".Length).Trim());
        }

        /// <summary>The rider of an access token (a Bearer token, or one a page takes in its query); null as for RiderOf.</summary>
        public JsonObject RiderOfToken(string token) =>
            token != null && riderIdByToken.TryGetValue(token, out var id) ? Rider(id) : null;

        /// <summary>The rider with that userId; null when there is none.</summary>
        public JsonObject Rider(int id) => List("riders").OfType<JsonObject>().FirstOrDefault(r => (int)r["userId"] == id);

        /// <summary>The rider with that e-mail address (any case); null when there is none.</summary>
        public JsonObject RiderByEmail(string email) => List("riders").OfType<JsonObject>()
            .FirstOrDefault(r => string.Equals((string)r["email"], email, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// "Mails" a new six-digit code to an address: no mail is sent; the server's log shows it and
        /// MailedCode keeps it for the page that checks it.
        /// </summary>
        public string MailCode(string email)
        {
            var code = random.Next(0, 1000000).ToString("D6");
            mailedCodes[email] = code;
            Console.WriteLine($"mail to {email}: code {code}");
            return code;
        }

        /// <summary>The last code mailed to the address; null when none was.</summary>
        public string MailedCode(string email) => mailedCodes.TryGetValue(email ?? "", out var code) ? code : null;

        /// <summary>Ends every access token of the rider (signed out, or the account deleted): they answer 401.</summary>
        public void RevokeTokens(int riderId)
        {
            foreach (var token in riderIdByToken.Where(t => t.Value == riderId).Select(t => t.Key).ToList())
                riderIdByToken.Remove(token);
        }
    }
}
