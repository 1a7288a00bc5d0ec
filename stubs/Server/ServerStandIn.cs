// Stand-in for the game's server (the Evrario backend): answers the SDK's requests in-process from the documents of ServerData.json and keeps what players write in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Routes: POST players, GET/PUT players/{id}, POST users/facebook-authenticate,
/// GET/PUT tens/adventure-progress, GET tens/levels-new, GET tens/level-templates,
/// GET competitions[/{id}], PUT competitions/{id}; any other GET {collection}[/{id}] answers the
/// data file's documents of that type together with the player's own, and a PUT or POST of it
/// stores the arguments as the player's document. Every answer is {"hits": [...], "helpers": {...}}.
/// </summary>
public static class ServerStandIn
{
    private const string DATA_FILE = "ServerData.json";
    private const string STORE_FILE = "server_stand_in.json";

    private static string s_loadedFor;
    private static JObject s_data;
    private static JObject s_store;

    /// <summary>
    /// One request: url is the environment's address plus the path; body holds "auth" (the
    /// player) and "args". Returns the HTTP status and sets the answer's JSON.
    /// </summary>
    public static int Send(string method, string url, string body, out string response)
    {
        Load();
        string[] path = new Uri(url).AbsolutePath.Trim('/').Split('/').Skip(2).ToArray();
        JObject request = Parse(body);
        JObject auth = request["auth"] as JObject ?? new JObject();
        JObject args = request["args"] as JObject ?? new JObject();
        JObject answer = new JObject();

        int status = Route(method, path, (string)auth["player_id"], args, answer);
        if (IsOlder((string)auth["game_edition_version"], (string)s_data["minimumVersion"]))
        {
            answer["update_available"] = true;
        }
        if (status != 200 && answer["message"] == null)
        {
            answer["message"] = status == 401 ? "Not authorised" : "Not found";
        }
        response = answer.ToString(Formatting.None);
        return status;
    }

    private static int Route(string method, string[] path, string playerId, JObject args, JObject answer)
    {
        string collection = path.Length > 0 ? path[0] : string.Empty;
        string id = path.Length > 1 ? path[path.Length - 1] : null;
        JObject player = playerId != null ? s_store["players"][playerId] as JObject : null;

        if (collection == "players" && method == "POST")
        {
            JObject created = new JObject(args);
            created["object_type"] = "player";
            created["id"] = "player_" + Guid.NewGuid().ToString("N");
            s_store["players"][(string)created["id"]] = created;
            Save();
            return Answer(answer, created);
        }
        if (collection == "players")
        {
            JObject target = id != null ? s_store["players"][id] as JObject : null;
            if (target == null)
            {
                return 404;
            }
            if (method == "PUT")
            {
                target.Merge(args);
                Save();
            }
            return Answer(answer, target);
        }
        if (collection == "users" && id == "facebook-authenticate")
        {
            JObject owner = s_store["players"].Values().OfType<JObject>().FirstOrDefault(p => p["facebook_id"] != null && (string)p["facebook_id"] == (string)args["facebook_id"]);
            return owner != null ? Answer(answer, owner) : 401;
        }
        if (collection == "competitions")
        {
            return Competitions(method, id, args, answer);
        }
        if (collection == "tens" && id == "levels-new")
        {
            answer["hits"] = new JArray(Documents("tens_level").OrderBy(level => (int)level["level_number"]));
            answer["helpers"] = new JObject(Documents("tens_level_block_template").Select(t => new JProperty((string)t["id"], t)));
            return 200;
        }
        if (collection == "tens" && id == "level-templates")
        {
            answer["hits"] = new JArray(Documents("tens_level_block_template"));
            return 200;
        }
        if (player == null && (method != "GET" || collection == "tens" || collection == "save-data"))
        {
            return 401;
        }
        if (collection == "tens" && id == "adventure-progress")
        {
            return AdventureProgress(method, player, args, answer);
        }
        return Collection(method, collection, path.Length > 1 ? id : null, playerId, args, answer);
    }

    /// <summary>
    /// A PUT adds "score" to the team "team_id" and answers the updated competition.
    /// </summary>
    private static int Competitions(string method, string id, JObject args, JObject answer)
    {
        List<JObject> competitions = Documents("competition").Where(c => id == null || (string)c["id"] == id).ToList();
        if (id != null && competitions.Count == 0)
        {
            return 404;
        }
        if (method == "PUT")
        {
            string teamId = (string)args["team_id"];
            if (!competitions[0]["teams"].Any(team => (string)team["team_id"] == teamId))
            {
                return 404;
            }
            JObject added = (JObject)(s_store["competitions"][id] ?? (s_store["competitions"][id] = new JObject()));
            added[teamId] = (int)(added[teamId] ?? 0) + (int)args["score"];
            Save();
            competitions = Documents("competition").Where(c => (string)c["id"] == id).ToList();
        }
        answer["hits"] = new JArray(competitions);
        return 200;
    }

    /// <summary>
    /// A PUT records a level's stars and score and raises the player's current level; a GET
    /// answers the player's progress with the friend collection and each friend's progress as
    /// helpers, keyed "{id}_player_friend_collection" and "{facebookId}_tens_player_adventure_progress".
    /// </summary>
    private static int AdventureProgress(string method, JObject player, JObject args, JObject answer)
    {
        JObject progress = Owned((string)player["id"], "adventure-progress", (string)player["id"], method == "PUT");
        if (method == "PUT")
        {
            progress["object_type"] = "tens_player_adventure_progress";
            progress["facebook_id"] = player["facebook_id"];
            progress["current_level"] = Math.Max((int)(progress["current_level"] ?? 0), (int)args["level_id"]);
            progress["levels"] = progress["levels"] ?? new JObject();
            progress["levels"][(string)args["level_id"]] = new JObject(new JProperty("max_stars", args["max_stars"]), new JProperty("high_score", args["high_score"]));
            Save();
            return Answer(answer, progress);
        }

        JObject helpers = new JObject();
        JArray friendIds = new JArray();
        foreach (JObject friend in s_store["players"].Values().OfType<JObject>())
        {
            string facebookId = (string)friend["facebook_id"];
            if (facebookId == null || (string)friend["id"] == (string)player["id"])
            {
                continue;
            }
            friendIds.Add(facebookId);
            JObject friendProgress = Owned((string)friend["id"], "adventure-progress", (string)friend["id"], false);
            if (friendProgress != null)
            {
                JObject helper = new JObject(friendProgress);
                helper["facebook_id"] = facebookId;
                helpers[facebookId + "_tens_player_adventure_progress"] = helper;
            }
        }
        helpers[player["id"] + "_player_friend_collection"] = new JObject(new JProperty("object_type", "player_friend_collection"), new JProperty("id", player["id"] + "_player_friend_collection"), new JProperty("facebook_friend_ids", friendIds));
        answer["hits"] = new JArray(progress != null ? new[] { progress } : new JObject[0]);
        answer["helpers"] = helpers;
        return 200;
    }

    private static int Collection(string method, string collection, string id, string playerId, JObject args, JObject answer)
    {
        string type = collection.Replace('-', '_');
        if (method != "GET")
        {
            JObject document = Owned(playerId, collection, id ?? playerId, true);
            document.RemoveAll();
            document.Merge(args);
            document["object_type"] = type.EndsWith("s") ? type.Substring(0, type.Length - 1) : type;
            document["id"] = id ?? playerId;
            Save();
            return Answer(answer, document);
        }

        List<JObject> found = Documents(type).Concat(type.EndsWith("s") ? Documents(type.TrimEnd('s')) : new JObject[0]).ToList();
        JObject owned = playerId != null ? s_store["owned"][playerId]?[collection] as JObject : null;
        if (owned != null)
        {
            found.AddRange(owned.Values().OfType<JObject>());
        }
        found = found.Where(d => id == null || (string)d["id"] == id).ToList();
        if (id != null && found.Count == 0)
        {
            return 404;
        }
        answer["hits"] = new JArray(found);
        return 200;
    }

    /// <summary>
    /// The data file's documents of a type, in answer form: "type" becomes "object_type" and
    /// "objectID" becomes "id"; a competition gets its added scores and "ms_remaining".
    /// </summary>
    private static IEnumerable<JObject> Documents(string type)
    {
        foreach (JObject document in s_data["documents"].OfType<JObject>().Where(d => (string)d["type"] == type))
        {
            JObject wire = new JObject(document);
            wire.Remove("type");
            wire.Remove("objectID");
            wire["object_type"] = type;
            wire["id"] = document["objectID"];
            if (type == "competition")
            {
                JObject added = s_store["competitions"][(string)wire["id"]] as JObject;
                foreach (JObject team in wire["teams"].OfType<JObject>())
                {
                    team["score"] = (int)team["score"] + (int)(added?[(string)team["team_id"]] ?? 0);
                }
                wire["ms_remaining"] = Math.Max(0L, (long)wire["end"] - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
            }
            yield return wire;
        }
    }

    private static JObject Owned(string playerId, string collection, string id, bool create)
    {
        JObject players = (JObject)s_store["owned"];
        JObject documents = (players[playerId]?[collection] as JObject);
        if (documents == null && create)
        {
            players[playerId] = players[playerId] ?? new JObject();
            players[playerId][collection] = documents = new JObject();
        }
        if (documents != null && documents[id] == null && create)
        {
            documents[id] = new JObject();
        }
        return documents?[id] as JObject;
    }

    private static int Answer(JObject answer, JObject hit)
    {
        answer["hits"] = new JArray(hit);
        return 200;
    }

    private static bool IsOlder(string version, string minimum)
    {
        if (string.IsNullOrEmpty(version) || string.IsNullOrEmpty(minimum))
        {
            return false;
        }
        int[] a = version.Split('.').Select(p => int.TryParse(p, out int n) ? n : 0).ToArray();
        int[] b = minimum.Split('.').Select(p => int.TryParse(p, out int n) ? n : 0).ToArray();
        for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
        {
            int x = i < a.Length ? a[i] : 0;
            int y = i < b.Length ? b[i] : 0;
            if (x != y)
            {
                return x < y;
            }
        }
        return false;
    }

    /// <summary>
    /// Reads the data file, and the written state of the current data folder, whenever the
    /// folder changes (a new player profile or test).
    /// </summary>
    private static void Load()
    {
        string folder = UnityEngine.Application.persistentDataPath;
        if (s_loadedFor == folder)
        {
            return;
        }
        s_loadedFor = folder;
        s_data = Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, DATA_FILE)));
        string storePath = Path.Combine(folder, STORE_FILE);
        s_store = File.Exists(storePath) ? Parse(File.ReadAllText(storePath)) : new JObject();
        foreach (string part in new[] { "players", "owned", "competitions" })
        {
            s_store[part] = s_store[part] ?? new JObject();
        }
    }

    private static void Save()
    {
        Directory.CreateDirectory(s_loadedFor);
        File.WriteAllText(Path.Combine(s_loadedFor, STORE_FILE), s_store.ToString());
    }

    private static JObject Parse(string json)
    {
        JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
        return JObject.Load(reader);
    }
}
