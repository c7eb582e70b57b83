// Stand-in for the game's backend: accounts, guests, keys, game states, unlocks and sheets, in memory, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>An answer with a status other than 200 and {"errcode":Code,"args":[]}; the codes are those of ErrorCodes in src/ResponseWrapper.cs.</summary>
    class ServerError : Exception
    {
        public readonly string Code;
        public ServerError(string code) : base(code) { Code = code; }
    }

    class Account
    {
        public string Name, Password, Device;   // Password null and Device set for a guest
        public JsonObject State;                 // the game state, as the client's GameState class serializes it
        public readonly List<string> NewContent = new List<string>();
    }

    static class Program
    {
        // Request content type -> sheet file (without .txt), as ProfileManager.ConfigurationCO names them.
        static readonly Dictionary<string, string> SheetNames = new Dictionary<string, string>
        {
            { "appconfig", "AppConfig" }, { "battlestats", "BattleData" }, { "challenge", "Challenge" },
            { "collection", "Collection" }, { "viewdata", "ViewData" },
        };

        // ProfileManager.RegenerateInitialGameState, as JsonUtility writes it.
        const string InitialState = "{\"lastupdate\":\"\",\"profile\":{\"rndEnemyTeam\":[\"\",\"\",\"\"],\"team\":[\"KA\",\"KO\",\"ZE\"]," +
            "\"shards\":0,\"score\":0,\"challengedelay\":0,\"rndEnemyTeamDelta\":0,\"totalbattles\":0,\"totalwins\":0,\"winstreak\":0," +
            "\"challengelevel\":1,\"needstutorial\":\"Y\"},\"units\":[{\"key\":\"KA\",\"state\":[\"0\",\"1\",\"0\"]}," +
            "{\"key\":\"KO\",\"state\":[\"0\",\"1\",\"0\"]},{\"key\":\"ZE\",\"state\":[\"0\",\"1\",\"0\"]}],\"unlocks\":[\"c_KA\",\"c_KO\",\"c_ZE\"]}";

        static string sheetsDir, minVersion = "0", dailyMessage = "", personalWarning = "";
        static string[] newContent = new string[0];
        static readonly Dictionary<string, string[]> codes = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        static readonly HashSet<string> usedCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();   // by user name
        static readonly Dictionary<string, Account> keys = new Dictionary<string, Account>();
        static readonly Dictionary<string, List<Account>> guestsByDevice = new Dictionary<string, List<Account>>();
        static readonly Dictionary<string, List<string>> usersByDevice = new Dictionary<string, List<string>>();   // real users logged in on a device, latest first
        static int guestCount;

        static int Main(string[] args)
        {
            int port = 5080;
            sheetsDir = Path.Combine(AppContext.BaseDirectory, "Sheets");
            string codesFile = Path.Combine(AppContext.BaseDirectory, "codes.txt");
            for (int i = 0; i < args.Length; i += 2)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (value == null ? null : args[i])
                {
                    case "--port": port = int.Parse(value); break;
                    case "--sheets": sheetsDir = value; break;
                    case "--codes": codesFile = value; break;
                    case "--min-version": minVersion = value; break;
                    case "--new-content": newContent = value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries); break;
                    case "--daily-message": dailyMessage = value; break;
                    case "--personal-warning": personalWarning = value; break;
                    default:
                        Console.Error.WriteLine("usage: GameServer [--port N] [--sheets DIR] [--codes FILE] [--min-version V]" +
                            " [--new-content KEY,KEY] [--daily-message TEXT] [--personal-warning TEXT]");
                        return 2;
                }
            }
            foreach (string line in File.ReadAllLines(codesFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                string[] cells = line.Split('\t');
                codes[cells[0].Trim()] = cells.Length > 1 ? cells[1].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            }

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("GameServer listening on http://127.0.0.1:" + port + "/ sheets " + sheetsDir + ", " + codes.Count + " codes");
            while (true)
            {
                var context = listener.GetContext();
                try { Serve(context); }
                catch (Exception e) { Console.WriteLine("/" + context.Request.Url.AbsolutePath.Trim('/') + " answer not sent: " + e.Message); }
            }
        }

        /// <summary>One request at a time, so no state is shared between threads.</summary>
        static void Serve(HttpListenerContext context)
        {
            string request = context.Request.Url.AbsolutePath.Trim('/');
            int status = 200;
            JsonObject answer;
            try
            {
                if (context.Request.HttpMethod != "POST")
                    throw new ServerError("R01");
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                JsonObject input;
                try { input = JsonNode.Parse(body).AsObject(); }
                catch (Exception) { throw new ServerError("A10"); }
                answer = Handle(request, input);
            }
            catch (Exception e)
            {
                string code = e is ServerError se ? se.Code : "R02";
                if (code == "R02")
                    Console.WriteLine(e);
                status = StatusOf(code);
                answer = new JsonObject { ["errcode"] = code, ["args"] = new JsonArray() };
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
            Console.WriteLine(context.Request.HttpMethod + " /" + request + " " + status + (status == 200 ? "" : " " + answer["errcode"]));
        }

        static int StatusOf(string code)
        {
            switch (code)
            {
                case "A01": case "A02": case "A20": case "A21": return 401;
                case "A03": case "C02": return 409;
                case "V01": case "S01": return 403;
                case "C01": case "S02": case "R01": return 404;
                case "R02": return 500;
                default: return 400;   // A10, C03, G01
            }
        }

        static JsonObject Handle(string request, JsonObject input)
        {
            Account account;
            switch (request)
            {
                case "check":
                    return new JsonObject();

                case "analytics/battle":
                    Keyed(input);
                    return new JsonObject();

                case "version":
                    string v = Str(input, "v");
                    if (string.IsNullOrEmpty(v))
                        throw new ServerError("A10");
                    if (Older(v, minVersion))
                        throw new ServerError("V01");
                    return new JsonObject();

                case "lastuser":
                    return new JsonObject { ["user"] = UsersOf(Str(input, "i")).FirstOrDefault() ?? "" };

                case "register":
                    string name = Str(input, "u"), password = Str(input, "p");
                    if (name == null || name.Length < 3 || name.Length > 20 || password == null || password.Length < 6 || password.Length > 20)
                        throw new ServerError("A10");
                    if (accounts.ContainsKey(name))
                        throw new ServerError("A03");
                    return new JsonObject { ["key"] = NewKey(NewAccount(name, password)), ["config"] = Config() };

                case "login":
                    name = Str(input, "u");
                    if (name == null || Str(input, "p") == null)
                        throw new ServerError("A10");
                    if (!accounts.TryGetValue(name, out account))
                        throw new ServerError("A02");
                    if (account.Password != Str(input, "p"))
                        throw new ServerError("A01");
                    List<string> users = UsersOf(Str(input, "i"));
                    users.Remove(name);
                    users.Insert(0, name);
                    return new JsonObject { ["key"] = NewKey(account), ["gamestatus"] = account.State.DeepClone(), ["config"] = Config() };

                case "register/light":
                case "register/light/add":
                    string device = Str(input, "i");
                    if (string.IsNullOrEmpty(device))
                        throw new ServerError("A10");
                    if (!guestsByDevice.TryGetValue(device, out List<Account> guests))
                        guestsByDevice[device] = guests = new List<Account>();
                    if (guests.Count == 0 || request.EndsWith("/add"))
                    {
                        while (accounts.ContainsKey("Guest" + ++guestCount)) { }
                        guests.Insert(0, NewAccount("Guest" + guestCount, null));
                        guests[0].Device = device;
                    }
                    // users: the accounts logged in on this device, latest first (the client offers the first for login).
                    return new JsonObject
                    {
                        ["key"] = NewKey(guests[0]), ["users"] = new JsonArray(UsersOf(device).Select(u => (JsonNode)u).ToArray()), ["config"] = Config(),
                    };

                case "register/light/get":
                    // i is a device id (that device's current guest) or a guest's name.
                    string id = Str(input, "i") ?? "";
                    if (!accounts.TryGetValue(id, out account) || account.Device == null)
                        account = guestsByDevice.TryGetValue(id, out guests) && guests.Count > 0 ? guests[0] : throw new ServerError("A02");
                    guests = guestsByDevice[account.Device];
                    guests.Remove(account);
                    guests.Insert(0, account);
                    return new JsonObject { ["key"] = NewKey(account), ["gamestatus"] = account.State.DeepClone(), ["config"] = Config() };

                case "login/bykey":
                case "gamestatus":
                    return new JsonObject { ["gamestatus"] = Keyed(input).State.DeepClone(), ["config"] = Config() };

                case "gamestatus/newcontent":
                    account = Keyed(input);
                    var contents = new JsonArray(account.NewContent.Select(c => (JsonNode)c).ToArray());
                    account.NewContent.Clear();
                    return new JsonObject { ["contents"] = contents };

                case "gameupdate":
                    // The client's state is kept (battles, levels, team, shards earned), but the unlocks stay the server's.
                    account = Keyed(input);
                    if (!(input["gamestatus"] is JsonObject state) || !(state["profile"] is JsonObject) || !(state["units"] is JsonArray))
                        throw new ServerError("G01");
                    state = state.DeepClone().AsObject();
                    state["unlocks"] = account.State["unlocks"].DeepClone();
                    account.State = state;
                    AddUnlocks(account);
                    return new JsonObject { ["gamestatus"] = state.DeepClone(), ["config"] = Config() };

                case "gameupdate/tutorial":
                    Keyed(input).State["profile"]["needstutorial"] = "N";
                    return new JsonObject();

                case "configuration":
                    if (!(input["contenttype"] is JsonArray types))
                        throw new ServerError("A10");
                    var dumps = new JsonObject();
                    foreach (string type in SheetNames.Keys)
                        dumps[type] = "";
                    foreach (JsonNode type in types)
                    {
                        string t = type is JsonValue value && value.TryGetValue(out string s) ? s : "";
                        dumps[t] = SheetNames.ContainsKey(t) ? SheetText(SheetNames[t]) : throw new ServerError("A10");
                    }
                    return dumps;

                case "shards":
                    account = Keyed(input);
                    string code = Str(input, "code");
                    var item = Rows("Collection").FirstOrDefault(r => r["code"] == code);
                    if (item == null || item["eleshard_enabled"] != "x" || !int.TryParse(item["eleshard_cost"], out int cost)
                        || Unlocks(account).Contains("c_" + code))
                        throw new ServerError("S02");
                    JsonNode profile = account.State["profile"];
                    int shards = profile["shards"] is JsonValue n && n.TryGetValue(out int held) ? held : 0;
                    if (shards < cost)
                        throw new ServerError("S01");
                    profile["shards"] = shards - cost;
                    AddUnlocks(account, "c_" + code);
                    return new JsonObject { ["gamestatus"] = account.State.DeepClone() };

                case "codes/unlock":
                    // The format is the one UnlockManager.PreValidateCode checks: 16 letters or digits, the first three letters.
                    account = Keyed(input);
                    code = Str(input, "code") ?? "";
                    if (code.Length != 16 || !code.All(char.IsLetterOrDigit) || !code.Take(3).All(char.IsLetter))
                        throw new ServerError("C03");
                    if (!codes.TryGetValue(code, out string[] unlocks))
                        throw new ServerError("C01");
                    if (!usedCodes.Add(code))
                        throw new ServerError("C02");
                    AddUnlocks(account, unlocks);
                    return new JsonObject
                    {
                        ["unlocks"] = new JsonArray(unlocks.Select(u => (JsonNode)u).ToArray()), ["gamestatus"] = account.State.DeepClone(),
                    };

                default:
                    throw new ServerError("R01");
            }
        }

        static List<string> UsersOf(string device)
        {
            device = device ?? "";
            if (!usersByDevice.ContainsKey(device))
                usersByDevice[device] = new List<string>();
            return usersByDevice[device];
        }

        static string Str(JsonObject input, string field)
        {
            return input[field] is JsonValue value && value.TryGetValue(out string s) ? s : null;
        }

        /// <summary>The account of the key k: A21 when none is sent, A20 when the server does not know it.</summary>
        static Account Keyed(JsonObject input)
        {
            string key = Str(input, "k");
            if (string.IsNullOrEmpty(key))
                throw new ServerError("A21");
            return keys.TryGetValue(key, out Account account) ? account : throw new ServerError("A20");
        }

        /// <summary>Every login gives a new key; earlier keys stay valid until the server stops.</summary>
        static string NewKey(Account account)
        {
            string key = Guid.NewGuid().ToString("N");
            keys[key] = account;
            return key;
        }

        /// <summary>A new account gets the initial state, and the --new-content keys unlocked and queued for the reveal.</summary>
        static Account NewAccount(string name, string password)
        {
            var account = new Account { Name = name, Password = password, State = JsonNode.Parse(InitialState).AsObject() };
            account.NewContent.AddRange(newContent);
            AddUnlocks(account, newContent);
            return accounts[name] = account;
        }

        static List<string> Unlocks(Account account)
        {
            return account.State["unlocks"].AsArray().Select(k => (string)k).ToList();
        }

        /// <summary>Adds the keys not yet unlocked, and a level-1 unit state for each unlocked unit ("c_" + a Selmebex code) lacking one.</summary>
        static void AddUnlocks(Account account, params string[] added)
        {
            List<string> unlocks = Unlocks(account);
            foreach (string key in added.Where(k => !unlocks.Contains(k)))
            {
                unlocks.Add(key);
                account.State["unlocks"].AsArray().Add(key);
            }
            JsonArray units = account.State["units"].AsArray();
            foreach (var row in Rows("Collection").Where(r => r["type"] == "Selmebex" && unlocks.Contains("c_" + r["code"])))
            {
                if (!units.Any(u => (string)u["key"] == row["code"]))
                    units.Add(new JsonObject { ["key"] = row["code"], ["state"] = new JsonArray("0", "1", "0") });
            }
        }

        /// <summary>The version values of the AppConfig sheet served, and the welcome texts (empty when not set).</summary>
        static JsonObject Config()
        {
            var config = new JsonObject();
            var appConfig = Rows("AppConfig");
            foreach (string type in SheetNames.Keys)
                config[type + "_version"] = appConfig.FirstOrDefault(r => r["parameter"] == "version_" + type)?["value"] ?? "";
            config["daily_message"] = dailyMessage;
            config["personal_warning"] = personalWarning;
            return config;
        }

        static string SheetText(string sheet)
        {
            return File.ReadAllText(Path.Combine(sheetsDir, sheet + ".txt"));
        }

        /// <summary>The rows of a sheet as label -> cell; missing cells read as empty.</summary>
        static List<Dictionary<string, string>> Rows(string sheet)
        {
            string[] lines = SheetText(sheet).Replace("\r", "").Split('\n').Where(l => l.Length > 0).ToArray();
            string[] labels = lines[0].Split('\t');
            return lines.Skip(1).Select(line =>
            {
                string[] cells = line.Split('\t');
                var row = new Dictionary<string, string>();
                for (int i = 0; i < labels.Length; i++)
                    row.TryAdd(labels[i], i < cells.Length ? cells[i] : "");
                return row;
            }).ToList();
        }

        /// <summary>Compares dot-separated numbers ("1.2.10" > "1.2.9"); missing parts count as 0, a part's non-digit tail is ignored.</summary>
        static bool Older(string version, string minimum)
        {
            int[] a = Parts(version), b = Parts(minimum);
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
                if (x != y)
                    return x < y;
            }
            return false;
        }

        static int[] Parts(string version)
        {
            return version.Split('.').Select(p => int.TryParse(new string(p.TakeWhile(char.IsDigit).ToArray()), out int n) ? n : 0).ToArray();
        }
    }
}
