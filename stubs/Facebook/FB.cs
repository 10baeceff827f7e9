/*
 * Stands in for the Facebook Unity SDK (Facebook.Unity): a local sign-in over the users shipped in
 * users.json. FB_USER (an id or first name; default the first user) names the user who signs in on
 * this device; every other user is that user's friend. The token is kept in STUBS_DATA like the
 * SDK's token cache, posted scores too. Answers arrive through EngineHost.Post.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;
using Stubs;

namespace Facebook.Unity
{
    public enum HttpMethod { GET, POST, DELETE }

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        internal record User(string id, string first_name, string name);

        internal static readonly List<User> Users = JsonSerializer.Deserialize<List<User>>(StubData.Shipped("users.json"));

        // The user who signs in on this device.
        internal static User Me
        {
            get
            {
                string who = Environment.GetEnvironmentVariable("FB_USER");
                return Users.First(u => who == null || u.id == who || string.Equals(u.first_name, who, StringComparison.OrdinalIgnoreCase));
            }
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LogIn(permissions, callback);
        }

        /// <summary>
        /// Signs in at once with no dialog, reusing a cached token string and adding the new
        /// permissions, and the result is never cancelled or failed, whereas the SDK shows a login
        /// dialog that the user can cancel.
        /// </summary>
        static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            EngineHost.Post(() =>
            {
                AccessToken old = AccessToken.CurrentAccessToken;
                AccessToken token = new AccessToken(old != null ? old.TokenString : Guid.NewGuid().ToString("N"), Me.id,
                    (old != null ? old.Permissions : new string[0]).Union(permissions).ToList());
                AccessToken.Store(token);
                var raw = new JsonObject { ["access_token"] = token.TokenString, ["user_id"] = token.UserId, ["permissions"] = string.Join(",", token.Permissions) };
                callback(new Result(raw.ToJsonString()) { AccessToken = token });
            });
        }

        public static void LogOut()
        {
            AccessToken.Store(null);
        }

        // The user a token was given to, as Facebook answers a token check; null for a stale token.
        internal static string UserOfToken(string token)
        {
            AccessToken current = AccessToken.CurrentAccessToken;
            return current != null && current.TokenString == token ? current.UserId : null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            EngineHost.Post(() => callback(Graph(query, method, formData)));
        }

        static Result Graph(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            AccessToken token = AccessToken.CurrentAccessToken;
            if (token == null)
                return Result.Failed("An active access token must be used to query information about the current user.");
            string[] parts = query.Split('?');
            string[] path = parts[0].Trim('/').Split('/');
            string nodeId = path[0] == "me" ? token.UserId : path[0];
            string edge = path.Length > 1 ? path[1] : "";
            User node = Users.FirstOrDefault(u => u.id == nodeId);
            string scoresFile = StubData.PathOf("fb-scores.json");
            var scores = File.Exists(scoresFile) ? JsonNode.Parse(File.ReadAllText(scoresFile)).AsObject() : new JsonObject();

            if (edge == "" && node != null)
            {
                string fields = parts.Length > 1 ? parts[1].Split('&').Where(p => p.StartsWith("fields=")).Select(p => p.Substring(7)).FirstOrDefault() : null;
                var values = new Dictionary<string, string> { { "id", node.id }, { "first_name", node.first_name }, { "name", node.name } };
                var me = new JsonObject();
                foreach (string field in (fields ?? "id,name").Split(',').Where(values.ContainsKey))
                    me[field] = values[field];
                return new Result(me.ToJsonString());
            }
            // Every other user in users.json counts as a friend, and the list comes in one page
            // with no paging, whereas the Graph API lists only friends who also use the app, in
            // pages.
            if (edge == "friends" && node != null)
                return new Result(new JsonObject { ["data"] = new JsonArray(Users.Where(u => u != node).Select(u => (JsonNode)new JsonObject { ["id"] = u.id, ["name"] = u.name }).ToArray()) }.ToJsonString());
            // A blank 128 by 128 texture stands in for the profile picture, whatever size the
            // query asks for.
            if (edge == "picture" && node != null)
                return new Result("{}") { Texture = new Texture2D(128, 128) };
            if (edge == "scores" && method == HttpMethod.POST && node != null)
            {
                scores[node.id] = int.Parse(formData["score"]);
                File.WriteAllText(scoresFile, scores.ToJsonString());
                return new Result("{\"success\":true}");
            }
            if (edge == "scores")
            {
                // A user's own score, or the app's scores of everyone who posted one, highest first.
                var entries = Users.Where(u => (node == null || u == node) && scores.ContainsKey(u.id))
                    .OrderByDescending(u => (int)scores[u.id])
                    .Select(u => (JsonNode)new JsonObject { ["score"] = (int)scores[u.id], ["user"] = new JsonObject { ["id"] = u.id, ["name"] = u.name } });
                return new Result(new JsonObject { ["data"] = new JsonArray(entries.ToArray()) }.ToJsonString());
            }
            return Result.Failed("Unsupported " + method.ToString().ToLower() + " request: " + query);
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            // Logs the share instead of showing the SDK's share dialog, and always answers with a
            // made-up post id, never as cancelled.
            Console.Error.WriteLine("facebook: feed share " + link + " \"" + linkName + "\" \"" + linkDescription + "\" " + picture);
            EngineHost.Post(() =>
            {
                if (callback != null)
                    callback(new Result(new JsonObject { ["postId"] = Me.id + "_" + DateTime.UtcNow.Ticks }.ToJsonString()));
            });
        }

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, FacebookDelegate<IAppInviteResult> callback)
            {
                // No invite dialog opens, and the answer always reports the invite as completed.
                Console.Error.WriteLine("facebook: app invite " + appLinkUrl + " " + previewImageUrl);
                EngineHost.Post(() => callback(new Result("{\"didComplete\":true}")));
            }
        }
    }

    public class AccessToken
    {
        public string TokenString { get; }
        public string UserId { get; }
        public IEnumerable<string> Permissions { get; }

        [System.Text.Json.Serialization.JsonConstructor]
        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }

        static string loadedFrom;
        static AccessToken current;

        // The token cache of this device's user, read again whenever STUBS_DATA or FB_USER changes.
        public static AccessToken CurrentAccessToken
        {
            get
            {
                string file = CacheFile;
                if (file != loadedFrom)
                {
                    loadedFrom = file;
                    current = File.Exists(file) ? JsonSerializer.Deserialize<AccessToken>(File.ReadAllText(file)) : null;
                }
                return current;
            }
        }

        static string CacheFile
        {
            get { return StubData.PathOf("fb-token-" + FB.Me.id + ".json"); }
        }

        internal static void Store(AccessToken token)
        {
            loadedFrom = CacheFile;
            current = token;
            if (token == null)
                File.Delete(loadedFrom);
            else
                File.WriteAllText(loadedFrom, JsonSerializer.Serialize(token));
        }
    }
}
