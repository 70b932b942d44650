// Stands in for the game's server (the web service behind CoreServerSettings.serverURL): users, sessions, saves, clans, friends and inboxes in memory (kept in StateFile when one is named), one handler per command the client posts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// Listens on 127.0.0.1:port. Each POST carries the form fields data (the call's parameters
    /// as JSON) and data2 (hex MD5 of data + the server hash, as CallSecuritySigner signs). The
    /// reply is a JSON object with result (1 = ok), errorCode and the fields the client reads.
    /// </summary>
    public partial class GameServer : IDisposable
    {
        // The client's zaltanix.ErrorCodes that the server sends.
        public const int ResultCallError = 5;
        public const int ResultSessionNotFound = 6;

        private class User
        {
            public string Id;
            public string Country;
            public readonly Dictionary<string, string> Saves = new Dictionary<string, string>();
            public readonly HashSet<string> Tids = new HashSet<string>();
            /// <summary>The player's data (the client's dynamic model) that the login reply carries.</summary>
            public JObject Data;
            /// <summary>The player's resources (gold, gems...) that the login reply's user model carries.</summary>
            public JObject Resources;
            /// <summary>When the player registered (unix seconds), the user model's first_session.</summary>
            public int FirstSession;
            /// <summary>When the player last left a clan, the user model's clanLeaveDate.</summary>
            public int ClanLeaveDate;
        }

        private class Request
        {
            public JObject Data;
            public User User;
            public IPEndPoint Remote;
        }

        private readonly string _serverHash;
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Func<Request, JObject>> _handlers;
        private readonly HashSet<string> _withoutSession = new HashSet<string> { "Echo/Echo", "User/Register", "User/Login", "User/GeoIp", "CombatLog/RefreshData" };
        private readonly Dictionary<string, User> _users = new Dictionary<string, User>();
        private readonly Dictionary<string, User> _sessions = new Dictionary<string, User>();
        private readonly Dictionary<string, List<string>> _chat = new Dictionary<string, List<string>>();
        private readonly object _lock = new object();
        private Thread _thread;
        private readonly Dictionary<string, string> _bundles = new Dictionary<string, string>();

        /// <summary>The static data bundle the login reply names (with its MD5); GET Bundles/NAME serves it.</summary>
        public string DataBundle { get; set; } = "gamedata";

        /// <summary>The file users, sessions, saves, clans, friends and inboxes are kept in, read at Start and written after each command (null: memory only).</summary>
        public string StateFile { get; set; }

        /// <summary>The state file's default place: the user's local application data.</summary>
        public static string DefaultStateFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zaltanix", "IdleMarket", "gameserver.json");

        public int Port { get; }
        public string Url => "http://127.0.0.1:" + Port + "/";
        /// <summary>Commands received, in order, signed or not.</summary>
        public List<string> Received { get; } = new List<string>();

        public GameServer(int port, string serverHash = "")
        {
            Port = port;
            _serverHash = serverHash ?? "";
            _listener.Prefixes.Add(Url);
            _handlers = new Dictionary<string, Func<Request, JObject>>
            {
                { "Echo/Echo", r => new JObject { ["voice"] = r.Data["voice"] } },
                { "User/Register", Register },
                { "User/Login", Login },
                { "User/GeoIp", r => new JObject { ["country"] = IPAddress.IsLoopback(r.Remote.Address) ? "ZZ" : "" } },
                { "User/RefreshSession", Ok },
                { "Save/SaveData", SaveData },
                { "Save/LoadData", r => new JObject { ["body"] = r.User.Saves.TryGetValue((string)r.Data["data_name"] ?? "", out var body) ? body : "" } },
                { "Chat/AddMessage", AddMessage },
                { "Chat/GetHistory", GetHistory },
                { "InApp/Buy", r => { var tid = Guid.NewGuid().ToString("N"); r.User.Tids.Add(tid); return new JObject { ["tid"] = tid }; } },
                { "InApp/TestTid", r => new JObject { ["v"] = r.User.Tids.Contains((string)r.Data["tid"] ?? "") } },
                { "Chests/OpenInstantly", NoPrizes },
                { "Chests/FinishOpen", NoPrizes },
                { "Chests/FinishOpenFree", NoPrizes },
                { "Chests/FinishOpenInstantly", NoPrizes },
                { "Quests/Claim", ClaimQuest },
                { "Sales/Purchase", r => new JObject { ["noSales"] = true, ["prizes"] = new JArray() } },
            };
            // Commands whose replies the client reads nothing from but result and errorCode.
            foreach (var command in new[] {
                "Chests/StartOpen", "InApp/InGame", "InApp/LevelUpPremium",
                "Buildings/Create", "Buildings/CreateInstantly", "Buildings/CreateMainBuilding", "Buildings/LevelUp",
                "Buildings/LevelUpInstantly", "Buildings/CancelLevelUp", "Buildings/FinishLevelUp",
                "Buildings/FinishLevelUpInstantly", "Buildings/Produce", "Buildings/Collect", "Buildings/Boost",
                "Friends/Invite", "Friends/Accept", "Friends/Cancel", "Friends/Remove", "Friends/Refresh", "Friends/SendGift",
                "Inventory/CraftItem", "Inventory/Move", "Inventory/Swap", "Inventory/Remove", "Inventory/ImproveItem",
                "InBox/Refresh", "InBox/Claim", "InBox/Delete", "Progress/Set", "Quests/Refresh",
                "Ranking/Refresh", "User/CheckLink", "User/UpdateLink", "User/ConvertResource", "User/UpdateToken",
                "Zensabex/RegisterClick", "Zensabex/RegisterClickInstall",
                "Zensabex/RegisterImpression", "Clan/CreateClan", "Clan/FindClan", "Clan/FindSuggestions",
                "Clan/GetClanInfo", "Clan/JoinClan", "Clan/KickPlayer", "Clan/LeaveClan", "Clan/UpdateClanVisuals",
                "CombatLog/RefreshData" })
                _handlers[command] = Ok;
            AddSocialHandlers();
            AddInventoryHandlers();
            AddPurchaseHandlers();
            AddPromotionHandlers();
            AddVipHandlers();
            AddSalesHandlers();
            AddGachaHandlers();
            AddPlayerDataHandlers();
            // The bundles the game ships (Resources/Bundles/NAME.json beside the program).
            string bundles = Path.Combine(AppContext.BaseDirectory, "Resources", "Bundles");
            if (Directory.Exists(bundles))
                foreach (string file in Directory.GetFiles(bundles, "*.json"))
                    _bundles[Path.GetFileNameWithoutExtension(file)] = File.ReadAllText(file);
        }

        /// <summary>Holds (or replaces) a data bundle's content.</summary>
        public void PutBundle(string name, string content)
        {
            lock (_lock) _bundles[name] = content;
        }

        public void Start()
        {
            LoadState();
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        public void Dispose() => Stop();

        /// <summary>Forgets every session, as a server restart would.</summary>
        public void ExpireSessions()
        {
            lock (_lock) _sessions.Clear();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                try { Answer(context); }
                catch (Exception) { context.Response.Abort(); }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string command = context.Request.Url.AbsolutePath.Trim('/');
            if (context.Request.HttpMethod == "GET")
            {
                AnswerBundle(context, command);
                return;
            }
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var form = ParseForm(body);
            form.TryGetValue("data", out string data);
            form.TryGetValue("data2", out string sign);

            int status = 200;
            JObject reply;
            lock (_lock)
            {
                Received.Add(command);
                if (data == null || sign != Md5(data + _serverHash))
                {
                    status = 403;
                    reply = Error(ResultCallError);
                }
                else if (!_handlers.TryGetValue(command, out var handler))
                {
                    status = 404;
                    reply = Error(ResultCallError);
                }
                else
                {
                    var request = new Request { Data = JObject.Parse(data), Remote = context.Request.RemoteEndPoint };
                    if (!_withoutSession.Contains(command) && !_sessions.TryGetValue((string)request.Data["session"] ?? "", out request.User))
                        reply = Error(ResultSessionNotFound);
                    else
                        reply = handler(request) ?? Error(ResultCallError);
                    SaveState();
                }
            }
            if (reply["result"] == null)
            {
                reply["result"] = 1;
                reply["errorCode"] = 0;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToString(Newtonsoft.Json.Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private void AnswerBundle(HttpListenerContext context, string path)
        {
            string content = null;
            lock (_lock)
            {
                Received.Add(path);
                if (path.StartsWith("Bundles/"))
                    _bundles.TryGetValue(path.Substring("Bundles/".Length), out content);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(content ?? "");
            if (path.StartsWith("Media/") && _media.TryGetValue(path.Substring("Media/".Length), out byte[] media))
                (content, bytes) = ("", media);
            context.Response.StatusCode = content == null ? 404 : 200;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private void SaveState()
        {
            if (StateFile == null) return;
            var state = new JObject
            {
                ["users"] = JObject.FromObject(_users),
                ["sessions"] = new JObject(_sessions.Select(s => new JProperty(s.Key, s.Value.Id))),
                ["clans"] = JObject.FromObject(_clans), ["clanOf"] = JObject.FromObject(_clanOf),
                ["inboxes"] = JObject.FromObject(_inboxes), ["friends"] = JObject.FromObject(_friends),
            };
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(StateFile)));
            File.WriteAllText(StateFile, state.ToString(Newtonsoft.Json.Formatting.None));
        }

        private void LoadState()
        {
            if (StateFile == null || !File.Exists(StateFile)) return;
            var state = JObject.Parse(File.ReadAllText(StateFile));
            foreach (var user in ((JObject)state["users"]).Properties())
            {
                _users[user.Name] = user.Value.ToObject<User>();
                // The campaigns' video is served at this run's address.
                if (_users[user.Name].Data?["zensabex"] != null) _users[user.Name].Data["zensabex"] = NewPlayerCampaigns();
            }
            foreach (var session in ((JObject)state["sessions"]).Properties())
                if (_users.TryGetValue((string)session.Value, out var user)) _sessions[session.Name] = user;
            foreach (var clan in (state["clans"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>()) _clans[clan.Name] = (JObject)clan.Value;
            foreach (var member in (state["clanOf"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>()) _clanOf[member.Name] = (string)member.Value;
            foreach (var inbox in (state["inboxes"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>()) _inboxes[inbox.Name] = (JObject)inbox.Value;
            foreach (var friends in (state["friends"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>()) _friends[friends.Name] = friends.Value.ToObject<HashSet<string>>();
        }

        private JObject Register(Request r)
        {
            var user = new User { Id = Guid.NewGuid().ToString("N"), Country = (string)r.Data["country"] ?? "", FirstSession = Now };
            // A new player starts with the main character (under the model's main_player_id; its id,
            // which the warehouse keeps it under, is "MAIN_PLAYER-" plus the user id) and
            // its bag, which holds an amulet and the wood a second one is crafted from, its (empty)
            // equipment, a base storage holding another amulet, and a
            // closed wooden chest.
            user.Data = new JObject
            {
                ["players"] = new JObject { [user.Id] = new JObject() },
                ["main_player_id"] = "MAIN_PLAYER",
                ["characters"] = new JObject { ["MAIN_PLAYER"] = JObject.Parse("{\"id\":\"MAIN_PLAYER-" + user.Id + "\",\"templateId\":\"hero\",\"level\":1,\"inventories\":[\"bag1\",\"equipment1\"]}") },
                ["inventories"] = JObject.Parse("{\"bag1\":{\"id\":\"bag1\",\"templateId\":\"bag\",\"slots\":[{\"position\":0,\"itemId\":\"amulet1\"},{\"position\":1,\"itemId\":\"wood1\"}]},"
                    + "\"equipment1\":{\"id\":\"equipment1\",\"templateId\":\"EQUIPMENT\",\"slots\":[]},"
                    + "\"base1\":{\"id\":\"base1\",\"templateId\":\"PLAYERBASE\",\"slots\":[{\"position\":0,\"itemId\":\"amulet2\"}]}}"),
                ["items"] = JObject.Parse("{\"amulet1\":{\"id\":\"amulet1\",\"templateId\":\"amulet\",\"quantity\":1,\"stats_modified\":[\"MAX_HP\"],\"stats_modified_values\":[\"%10\"]},"
                    + "\"amulet2\":{\"id\":\"amulet2\",\"templateId\":\"amulet\",\"quantity\":1,\"stats_modified\":[\"MAX_HP\"],\"stats_modified_values\":[\"%10\"]},"
                    + "\"wood1\":{\"id\":\"wood1\",\"templateId\":\"wood\",\"quantity\":3,\"stats_modified\":[],\"stats_modified_values\":[]}}"),
                // ... and in the market's quest group, whose quests (the bundle's templates, in
                // order) start with nothing reached.
                ["questGroups"] = new JObject { ["MARKET_QUESTS"] = new JObject { ["id"] = "MARKET_QUESTS", ["template_id"] = "MARKET_QUESTS", ["quests"] = new JArray("quest1", "quest2") } },
                ["quests"] = JObject.Parse("{\"quest1\":{\"id\":\"quest1\",\"template_id\":\"Q_BUILD_FRUIT\",\"progress\":[0],\"visual_progress\":[\"\"],\"goal_start_amount\":[0],\"goal_completed\":[false]},"
                    + "\"quest2\":{\"id\":\"quest2\",\"template_id\":\"Q_REACH_MONEY\",\"progress\":[0],\"visual_progress\":[\"\"],\"goal_start_amount\":[0],\"goal_completed\":[false]}}"),
                ["playerChests"] = JObject.Parse("{\"chest1\":{\"id\":\"chest1\",\"templateId\":\"wood\"}}"),
                // ... and is offered the cross-promotion's campaigns.
                ["zensabex"] = NewPlayerCampaigns(),
            };
            DrawSale(user);
            _users[user.Id] = user;
            return NewSession(user);
        }

        private JObject Login(Request r)
        {
            if (!_users.TryGetValue((string)r.Data["id_user"] ?? "", out var user))
                return Error(ResultCallError);
            return NewSession(user);
        }

        private JObject NewSession(User user)
        {
            string session = Guid.NewGuid().ToString("N");
            _sessions[session] = user;
            var reply = new JObject { ["id_user"] = user.Id, ["session"] = session, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["data"] = user.Data };
            // The user model: the player's amount of each resource the data bundle lists (none yet for a new player).
            if (user.Resources == null)
            {
                user.Resources = new JObject();
                if (_bundles.TryGetValue(DataBundle, out string data) && JObject.Parse(data)["resources"] is JObject resources)
                    foreach (var resource in resources.Properties()) user.Resources[resource.Name] = 0;
            }
            _clanOf.TryGetValue(user.Id, out var clanId);
            reply["player"] = new JObject { ["id_user"] = user.Id, ["nick"] = user.Id, ["resources"] = user.Resources, ["first_session"] = user.FirstSession,
                ["clanId"] = clanId ?? "none", ["clanLeaveDate"] = user.ClanLeaveDate };
            if (_bundles.TryGetValue(DataBundle, out string bundle))
            {
                reply["gamedata"] = DataBundle;
                reply["gamedata_crc"] = Md5(bundle);
            }
            return reply;
        }

        private JObject SaveData(Request r)
        {
            r.User.Saves[(string)r.Data["data_name"] ?? ""] = (string)r.Data["body"] ?? "";
            return Ok(r);
        }

        /// <summary>
        /// A claimed quest leaves the player's data (its quests and its group's list); a claim
        /// that names no group or quest is refused.
        /// </summary>
        private JObject ClaimQuest(Request r)
        {
            string group = (string)r.Data["questGroup"], quest = (string)r.Data["questId"];
            if (string.IsNullOrEmpty(group) || string.IsNullOrEmpty(quest))
                return Error(ResultCallError);
            var player = r.User.Data;
            (player?["quests"] as JObject)?.Remove(quest);
            if (player?["questGroups"]?[group]?["quests"] is JArray list)
                foreach (var token in list.Where(t => (string)t == quest).ToList())
                    token.Remove();
            return Ok(r);
        }

        private JObject AddMessage(Request r)
        {
            string channel = (string)r.Data["channel"] ?? "";
            if (!_chat.TryGetValue(channel, out var messages))
                _chat[channel] = messages = new List<string>();
            messages.Insert(0, (string)r.Data["message"] ?? "");
            return Ok(r);
        }

        private JObject GetHistory(Request r)
        {
            string channel = (string)r.Data["channel"] ?? "";
            var messages = _chat.TryGetValue(channel, out var list) ? list : new List<string>();
            return new JObject { ["chat_history"] = new JArray(messages.ToArray()) };
        }

        private static JObject NoPrizes(Request r) => new JObject { ["prizes"] = new JArray() };

        private static JObject Ok(Request r) => new JObject();

        private static JObject Error(int code) => new JObject { ["result"] = 0, ["errorCode"] = code };

        private static Dictionary<string, string> ParseForm(string body)
        {
            return body.Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2))
                .ToDictionary(kv => WebUtility.UrlDecode(kv[0]), kv => kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "");
        }

        /// <summary>A port nothing listens on yet.</summary>
        public static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string Md5(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }
    }
}
