/*
 * Stands in for the game's server side: the AWS Lambda functions the game invokes, named by the
 * middle part of "<project>-<function>-mobilehub-<id>". Matches, players (cognito id, fb id,
 * trophies, arn) and settings live in server.json in STUBS_DATA, read and written under a file
 * lock on every call so that processes sharing STUBS_DATA see each other's changes. Settings start
 * from the shipped settings.json. A match's roundNum r names whose turn it is: player 1 at even r,
 * player 2 at odd r, both in round r / 2 + 1; roundNum 6 ends the match.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using Amazon.Lambda.Model;

namespace Stubs
{
    /// <summary>
    /// Invoke keeps server.json locked for the whole call: Open retries every 10 ms while another
    /// process holds the file and lets the IOException through after 200 retries; an empty file
    /// becomes a fresh database; Run applies the function named by the second dash-separated part
    /// of the name and gives the answer; the file is rewritten only after Run returns, so a
    /// function that throws leaves it untouched. Run's Match accepts only matches the caller plays
    /// in, Player adds a blank record for an unknown caller, and names Run doesn't know throw
    /// ResourceNotFoundException.
    /// </summary>
    public static class GameServer
    {
        public static string Invoke(string functionName, string payload, string caller)
        {
            string function = functionName.Split('-')[1];
            using (FileStream file = Open(StubData.PathOf("server.json")))
            {
                JsonObject db = file.Length > 0 ? JsonNode.Parse(file).AsObject() : new JsonObject
                {
                    ["nextId"] = 0, ["matches"] = new JsonArray(), ["players"] = new JsonArray(),
                    ["settings"] = JsonNode.Parse(StubData.Shipped("settings.json"))
                };
                JsonNode answer = Run(function, db, JsonNode.Parse(payload).AsObject(), caller);
                file.SetLength(0);
                file.Position = 0;
                byte[] text = Encoding.UTF8.GetBytes(db.ToJsonString());
                file.Write(text, 0, text.Length);
                // Answered as a JavaScript function's JSON.stringify does: names in plain UTF-8, not escaped.
                return answer.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
            }
        }

        static FileStream Open(string path)
        {
            for (int tries = 0; ; tries++)
            {
                try
                {
                    return new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                }
                catch (IOException) when (tries < 200)
                {
                    Thread.Sleep(10);
                }
            }
        }

        static JsonNode Run(string function, JsonObject db, JsonObject p, string caller)
        {
            JsonArray matches = db["matches"].AsArray();
            JsonArray players = db["players"].AsArray();
            switch (function)
            {
                case "createNewMatch":
                    {
                        int id = (int)db["nextId"] + 1;
                        db["nextId"] = id;
                        var match = new JsonObject
                        {
                            ["matchId"] = "match-" + id, ["player1Id"] = caller,
                            ["startTime"] = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["roundNum"] = 1,
                            ["player1Score1"] = (int)p["score"], ["player1HasViewed"] = false, ["player2HasViewed"] = false
                        };
                        foreach (string key in new[] { "player2Id", "words", "player1Name", "player2Name", "multiplayerDifficulty", "multiplayerDifficultyTiers", "rubberBandStartHints" })
                            match[key] = p[key]?.DeepClone();
                        matches.Add(match);
                        return JsonValue.Create("match-" + id);
                    }
                case "getMatches":
                    return new JsonObject { ["matches"] = new JsonArray(matches.Where(m => IsIn(m, caller)).Select(m => m.DeepClone()).ToArray()) };
                case "advanceRound1to2":
                case "advanceRound3to4":
                    {
                        JsonObject match = Match(matches, p, caller);
                        int r = (int)match["roundNum"];
                        int player = r % 2 == 0 ? 1 : 2;
                        if (r >= 6 || (string)match["player" + player + "Id"] != caller)
                            throw new InvalidOperationException("Not the caller's turn in " + p["matchId"]);
                        match["player" + player + "Score" + (r / 2 + 1)] = (int)p["score"];
                        match["roundNum"] = r + 1;
                        return match.DeepClone();
                    }
                case "resignMatch":
                    {
                        JsonObject match = Match(matches, p, caller);
                        match["roundNum"] = 6;
                        return match.DeepClone();
                    }
                case "declineMatch":
                    {
                        JsonObject match = Match(matches, p, caller);
                        matches.Remove(match);
                        return match;
                    }
                case "flagMatchAsViewed":
                    {
                        JsonObject match = Match(matches, p, caller);
                        match[(string)match["player1Id"] == caller ? "player1HasViewed" : "player2HasViewed"] = true;
                        return match.DeepClone();
                    }
                case "getSettings":
                    return db["settings"].DeepClone();
                case "getCogId":
                    {
                        // Every payload value (FbId0, FbId1, ... or "me") is a Facebook id asked for.
                        var found = p.Select(kv => players.FirstOrDefault(pl => (string)pl["fbId"] == (string)kv.Value)).Where(pl => pl != null)
                            .Select(pl => (JsonNode)new JsonObject { ["cogId"] = (string)pl["cogId"], ["fbId"] = (string)pl["fbId"], ["trophies"] = (int)pl["trophies"] });
                        return new JsonObject { ["data"] = new JsonArray(found.ToArray()) };
                    }
                case "pushTrophies":
                    {
                        JsonObject player = Player(players, caller);
                        player["trophies"] = (int)p["trophies"];
                        return player.DeepClone();
                    }
                case "addId":
                    {
                        JsonObject player = Player(players, caller);
                        foreach (JsonNode other in players.Where(pl => pl != player && (string)pl["fbId"] == (string)p["fbId"]).ToList())
                            players.Remove(other);
                        player["fbId"] = (string)p["fbId"];
                        // A restart sends an empty arn (the device registers only at sign-in): the stored one stays.
                        if (!string.IsNullOrEmpty((string)p["arn"]))
                            player["arn"] = (string)p["arn"];
                        return player.DeepClone();
                    }
                default:
                    throw new ResourceNotFoundException("Function not found: " + function);
            }
        }

        static bool IsIn(JsonNode match, string caller)
        {
            return (string)match["player1Id"] == caller || (string)match["player2Id"] == caller;
        }

        // One of the caller's matches, by the payload's matchId.
        static JsonObject Match(JsonArray matches, JsonObject p, string caller)
        {
            JsonNode match = matches.FirstOrDefault(m => (string)m["matchId"] == (string)p["matchId"] && IsIn(m, caller));
            if (match == null)
                throw new InvalidOperationException("No match " + p["matchId"] + " for " + caller);
            return match.AsObject();
        }

        static JsonObject Player(JsonArray players, string cogId)
        {
            JsonNode player = players.FirstOrDefault(pl => (string)pl["cogId"] == cogId);
            if (player == null)
            {
                player = new JsonObject { ["cogId"] = cogId, ["fbId"] = "", ["trophies"] = 0, ["arn"] = "" };
                players.Add(player);
            }
            return player.AsObject();
        }
    }
}
