// Stand-in for the game's cloud backend: user records and server flags in one JSON file in the data folder.
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// File "cloud.json": {"Flags": {"Name": value, ...}, "Users": [user, ...]}. A user is the JSON object
    /// the game writes; the server reads only "UserId", "NumberId" and "Account", and keeps the public
    /// "Sentiment" itself. Every call reads the file, so a run or test can seed it.
    /// </summary>
    public static class CloudServer
    {
        public static string FilePath
        {
            get { return Path.Combine(EngineHost.DataPath, "cloud.json"); }
        }

        /// <summary>
        /// The server's clock: the file's "Time" (e.g. "2024-03-05T10:00:00") when a run seeds one, else
        /// the machine's.
        /// </summary>
        public static System.DateTime Now
        {
            get { return (System.DateTime?)Load()["Time"] ?? System.DateTime.Now; }
        }

        /// <summary>
        /// A file without "Flags" answers with the game's usual switches: every menu board on.
        /// </summary>
        public static string GetFlags()
        {
            return (Load()["Flags"] ?? new JsonObject { ["OpenWeb"] = 1, ["OpenActivity"] = 1, ["OpenChallenge"] = 1, ["OpenGiftBag"] = 1, ["OpenVip"] = 1 }).ToJsonString();
        }

        public static string GetUser(string userId)
        {
            return Find(Load(), "UserId", userId)?.ToJsonString();
        }

        public static string FindAccount(string account)
        {
            return Find(Load(), "Account", account)?.ToJsonString();
        }

        public static string CreateUser(string account)
        {
            JsonObject root = Load();
            JsonArray users = Users(root);
            int number = 100001 + users.Count;
            JsonObject user = new JsonObject { ["UserId"] = "u" + number, ["NumberId"] = number, ["Account"] = account };
            users.Add(user);
            Save(root);
            return user.ToJsonString();
        }

        public static void SaveUser(string userJson)
        {
            JsonObject root = Load();
            JsonArray users = Users(root);
            JsonObject user = JsonNode.Parse(userJson).AsObject();
            JsonObject old = Find(root, "UserId", user["UserId"]?.ToString());
            user["Sentiment"] = (int?)old?["Sentiment"] ?? 0;
            if (old == null)
            {
                users.Add(user);
            }
            else
            {
                users[users.IndexOf(old)] = user;
            }
            Save(root);
        }

        public static void SaveSentiment(string userId, int sentiment)
        {
            JsonObject root = Load();
            JsonObject user = Find(root, "UserId", userId);
            if (user != null)
            {
                user["Sentiment"] = sentiment;
                Save(root);
            }
        }

        private static JsonObject Load()
        {
            return File.Exists(FilePath) ? JsonNode.Parse(File.ReadAllText(FilePath)).AsObject() : new JsonObject();
        }

        private static void Save(JsonObject root)
        {
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(FilePath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        private static JsonArray Users(JsonObject root)
        {
            if (root["Users"] == null)
            {
                root["Users"] = new JsonArray();
            }
            return root["Users"].AsArray();
        }

        private static JsonObject Find(JsonObject root, string key, string value)
        {
            return Users(root).OfType<JsonObject>().FirstOrDefault(u => value != null && u[key]?.ToString() == value);
        }
    }
}
