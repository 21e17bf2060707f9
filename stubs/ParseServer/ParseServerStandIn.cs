// Stand-in for the game's Parse server (its cloud functions, song list, IAP products, languages and media files; the real server is not available): in memory, on HttpListener at 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ParseServer
{
    public class ServerUser
    {
        public string objectId, username, displayName, providerId, providerUid, email, country;
        [JsonIgnore] public string password;
        public bool isAdmin;
        public int diamonds;
        public List<int> purchasedBalls = new List<int>();
        public List<string> unlockedSongs = new List<string>();
        public Dictionary<string, ServerAchievement> achievements = new Dictionary<string, ServerAchievement>();
        public Dictionary<string, string> info = new Dictionary<string, string>();
        [JsonIgnore] public Dictionary<string, ServerRecord> records = new Dictionary<string, ServerRecord>();
    }

    public class ServerAchievement { public int p; public bool s; }

    public class ServerRecord { public string songId; public int score, stars; }

    class ParseError : Exception
    {
        public readonly int code;
        public readonly object error;

        public ParseError(int code, object error) : base(error.ToString())
        {
            this.code = code; this.error = error;
        }
    }

    public class ParseServerStandIn
    {
        const int CODE_CLOUD_ERROR = 141, CODE_INVALID_LOGIN = 101, CODE_FIRST_LOGIN = 201, CODE_USER_EXISTED = 202, CODE_NOT_ENOUGH_DIAMOND = 1010;
        const string FILES = "/files/", FUNCTIONS = "/functions/";
        static readonly string defaultDataDir = Path.Combine(AppContext.BaseDirectory, "ParseServer", "data");

        readonly JObject data;
        public readonly string filesDir;
        public string baseUrl { get; private set; }
        public string appId { get { return (string)data["appId"]; } set { data["appId"] = value; } }

        readonly object sync = new object();
        readonly Dictionary<string, ServerUser> byId = new Dictionary<string, ServerUser>();
        readonly List<string> callLog = new List<string>();
        readonly Random random = new Random();
        HttpListener listener;

        public ParseServerStandIn(string dataDir = null)
        {
            dataDir = dataDir ?? defaultDataDir;
            data = JObject.Parse(File.ReadAllText(Path.Combine(dataDir, "server.json")));
            filesDir = Path.Combine(dataDir, "files");
        }

        public static int freePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void start(int port)
        {
            baseUrl = "http://127.0.0.1:" + port;
            listener = new HttpListener();
            listener.Prefixes.Add(baseUrl + "/");
            listener.Start();
            var l = listener;
            new Thread(() => loop(l)) { IsBackground = true, Name = "ParseServerStandIn" }.Start();
        }

        public void stop()
        {
            if (listener != null) listener.Close();
            listener = null;
        }

        // --- state for the tests ---
        public List<string> calls { get { lock (sync) return new List<string>(callLog); } }

        public ServerUser getUser(string uidOrUsername)
        {
            lock (sync)
            {
                ServerUser u;
                return byId.TryGetValue(uidOrUsername ?? "", out u) ? u : byId.Values.FirstOrDefault(x => x.username == uidOrUsername);
            }
        }

        public List<ServerRecord> records(string uid)
        {
            lock (sync) return getUser(uid).records.Values.ToList();
        }

        // --- HTTP ---
        void loop(HttpListener l)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = l.GetContext(); } catch { return; }
                try { serve(ctx); } catch (ObjectDisposedException) { } catch (Exception e) { Console.WriteLine("ParseServerStandIn: " + e.Message); }
            }
        }

        /// <summary>
        /// Any non-empty X-Parse-Application-Id header passes here, and it is never compared with
        /// appId. Parse Server also answers 403 "unauthorized" when the value does not match its
        /// own application id.
        /// </summary>
        void serve(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath;
            int f = path.IndexOf(FUNCTIONS);
            if (req.HttpMethod == "GET" && path.StartsWith(FILES))
            {
                string file = Path.Combine(filesDir, Path.GetFileName(Uri.UnescapeDataString(path.Substring(FILES.Length))));
                if (File.Exists(file)) send(ctx, 200, File.ReadAllBytes(file), "application/octet-stream");
                else send(ctx, 404, new JObject { ["error"] = "file not found" });
            }
            else if (req.HttpMethod != "POST" || f < 0) send(ctx, 404, new JObject { ["error"] = "not found" });
            else if (string.IsNullOrEmpty(req.Headers["X-Parse-Application-Id"])) send(ctx, 403, new JObject { ["error"] = "unauthorized" });
            else
            {
                string name = path.Substring(f + FUNCTIONS.Length);
                try
                {
                    string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
                    send(ctx, 200, new JObject { ["result"] = call(name, parseBody(body)) });
                }
                catch (Exception e)
                {
                    var pe = e as ParseError ?? new ParseError(CODE_CLOUD_ERROR, e.Message);
                    send(ctx, 400, new JObject { ["code"] = pe.code, ["error"] = JToken.FromObject(pe.error) });
                }
            }
        }

        static JObject parseBody(string body)
        {
            body = body.Trim();
            if (body.StartsWith("{")) return JObject.Parse(body);
            var args = new JObject();
            var form = HttpUtility.ParseQueryString(body);
            foreach (string k in form.AllKeys) if (k != null) args[k] = form[k];
            return args;
        }

        static void send(HttpListenerContext ctx, int status, JToken json)
        {
            send(ctx, status, Encoding.UTF8.GetBytes(json.ToString(Formatting.None)), "application/json; charset=utf-8");
        }

        static void send(HttpListenerContext ctx, int status, byte[] body, string type)
        {
            var r = ctx.Response;
            r.StatusCode = status;
            r.ContentType = type;
            r.ContentLength64 = body.Length;
            r.OutputStream.Write(body, 0, body.Length);
            r.Close();
        }

        // --- cloud functions ---
        public JToken call(string function, JObject a)
        {
            lock (sync)
            {
                callLog.Add(function);
                ServerUser u;
                switch (function)
                {
                    case "signup": return signup(a);
                    case "getSongRecords": return JToken.FromObject(user(a).records.Values);
                    case "updateNewSongRecord":
                        u = user(a);
                        string songId = str(a, "songId");
                        ServerRecord r;
                        if (!u.records.TryGetValue(songId, out r)) u.records[songId] = r = new ServerRecord { songId = songId };
                        r.score = Math.Max(r.score, (int)need(a, "score"));
                        r.stars = Math.Max(r.stars, (int)need(a, "stars"));
                        return JToken.FromObject(r);
                    case "updateUserDiamond":
                        u = user(a);
                        int amount = (int)need(a, "amount");
                        if (u.diamonds + amount < 0)
                            throw new ParseError(CODE_NOT_ENOUGH_DIAMOND, new JObject { ["current"] = u.diamonds, ["amount"] = amount, ["message"] = "not enough diamonds" });
                        u.diamonds += amount;
                        break;
                    case "setUserPurchasedBalls":
                        u = user(a);
                        u.purchasedBalls = need(a, "ballIds").ToObject<List<int>>().Distinct().ToList();
                        break;
                    case "addPurchasedBall":
                        u = user(a);
                        int ballId = (int)need(a, "ballId");
                        if (!u.purchasedBalls.Contains(ballId)) u.purchasedBalls.Add(ballId);
                        break;
                    case "setUserUnlockedSongs":
                        u = user(a);
                        u.unlockedSongs = need(a, "songIds").ToObject<List<string>>().Distinct().ToList();
                        break;
                    case "addUnlockedSongs":
                        u = user(a);
                        string unlocked = str(a, "songId");
                        if (!u.unlockedSongs.Contains(unlocked)) u.unlockedSongs.Add(unlocked);
                        break;
                    case "updateUserAchievement":
                        u = user(a);
                        achieve(u, str(a, "achievementId"), (int)need(a, "progress"), (bool?)a["isClaimed"] == true);
                        break;
                    case "updateUserAchievements":
                        u = user(a);
                        foreach (var x in need(a, "achievements")) achieve(u, (string)x["id"], (int)x["progress"], false);
                        break;
                    case "setUserAchievements":
                        u = user(a);
                        u.achievements = need(a, "achievements").ToObject<Dictionary<string, ServerAchievement>>();
                        break;
                    case "updateUserInfo":
                        u = user(a);
                        foreach (var kv in need(a, "data").ToObject<Dictionary<string, string>>())
                        {
                            u.info[kv.Key] = kv.Value;
                            if (kv.Key == "displayName") u.displayName = kv.Value;
                            if (kv.Key == "email") u.email = kv.Value;
                            if (kv.Key == "providerId") u.providerId = kv.Value;
                            if (kv.Key == "providerUid") u.providerUid = kv.Value;
                        }
                        break;
                    case "updateUserCountry":
                        u = user(a);
                        u.country = str(a, "country");
                        break;
                    case "getSongList": return songs(false);
                    case "getSongListForTesting": return songs(true);
                    case "getIAPProducts":
                        return new JArray(data["diamondPacks"].Select(d => new JObject { ["productId"] = appId + ".diamondpack." + d, ["value"] = d }));
                    case "getLanguageRevision":
                        return new JArray(data["languages"].Select(l => new JObject
                        {
                            ["revision"] = l["revision"], ["languageCode"] = l["languageCode"], ["languageName"] = l["languageName"],
                            ["file"] = new JObject { ["name"] = l["file"], ["url"] = baseUrl + FILES + l["file"] }
                        }));
                    default: throw new ParseError(CODE_CLOUD_ERROR, "Invalid function: \"" + function + "\"");
                }
                return JToken.FromObject(u);
            }
        }

        JToken signup(JObject a)
        {
            string username = str(a, "username"), password = str(a, "password");
            var u = byId.Values.FirstOrDefault(x => x.username == username);
            int code = CODE_USER_EXISTED;
            if (u == null)
            {
                u = new ServerUser
                {
                    objectId = newId(), username = username, password = password, email = (string)a["email"],
                    providerId = str(a, "providerId"), providerUid = str(a, "providerUid"), displayName = str(a, "displayName"),
                    diamonds = a["diamonds"] == null ? 0 : (int)a["diamonds"]
                };
                byId[u.objectId] = u;
                code = CODE_FIRST_LOGIN;
            }
            else if (u.password != password) throw new ParseError(CODE_INVALID_LOGIN, "Invalid username/password.");
            return new JObject { ["code"] = code, ["user"] = JToken.FromObject(u) };
        }

        JArray songs(bool withUnreleased)
        {
            var list = new JArray();
            foreach (JObject s in data["songs"])
            {
                if (!withUnreleased && (bool?)s["released"] == false) continue;
                var song = (JObject)s.DeepClone();
                song.Remove("released");
                song["baseUrl"] = baseUrl + FILES;
                list.Add(song);
            }
            return list;
        }

        static void achieve(ServerUser u, string id, int progress, bool claimed)
        {
            ServerAchievement x;
            if (!u.achievements.TryGetValue(id, out x)) u.achievements[id] = x = new ServerAchievement();
            x.p = Math.Max(x.p, progress);
            x.s |= claimed;
        }

        ServerUser user(JObject a)
        {
            ServerUser u;
            string uid = (string)a["uid"];
            if (uid == null || !byId.TryGetValue(uid, out u)) throw new ParseError(CODE_CLOUD_ERROR, "user not found: " + uid);
            return u;
        }

        static JToken need(JObject a, string key)
        {
            var v = a[key];
            if (v == null || v.Type == JTokenType.Null) throw new ParseError(CODE_CLOUD_ERROR, "missing parameter: " + key);
            return v;
        }

        static string str(JObject a, string key)
        {
            return (string)need(a, key);
        }

        string newId()
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            string id;
            do id = new string(Enumerable.Range(0, 10).Select(i => chars[random.Next(chars.Length)]).ToArray());
            while (byId.ContainsKey(id));
            return id;
        }
    }
}
