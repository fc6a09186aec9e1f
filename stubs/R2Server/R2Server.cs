// Stand-in for the game's own server (R2), which is not part of the project and is not rebuilt: a small
// HTTP server on 127.0.0.1 only (HttpListener) that answers the requests of the game's online classes
// (R2TimeSync, R2User, R2Account, R2Dump, R2Inventory, R2InAppPayments, R2Offerwall,
// R2TweakFileDownloader, LeaderboardController, ZALTAVANAnalytics) at the paths R2Settings builds, in the
// shape each caller parses. What it is sent (names taken, leaderboard players and scores, accounts,
// cloud dumps, inventories, payments, analytics events) is kept in memory for the life of the server.
// Payment verification always answers unverified. It holds no content (tweak) files and no offers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;

public class R2Server
{
    /// <summary>The id ("token") and name of the one leaderboard region the stand-in keeps.</summary>
    private const int WORLD_REGION_ID = 1;
    private const string WORLD_REGION_NAME = "World";
    private const int DEFAULT_LEADERBOARD_LIMIT = 10;

    private static readonly JsonSerializerOptions g_jsonOptions = new JsonSerializerOptions
    {
        // Keeps base64 ('+', '/') and names as they are: R2Dump reads the dump content straight out of
        // the text, without JSON unescaping.
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    private class LeaderboardPlayer
    {
        public string m_token;
        public string m_name;
        public bool m_hasScore;
        public int m_score;
        public string m_latitude;
        public string m_longitude;
    }

    private class Account
    {
        public string m_email;
        public string m_password;
        public string m_token;
    }

    private HttpListener m_listener;
    private Thread m_thread;
    private int m_port;
    private int m_nextToken = 1;

    /// <summary>The player name each app_uid has registered, and the app_uid holding each name.</summary>
    private readonly Dictionary<string, string> m_userNames = new Dictionary<string, string>();
    private readonly Dictionary<string, string> m_nameOwners = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>Words a player name may not hold, in any case.</summary>
    private static readonly string[] g_rudeWords = new string[] { "damn", "crap", "poop", "idiot" };

    /// <summary>Leaderboard players by identity (the app_uid) and by player token.</summary>
    private readonly Dictionary<string, LeaderboardPlayer> m_playersByIdentity = new Dictionary<string, LeaderboardPlayer>();
    private readonly Dictionary<string, LeaderboardPlayer> m_playersByToken = new Dictionary<string, LeaderboardPlayer>();

    /// <summary>Cloud accounts by email, and the dump last stored for each account token.</summary>
    private readonly Dictionary<string, Account> m_accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> m_dumps = new Dictionary<string, string>();

    /// <summary>Item balances by app_uid.</summary>
    private readonly Dictionary<string, Dictionary<string, int>> m_inventories = new Dictionary<string, Dictionary<string, int>>();

    /// <summary>Payment verification requests and analytics events, as sent.</summary>
    private readonly List<string> m_payments = new List<string>();
    private readonly List<Dictionary<string, string>> m_events = new List<Dictionary<string, string>>();

    /// <summary>How far the server's clock is ahead of this machine's, in seconds.</summary>
    public int ClockOffsetSeconds { get; set; }

    /// <summary>The port served on, once started.</summary>
    public int Port
    {
        get { return m_port; }
    }

    /// <summary>The base URL to put in R2Settings' server URL fields, e.g. "http://127.0.0.1:5000".</summary>
    public string Url
    {
        get { return "http://127.0.0.1:" + m_port.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>Starts serving on 127.0.0.1 at port, or at a free port when port is 0.</summary>
    public void Start(int port)
    {
        if (m_listener != null)
        {
            throw new InvalidOperationException("R2Server is already started");
        }

        m_port = (port != 0) ? port : FreePort();
        m_listener = new HttpListener();
        m_listener.Prefixes.Add(Url + "/");
        m_listener.Start();

        m_thread = new Thread(Serve);
        m_thread.IsBackground = true;
        m_thread.Name = "R2Server";
        m_thread.Start();
    }

    /// <summary>Stops serving; what was kept is dropped with the server.</summary>
    public void Stop()
    {
        if (m_listener == null)
        {
            return;
        }

        m_listener.Close();
        m_thread.Join();
        m_listener = null;
        m_thread = null;
    }

    private static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Answers the requests one at a time until the listener is closed.</summary>
    private void Serve()
    {
        HttpListener listener = m_listener;
        while (true)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                // Closed by Stop.
                return;
            }

            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.WriteLine("R2Server: " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " failed: " + e.Message);
                try
                {
                    Reply(context, 500, Meta(500, "server error"));
                }
                catch (Exception)
                {
                }
            }
        }
    }

    private void Answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string method = request.HttpMethod;
        string path = request.Url.AbsolutePath;
        Dictionary<string, string> query = ParseQuery(request.Url.Query);
        JsonObject body = null;
        if (request.HasEntityBody)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = ParseBody(reader.ReadToEnd());
            }
        }

        Match match;
        if (method == "GET" && Regex.IsMatch(path, "^/v1/sync/?$"))
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ClockOffsetSeconds;
            ReplyText(context, 200, now.ToString(CultureInfo.InvariantCulture), "text/plain");
        }
        else if (method == "GET" && Regex.IsMatch(path, "^/v1/content/?$"))
        {
            Reply(context, 404, Meta(404, "no content named " + Get(query, "name")));
        }
        else if (method == "GET" && Regex.IsMatch(path, "^/v1/content/version/?$"))
        {
            Reply(context, 404, Meta(404, "no content named " + Get(query, "name")));
        }
        else if (method == "POST" && (match = Regex.Match(path, "^/v1/inventory/(purchase|consume)/?$")).Success)
        {
            Inventory(context, body, match.Groups[1].Value == "consume");
        }
        else if (method == "PUT" && Regex.IsMatch(path, "^/v1/user/?$"))
        {
            RegisterUserName(context, body);
        }
        else if (method == "GET" && Regex.IsMatch(path, "^/v3/apps/[^/]*/users/[^/]*/offer_walls\\.json$"))
        {
            JsonObject recommendations = new JsonObject();
            recommendations["data"] = new JsonArray();
            Reply(context, 200, Ok("recommendations", recommendations));
        }
        else if (method == "POST" && (match = Regex.Match(path, "^/v3/rpc/account/(create|authenticate|reset_password|change_password)\\.json$")).Success)
        {
            AccountOperation(context, body, match.Groups[1].Value);
        }
        else if (method == "POST" && (match = Regex.Match(path, "^/v3/rpc/player/dump/(set|get)\\.json$")).Success)
        {
            Dump(context, body, match.Groups[1].Value == "set");
        }
        else if (method == "POST" && Regex.IsMatch(path, "^/api/v2/players/[^/]*/payment/verification/?$"))
        {
            m_payments.Add(body != null ? body.ToJsonString() : string.Empty);
            JsonObject verification = new JsonObject();
            verification["verified"] = false;
            Reply(context, 200, verification);
        }
        else if (method == "POST" && Regex.IsMatch(path, "^/api/v2/games/[^/]*/identify/?$"))
        {
            Identify(context, body);
        }
        else if (method == "POST" && (match = Regex.Match(path, "^/api/v2/games/[^/]*/players/([^/]*)/events/?$")).Success)
        {
            LeaderboardEvent(context, body, match.Groups[1].Value);
        }
        else if (method == "GET" && (match = Regex.Match(path, "^/api/v2/players/([^/]*)/games/[^/]*/local_leaderboards/?$")).Success)
        {
            PlayerLeaderboards(context, match.Groups[1].Value);
        }
        else if (method == "GET" && (match = Regex.Match(path, "^/api/v2/games/[^/]*/local_leaderboards(?:/([^/]+))?/?$")).Success)
        {
            RegionLeaderboards(context, match.Groups[1].Success ? match.Groups[1].Value : null, query);
        }
        else if (method == "GET" && Regex.IsMatch(path, "/v1/track/?$"))
        {
            m_events.Add(query);
            Reply(context, 200, Meta(200, null));
        }
        else
        {
            Reply(context, 404, Meta(404, "no such request: " + method + " " + path));
        }
    }

    // ---- user names (R2User) ----

    /// <summary>
    /// A name holding a word of g_rudeWords is "NOT PERMITTED"; a name held by another app_uid is
    /// "NOT AVAILABLE"; the name this app_uid already holds is "ALREADY UP-TO-DATE"; a new name for an
    /// app_uid that had one is "UPDATED" (the old one is freed); a first name is "CREATED".
    /// </summary>
    private void RegisterUserName(HttpListenerContext context, JsonObject body)
    {
        string appUid = GetString(body, "app_uid");
        string name = GetString(body, "name");
        if (string.IsNullOrEmpty(appUid) || name == null)
        {
            Reply(context, 400, Meta(400, "app_uid and name are required"));
            return;
        }

        string status;
        string owner;
        string current;
        m_userNames.TryGetValue(appUid, out current);
        if (Array.Exists(g_rudeWords, word => name.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0))
        {
            status = "NOT PERMITTED";
        }
        else if (m_nameOwners.TryGetValue(name, out owner) && owner != appUid)
        {
            status = "NOT AVAILABLE";
        }
        else if (current == name)
        {
            status = "ALREADY UP-TO-DATE";
        }
        else
        {
            status = (current != null) ? "UPDATED" : "CREATED";
            if (current != null)
            {
                m_nameOwners.Remove(current);
            }
            m_userNames[appUid] = name;
            m_nameOwners[name] = appUid;
        }

        JsonObject response = new JsonObject();
        response["status"] = status;
        response["name"] = name;
        Reply(context, 200, Ok(response));
    }

    // ---- leaderboards (LeaderboardController) ----

    /// <summary>The player token for the identity (an app_uid), made on first sight; the name is updated.</summary>
    private void Identify(HttpListenerContext context, JsonObject body)
    {
        string identity = GetString(body, "identity");
        if (string.IsNullOrEmpty(identity))
        {
            Reply(context, 400, Meta(400, "identity is required"));
            return;
        }

        LeaderboardPlayer player;
        if (!m_playersByIdentity.TryGetValue(identity, out player))
        {
            player = new LeaderboardPlayer();
            player.m_token = NewToken("player");
            m_playersByIdentity[identity] = player;
            m_playersByToken[player.m_token] = player;
        }
        string name = GetString(body, "name");
        if (name != null)
        {
            player.m_name = name;
        }

        // The caller looks for the one "token" key at any depth of the answer.
        JsonObject playerTable = new JsonObject();
        playerTable["token"] = player.m_token;
        playerTable["name"] = player.m_name;
        Reply(context, 200, Ok("player", playerTable));
    }

    /// <summary>The event's war points become the player's score, and its location the player's.</summary>
    private void LeaderboardEvent(HttpListenerContext context, JsonObject body, string playerToken)
    {
        LeaderboardPlayer player;
        if (!m_playersByToken.TryGetValue(playerToken, out player))
        {
            Reply(context, 404, Meta(404, "unknown player"));
            return;
        }

        JsonObject data = (body != null) ? body["data"] as JsonObject : null;
        int score;
        if (!int.TryParse(GetString(data, "war_points"), NumberStyles.Integer, CultureInfo.InvariantCulture, out score))
        {
            Reply(context, 400, Meta(400, "data.war_points is required"));
            return;
        }

        JsonObject location = body["location"] as JsonObject;
        player.m_hasScore = true;
        player.m_score = score;
        player.m_latitude = GetString(location, "latitude");
        player.m_longitude = GetString(location, "longitude");
        Reply(context, 200, Ok(new JsonObject()));
    }

    /// <summary>The leaderboards the player is on (with the player's own entry): none before a score.</summary>
    private void PlayerLeaderboards(HttpListenerContext context, string playerToken)
    {
        LeaderboardPlayer player;
        if (!m_playersByToken.TryGetValue(playerToken, out player))
        {
            Reply(context, 404, Meta(404, "unknown player"));
            return;
        }

        JsonArray response = new JsonArray();
        if (player.m_hasScore)
        {
            response.Add(WorldLeaderboard(DEFAULT_LEADERBOARD_LIMIT, player));
        }
        Reply(context, 200, Ok(response));
    }

    /// <summary>The region (with its sub-regions) and its leaderboard; the world when no region is given.</summary>
    private void RegionLeaderboards(HttpListenerContext context, string regionId, Dictionary<string, string> query)
    {
        if (regionId != null && regionId != WORLD_REGION_ID.ToString(CultureInfo.InvariantCulture))
        {
            Reply(context, 404, Meta(404, "unknown region " + regionId));
            return;
        }

        int limit;
        if (!int.TryParse(Get(query, "limit"), NumberStyles.Integer, CultureInfo.InvariantCulture, out limit) || limit < 0)
        {
            limit = DEFAULT_LEADERBOARD_LIMIT;
        }

        JsonObject subRegions = new JsonObject();
        subRegions["total"] = 0;
        subRegions["data"] = new JsonArray();
        JsonObject region = new JsonObject();
        region["kind"] = "region";
        region["name"] = WORLD_REGION_NAME;
        region["token"] = WORLD_REGION_ID;
        region["lat"] = null;
        region["lon"] = null;
        region["entries"] = subRegions;

        JsonArray response = new JsonArray();
        response.Add(region);
        response.Add(WorldLeaderboard(limit, null));
        Reply(context, 200, Ok(response));
    }

    /// <summary>The world's scores, best first, ordinals from 1; with the player's own entry when given.</summary>
    private JsonObject WorldLeaderboard(int limit, LeaderboardPlayer player)
    {
        List<LeaderboardPlayer> ranked = new List<LeaderboardPlayer>();
        foreach (LeaderboardPlayer scored in m_playersByToken.Values)
        {
            if (scored.m_hasScore)
            {
                ranked.Add(scored);
            }
        }
        ranked.Sort(delegate (LeaderboardPlayer a, LeaderboardPlayer b)
        {
            int byScore = b.m_score.CompareTo(a.m_score);
            return (byScore != 0) ? byScore : string.CompareOrdinal(a.m_token, b.m_token);
        });

        JsonArray data = new JsonArray();
        for (int i = 0; i < ranked.Count && i < limit; ++i)
        {
            data.Add(Entry(ranked[i], i + 1));
        }
        JsonObject entries = new JsonObject();
        entries["total"] = ranked.Count;
        entries["data"] = data;

        JsonObject leaderboard = new JsonObject();
        leaderboard["kind"] = "player";
        leaderboard["name"] = WORLD_REGION_NAME;
        leaderboard["token"] = WORLD_REGION_ID;
        leaderboard["description"] = "War points across the world";
        leaderboard["units"] = "war_points";
        leaderboard["entries"] = entries;
        if (player != null)
        {
            leaderboard["player"] = Entry(player, ranked.IndexOf(player) + 1);
        }
        return leaderboard;
    }

    private static JsonObject Entry(LeaderboardPlayer player, int ordinal)
    {
        JsonObject entry = new JsonObject();
        entry["score"] = player.m_score;
        entry["ordinal"] = ordinal;
        entry["name"] = player.m_name;
        entry["token"] = player.m_token;
        entry["lat"] = player.m_latitude;
        entry["lon"] = player.m_longitude;
        return entry;
    }

    // ---- cloud accounts and dumps (R2Account, R2Dump) ----

    /// <summary>
    /// create: 422 when the email is taken. authenticate, reset_password and change_password: 401 for an
    /// unknown email or a wrong password. No mail is sent for a reset.
    /// </summary>
    private void AccountOperation(HttpListenerContext context, JsonObject body, string operation)
    {
        JsonObject accountTable = (body != null) ? body["account"] as JsonObject : null;
        string email = GetString(accountTable, "email");
        string password = GetString(accountTable, "password");
        if (string.IsNullOrEmpty(email))
        {
            Reply(context, 400, Meta(400, "account.email is required"));
            return;
        }

        Account account;
        m_accounts.TryGetValue(email, out account);

        if (operation == "create")
        {
            if (account != null)
            {
                Reply(context, 422, Meta(422, "email taken"));
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                Reply(context, 400, Meta(400, "account.password is required"));
                return;
            }
            account = new Account();
            account.m_email = email;
            account.m_password = password;
            account.m_token = NewToken("account");
            m_accounts[email] = account;
            ReplyAccount(context, account);
            return;
        }

        if (account == null)
        {
            Reply(context, 401, Meta(401, "unknown email"));
            return;
        }

        if (operation == "reset_password")
        {
            Reply(context, 200, Ok("result", "sent"));
            return;
        }

        if (password != account.m_password)
        {
            Reply(context, 401, Meta(401, "wrong password"));
            return;
        }

        if (operation == "authenticate")
        {
            ReplyAccount(context, account);
            return;
        }

        string newPassword = GetString(accountTable, "new_password");
        if (string.IsNullOrEmpty(newPassword))
        {
            Reply(context, 400, Meta(400, "account.new_password is required"));
            return;
        }
        account.m_password = newPassword;
        Reply(context, 200, Ok("result", "changed"));
    }

    private void ReplyAccount(HttpListenerContext context, Account account)
    {
        JsonObject accountTable = new JsonObject();
        accountTable["email"] = account.m_email;
        accountTable["token"] = account.m_token;
        Reply(context, 200, Ok("account", accountTable));
    }

    /// <summary>set keeps the content for the account; get gives it back, or 500 when none was set.</summary>
    private void Dump(HttpListenerContext context, JsonObject body, bool set)
    {
        JsonObject accountTable = (body != null) ? body["account"] as JsonObject : null;
        string accountToken = GetString(accountTable, "token");
        bool known = false;
        foreach (Account account in m_accounts.Values)
        {
            known |= (accountToken != null && account.m_token == accountToken);
        }
        if (!known)
        {
            Reply(context, 401, Meta(401, "unknown account"));
            return;
        }

        if (set)
        {
            string content = GetString(body, "content");
            if (content == null)
            {
                Reply(context, 400, Meta(400, "content is required"));
                return;
            }
            m_dumps[accountToken] = content;
            Reply(context, 200, Ok("result", "stored"));
            return;
        }

        string dump;
        if (!m_dumps.TryGetValue(accountToken, out dump))
        {
            Reply(context, 500, Meta(500, "no dump stored"));
            return;
        }
        Reply(context, 200, Ok("content", dump));
    }

    // ---- inventory (R2Inventory) ----

    /// <summary>
    /// A purchase adds the amounts to the app_uid's balances, a consume takes them off (down to 0, no
    /// further); the answer carries all the balances.
    /// </summary>
    private void Inventory(HttpListenerContext context, JsonObject body, bool consume)
    {
        string appUid = GetString(body, "app_uid");
        JsonObject items = (body != null) ? body[consume ? "consume" : "purchase"] as JsonObject : null;
        if (string.IsNullOrEmpty(appUid) || items == null)
        {
            Reply(context, 400, Meta(400, "app_uid and " + (consume ? "consume" : "purchase") + " are required"));
            return;
        }

        Dictionary<string, int> balances;
        if (!m_inventories.TryGetValue(appUid, out balances))
        {
            balances = new Dictionary<string, int>();
            m_inventories[appUid] = balances;
        }

        foreach (KeyValuePair<string, JsonNode> item in items)
        {
            int amount;
            if (!int.TryParse(GetString(items, item.Key), NumberStyles.Integer, CultureInfo.InvariantCulture, out amount))
            {
                Reply(context, 400, Meta(400, "bad amount for " + item.Key));
                return;
            }
            int balance;
            balances.TryGetValue(item.Key, out balance);
            balances[item.Key] = consume ? Math.Max(0, balance - amount) : balance + amount;
        }

        JsonObject inventory = new JsonObject();
        foreach (KeyValuePair<string, int> balance in balances)
        {
            inventory[balance.Key] = balance.Value;
        }
        Reply(context, 200, Ok("inventory", inventory));
    }

    // ---- helpers ----

    private string NewToken(string kind)
    {
        string token = kind + m_nextToken.ToString(CultureInfo.InvariantCulture) + Guid.NewGuid().ToString("N").Substring(0, 8);
        m_nextToken++;
        return token;
    }

    /// <summary>{"meta":{"status":status[,"message":message]}}</summary>
    private static JsonObject Meta(int status, string message)
    {
        JsonObject meta = new JsonObject();
        meta["status"] = status;
        if (message != null)
        {
            meta["message"] = message;
        }
        JsonObject answer = new JsonObject();
        answer["meta"] = meta;
        return answer;
    }

    /// <summary>{"meta":{"status":200},"response":response}</summary>
    private static JsonObject Ok(JsonNode response)
    {
        JsonObject answer = Meta(200, null);
        answer["response"] = response;
        return answer;
    }

    /// <summary>{"meta":{"status":200},"response":{key:value}}</summary>
    private static JsonObject Ok(string key, JsonNode value)
    {
        JsonObject response = new JsonObject();
        response[key] = value;
        return Ok(response);
    }

    private static void Reply(HttpListenerContext context, int status, JsonObject answer)
    {
        ReplyText(context, status, answer.ToJsonString(g_jsonOptions), "application/json; charset=utf-8");
    }

    private static void ReplyText(HttpListenerContext context, int status, string text, string contentType)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        context.Response.StatusCode = status;
        context.Response.ContentType = contentType;
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }

    private static JsonObject ParseBody(string text)
    {
        try
        {
            return JsonNode.Parse(text) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>A string or number value of the table as text; null when absent or of another kind.</summary>
    private static string GetString(JsonObject table, string key)
    {
        if (table == null)
        {
            return null;
        }
        JsonValue value = table[key] as JsonValue;
        if (value == null)
        {
            return null;
        }
        JsonElement element = value.GetValue<JsonElement>();
        if (element.ValueKind == JsonValueKind.String)
        {
            return element.GetString();
        }
        if (element.ValueKind == JsonValueKind.Number)
        {
            return element.GetRawText();
        }
        return null;
    }

    private static Dictionary<string, string> ParseQuery(string queryText)
    {
        Dictionary<string, string> query = new Dictionary<string, string>();
        string text = queryText.StartsWith("?") ? queryText.Substring(1) : queryText;
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int equals = pair.IndexOf('=');
            string name = (equals >= 0) ? pair.Substring(0, equals) : pair;
            string value = (equals >= 0) ? pair.Substring(equals + 1) : string.Empty;
            query[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
        }
        return query;
    }

    private static string Get(Dictionary<string, string> query, string name)
    {
        string value;
        return query.TryGetValue(name, out value) ? value : null;
    }
}
