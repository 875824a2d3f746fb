// Stand-in for the game's server: the API methods the client calls, answered from the data files and a little state (its players, kept in a file when it is given one).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
    public partial class GameServer
    {
        const int MasterVersion = 1;

        /// <summary>One registered player: identity and the state the client changes.</summary>
        class User
        {
            public string Guid, Token, InheritCode;
            public int ContactId, LastDollId, LastPartsId, BonusCount;
            public JsonObject P; // user_param, as UserDataModel.UserParam
            public JsonArray Dolls, Parts, Teams, Presents, Progress;
            public readonly Dictionary<int, string> Boards = new Dictionary<int, string>();
            public DateTime ApTime = DateTime.Now;
            public DateTime? LastLogin, BonusDate;
            public int UsedEp; // event points spent on exchanges
            public readonly Dictionary<int, int> EpChanges = new Dictionary<int, int>(); // change_id → times exchanged
        }

        class Req { public JsonObject P; public User U; }

        readonly Dictionary<string, JsonArray> master = new Dictionary<string, JsonArray>();
        readonly Dictionary<string, JsonObject> masterJson = new Dictionary<string, JsonObject>();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<string, Func<Req, JsonNode>> api;
        readonly Random rng = new Random(1);
        JsonObject userTemplate, town, shop, eventPoints;
        JsonObject version;
        JsonArray dollsTemplate, partsTemplate, teamsTemplate, presentsTemplate, progressTemplate, news, loginBonus, gachas, eventBanners;
        int nextContactId = 100001;

        // Methods the client sends without guid/token (APIManager: GetMaster, GetVersionInfo, DataMigration; Login sends an empty token).
        static readonly HashSet<string> NoToken = new HashSet<string> { "get-version-info", "get-master", "login", "data-migration" };

        void LoadData(string dir)
        {
            JsonNode Read(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(dir, name)));
            foreach (string file in Directory.GetFiles(Path.Combine(dir, "master"), "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                string table = Path.GetFileNameWithoutExtension(file);
                var rows = (JsonArray)JsonNode.Parse(File.ReadAllText(file));
                master[table] = rows;
                string json = "{\"data\":" + rows.ToJsonString(Json) + "}";
                masterJson[table] = new JsonObject { ["json"] = json, ["hash"] = Md5Hex(json) };
            }
            userTemplate = (JsonObject)Read("user.json");
            // GAME_SERVER_TUTORIAL=1: a new player starts the tutorials (the template's tutorial fields at 0).
            if (Environment.GetEnvironmentVariable("GAME_SERVER_TUTORIAL") == "1")
                foreach (string key in new[] { "tutorial_flag", "tutorial_progress", "ingame_tutorial_flag", "ingame_tutorial_progress" }) userTemplate[key] = 0;
            dollsTemplate = (JsonArray)Read("dolls.json");
            partsTemplate = (JsonArray)Read("parts.json");
            teamsTemplate = (JsonArray)Read("teams.json");
            presentsTemplate = (JsonArray)Read("presents.json");
            progressTemplate = (JsonArray)Read("stage_progress.json");
            news = (JsonArray)Read("news.json");
            loginBonus = (JsonArray)Read("login_bonus.json");
            gachas = (JsonArray)Read("gacha.json");
            eventBanners = (JsonArray)Read("event_banner.json");
            town = (JsonObject)Read("town.json");
            shop = (JsonObject)Read("shop.json");
            eventPoints = (JsonObject)Read("event_points.json");
            version = (JsonObject)Read("version.json");
        }

        JsonObject Dispatch(string method, JsonObject p)
        {
            if (!api.TryGetValue(method, out var handler)) throw new ApiError(1007, "API not found: " + method);
            User u = null;
            if (!NoToken.Contains(method))
            {
                string guid = Str(p, "guid"), token = Str(p, "token");
                if (guid == null || !users.TryGetValue(guid, out u) || u.Token == null || u.Token != token)
                    throw new ApiError(1003, "トークンが無効になっています");
            }
            return handler(new Req { P = p, U = u }) as JsonObject ?? new JsonObject();
        }

        Dictionary<string, Func<Req, JsonNode>> BuildApi()
        {
            return new Dictionary<string, Func<Req, JsonNode>>
            {
                ["get-version-info"] = VersionInfo,
                ["login"] = Login,
                ["data-migration"] = Migrate,
                ["get-master"] = GetMaster,
                ["get-user-data"] = r => new JsonObject { ["user_param"] = UserParam(r.U), ["present_count"] = r.U.Presents.Count },
                ["set-user-data"] = SetUserData,
                ["set-tutorial-flag"] = r => { if (Int(r.P, "progress") != 0) Step(r.U, 7); return null; },
                ["get-inherit-code"] = InheritCode,
                ["get-doll-list"] = r => new JsonObject { ["dolls"] = r.U.Dolls.DeepClone() },
                ["get-parts-list"] = r => new JsonObject { ["parts"] = r.U.Parts.DeepClone() },
                ["get-team-list"] = r => new JsonObject { ["teams"] = r.U.Teams.DeepClone() },
                ["set-team"] = SetTeam,
                ["get-board-info"] = GetBoardInfo,
                ["set-board-info"] = SetBoardInfo,
                ["set-assistant"] = SetAssistant,
                ["set-doll-state"] = r => { Flags(r.U.Dolls, Ints(r.P, "lock_doll_ids"), "lock_flag", 1); Flags(r.U.Dolls, Ints(r.P, "unlock_doll_ids"), "lock_flag", 0); Flags(r.U.Dolls, Ints(r.P, "new_doll_ids"), "new_flag", 0); return null; },
                ["change-doll-state"] = r => { Flags(r.U.Dolls, Ints(r.P, "lock_doll_ids"), "lock_flag", -1); Flags(r.U.Dolls, Ints(r.P, "new_doll_ids"), "new_flag", 0); return null; },
                ["change-parts-state"] = r => { Flags(r.U.Parts, Ints(r.P, "lock_parts_ids"), "lock_flag", -1); Flags(r.U.Parts, Ints(r.P, "new_parts_ids"), "new_flag", 0); return null; },
                ["set-doll-bonus"] = SetDollBonus,
                ["doll-limit-over"] = DollLimitOver,
                ["sell-doll"] = SellDoll,
                ["sell-parts"] = SellParts,
                ["get-dictionary"] = r => new JsonObject { ["dictionary_doll_list"] = new JsonArray(r.U.Dolls.Select(d => Int(d, "doll_id")).Distinct().Select(i => (JsonNode)i).ToArray()), ["gacha_list"] = DictionaryGachas() },
                ["get-gacha-list"] = r => new JsonObject { ["gacha_list"] = new JsonArray(gachas.Select(g => { var c = (JsonObject)g.DeepClone(); c.Remove("goods_type"); return (JsonNode)c; }).ToArray()) },
                ["play-gacha"] = PlayGacha,
                ["get-login-bonus"] = LoginBonus,
                ["get-news-list"] = r => new JsonObject { ["news"] = news.DeepClone() },
                // offset is the 1-based index of the first present (PresentMenu asks 1, 11, 21, ...); a page holds 10.
                ["get-present-list"] = r => new JsonObject { ["presents"] = new JsonArray(r.U.Presents.Skip(Math.Max(0, Int(r.P, "offset") - 1)).Take(10).Select(x => x.DeepClone()).ToArray()) },
                ["get-present"] = GetPresent,
                // Presents that don't fit the slots stay and come back: the client warns of them.
                ["get-present-all"] = r => { foreach (var x in r.U.Presents.ToList()) if (Fits(r.U, x)) TakePresent(r.U, x); return new JsonObject { ["presents"] = new JsonArray(r.U.Presents.Select(x => x.DeepClone()).ToArray()) }; },
                ["get-facility-info"] = r => new JsonObject { ["facility"] = Facilities() },
                ["get-town-info"] = r => town.DeepClone(),
                ["get-stage-progress"] = r => new JsonObject { ["progress_list"] = r.U.Progress.DeepClone() },
                ["get-quest-list"] = QuestList,
                ["get-friend-request"] = r => new JsonObject { ["user_list"] = new JsonArray() },
                ["get-event-banner"] = r => new JsonObject { ["event_banner_list"] = eventBanners.DeepClone() },
                ["get-eventpoint-reward"] = EventPoints,
                ["change-eventpoint"] = ChangeEventPoints,
                ["get-race-info"] = RaceInfo,
                ["start-quest"] = r => { var st = Stage(Int(r.P, "stage_id")); SeenStage(r.U, Int(r.P, "stage_id")); return new JsonObject { ["scene_name"] = Str(st, "play_scene") ?? "" }; },
                ["start-game"] = r => { SpendAp(r.U, Int(Stage(Int(r.P, "stage_id")), "ap")); SeenStage(r.U, Int(r.P, "stage_id")); return null; },
                ["end-game"] = r => EndStage(r.U, Int(r.P, "stage_id"), Int(r.P, "game_result") == 1),
                ["end-quest"] = r => EndStage(r.U, Int(r.P, "stage_id"), true),
                ["recovery-ap"] = RecoveryAp,
                ["expand-slot"] = ExpandSlot,
                // Shop and payment: nothing is ever sold or paid here.
                ["get-payment-shop-info"] = r => new JsonObject { ["shop_info"] = shop["shop_info"].DeepClone() },
                ["get-payment-list"] = r => new JsonObject { ["pay_items"] = shop["pay_items"].DeepClone(), ["pay_limits"] = shop["pay_limits"].DeepClone(), ["monthly_charge"] = 0, ["banner_img"] = "", ["campaign_url"] = "" },
                ["get-payment-info"] = r => new JsonObject { ["magic_stone_total"] = Int(r.U.P, "magic_stone"), ["magic_stone"] = 0, ["magic_stone_free"] = Int(r.U.P, "magic_stone") },
                ["payment"] = r => throw new ApiError(1001, "この環境では購入できません。"),
            };
        }

        // ---- account ----

        /// <summary>get-version-info: 1008 while version.json's maintenance flag is set, 1005 to a client whose version_name is below its required_version.</summary>
        JsonNode VersionInfo(Req r)
        {
            if (Int(version, "maintenance") != 0) throw new ApiError(1008, "ただいまメンテナンス中です。");
            if (!System.Version.TryParse(Str(r.P, "version_name"), out var v) || v < System.Version.Parse(Str(version, "required_version")))
                throw new ApiError(1005, "新しいバージョンのアプリがあります。");
            return new JsonObject { ["status"] = 0 };
        }

        JsonNode Login(Req r)
        {
            string guid = Str(r.P, "guid");
            if (string.IsNullOrEmpty(guid) || !users.TryGetValue(guid, out User u))
            {
                // A first login (no guid) registers; a guid this server does not know is registered again under that guid.
                string name = Str(r.P, "name");
                u = NewUser(string.IsNullOrEmpty(guid) ? System.Guid.NewGuid().ToString("N") : guid, string.IsNullOrEmpty(name) ? "ユーザ" : name);
            }
            u.Token = System.Guid.NewGuid().ToString("N");
            DateTime? previous = u.LastLogin;
            u.LastLogin = DateTime.Now;
            Add(u.P, "login_count", 1);
            u.P["last_login_time"] = previous == null ? null : Time(previous.Value);
            return new JsonObject { ["guid"] = u.Guid, ["token"] = u.Token, ["user_param"] = UserParam(u), ["contact_id"] = u.ContactId };
        }

        User NewUser(string guid, string name)
        {
            var u = new User { Guid = guid, ContactId = nextContactId++, P = (JsonObject)userTemplate.DeepClone() };
            u.P["name"] = name;
            u.Dolls = new JsonArray(dollsTemplate.Select(o => (JsonNode)MakeDoll((JsonObject)o)).ToArray());
            u.Parts = new JsonArray(partsTemplate.Select(o => (JsonNode)MakeParts((JsonObject)o)).ToArray());
            u.LastDollId = u.Dolls.Select(d => Int(d, "id")).DefaultIfEmpty().Max();
            u.LastPartsId = u.Parts.Select(d => Int(d, "id")).DefaultIfEmpty().Max();
            u.Teams = (JsonArray)teamsTemplate.DeepClone();
            foreach (var t in u.Teams) { t["combination_flag"] ??= false; t["pair_name"] ??= ""; }
            u.Presents = (JsonArray)presentsTemplate.DeepClone();
            u.Progress = (JsonArray)progressTemplate.DeepClone();
            users[guid] = u;
            return u;
        }

        JsonNode Migrate(Req r)
        {
            int contact = Int(r.P, "contact_id");
            string code = Str(r.P, "inherit_code");
            User u = users.Values.FirstOrDefault(x => x.ContactId == contact && x.InheritCode != null && x.InheritCode == code);
            if (u == null) throw new ApiError(1020002, "IDまたはパスワードが正しくありません。");
            u.InheritCode = null;
            u.P["inherit_code"] = null;
            return new JsonObject { ["guid"] = u.Guid, ["contact_id"] = u.ContactId };
        }

        JsonNode InheritCode(Req r)
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            r.U.InheritCode = new string(Enumerable.Range(0, 8).Select(_ => chars[rng.Next(chars.Length)]).ToArray());
            r.U.P["inherit_code"] = r.U.InheritCode;
            r.U.P["inherit_code_date"] = Time(DateTime.Now.AddDays(7));
            return new JsonObject { ["inherit_code"] = r.U.InheritCode };
        }

        JsonNode SetUserData(Req r)
        {
            var p = r.U.P;
            if (Str(r.P, "name") is string name && name.Length > 0) p["name"] = name;
            foreach (string key in new[] { "tutorial_flag", "ingame_tutorial_flag", "ingame_tutorial_progress" })
                if (r.P[key] != null) p[key] = Int(r.P, key);
            // The in-game tutorial ends with its flag set (Adventure), which is Step3 (IN_GAME).
            if (Int(r.P, "ingame_tutorial_flag") == 1) Step(r.U, 5);
            return new JsonObject { ["dummy"] = "" };
        }

        /// <summary>user_param with AP recovered for the time passed (one AP per game config 4 seconds).</summary>
        JsonObject UserParam(User u)
        {
            int seconds = Math.Max(1, (int)Config(4, 300)), ap = Int(u.P, "ap"), max = Int(u.P, "max_ap");
            if (ap >= max) u.ApTime = DateTime.Now;
            else
            {
                int n = (int)((DateTime.Now - u.ApTime).TotalSeconds / seconds);
                if (n > 0)
                {
                    ap = Math.Min(max, ap + n);
                    u.ApTime = ap >= max ? DateTime.Now : u.ApTime.AddSeconds(n * seconds);
                    u.P["ap"] = ap;
                }
            }
            u.P["ap_time"] = Time(u.ApTime);
            return (JsonObject)u.P.DeepClone();
        }

        /// <summary>Records a tutorial step done (a bit of tutorial_progress, TutorialManager.TutorialFlg).</summary>
        static void Step(User u, int bit) { u.P["tutorial_progress"] = Int(u.P, "tutorial_progress") | 1 << bit; }

        void SpendAp(User u, int cost)
        {
            UserParam(u);
            if (cost <= 0) return;
            if (Int(u.P, "ap") >= Int(u.P, "max_ap")) u.ApTime = DateTime.Now;
            u.P["ap"] = Math.Max(0, Int(u.P, "ap") - cost);
        }

        // ---- master data ----

        JsonNode GetMaster(Req r)
        {
            var names = r.P["names"] as JsonArray;
            // A client at the current version has the tables cached: it gets only their hashes (the tables it names again get their bodies).
            bool current = Int(r.P, "version") == MasterVersion && names == null;
            var o = new JsonObject { ["latest_version"] = MasterVersion };
            foreach (var kv in masterJson)
                if (names == null || names.Any(n => n?.ToString() == kv.Key)) o[kv.Key] = current ? new JsonObject { ["hash"] = kv.Value["hash"].DeepClone() } : kv.Value.DeepClone();
            return o;
        }

        JsonObject Mst(string table, string key, int id)
        {
            return master.TryGetValue(table, out var rows) ? rows.OfType<JsonObject>().FirstOrDefault(x => Int(x, key) == id) : null;
        }

        string MstName(string table, string key, int id, string field = "name") { return id == 0 ? "" : Str(Mst(table, key, id), field) ?? ""; }

        double Config(int id, double fallback) { var c = Mst("mst_game_configs", "config_id", id); return c == null ? fallback : Num(c, "config_value"); }

        JsonObject Stage(int id) { return Mst("mst_stage", "stage_id", id); }

        // ---- dolls and parts ----

        JsonObject MakeDoll(JsonObject own)
        {
            int did = Int(own, "doll_id");
            var m = Mst("mst_doll", "doll_id", did) ?? throw new ApiError(1002, "unknown doll " + did);
            var d = new JsonObject
            {
                ["id"] = Int(own, "id"), ["doll_id"] = did, ["name"] = Str(m, "basic_name"), ["basic_name"] = Str(m, "basic_name"),
                ["variation_name"] = Str(m, "variation_name"), ["basic_num"] = Int(m, "basic_num"), ["variation_num"] = 0,
                ["rarity"] = Int(m, "rarity"), ["type"] = Int(m, "type"), ["total"] = 0, ["hp"] = Int(m, "hp"), ["ability"] = Int(m, "ability"),
            };
            foreach (string s in new[] { "melee", "shot", "speed", "defence" })
            {
                d[s] = Int(own, s, Int(m, "base_" + s));
                d["max_" + s] = Int(m, "max_" + s);
            }
            d["esp_id"] = Int(m, "esp");
            d["esp_name"] = MstName("mst_esp", "esp_id", Int(m, "esp"));
            d["esp_description"] = MstName("mst_esp", "esp_id", Int(m, "esp"), "description");
            for (int i = 1; i <= 3; i++)
            {
                int a = Int(m, "ability0" + i);
                d["ability_0" + i + "_id"] = a;
                d["ability_0" + i + "_name"] = MstName("mst_ability", "ability_id", a);
                d["ability_0" + i + "_description"] = MstName("mst_ability", "ability_id", a, "description");
            }
            d["mod_state"] = ""; // the client parses it as JSON unless it is "" or "[]"
            foreach (string f in new[] { "lock_flag", "new_flag", "assistant_flag", "unsalable_flag", "limit_over_count", "limit_over_gauge" }) d[f] = Int(own, f);
            Total(d);
            return d;
        }

        static void Total(JsonObject d)
        {
            d["total"] = new[] { "hp", "ability", "melee", "shot", "speed", "defence" }.Sum(k => Int(d, k));
        }

        JsonObject MakeParts(JsonObject own)
        {
            int pid = Int(own, "parts_id");
            var m = Mst("mst_parts", "parts_id", pid) ?? throw new ApiError(1002, "unknown parts " + pid);
            var mod = Mst("mst_mod", "mod_id", Int(m, "mod_id"));
            var p = new JsonObject
            {
                ["id"] = Int(own, "id"), ["parts_id"] = pid, ["name"] = Str(m, "name"), ["rarity"] = Int(m, "rarity"), ["type"] = Int(m, "type"),
                ["total"] = 0, ["shape_type"] = Int(m, "shape_type"), ["level"] = Int(own, "level", 1), ["bonus_level"] = 0,
                ["max_level"] = Int(m, "max_level"), ["exp"] = Int(own, "exp"),
            };
            foreach (string s in new[] { "hp", "ability", "melee", "shot", "speed", "defence" })
            {
                p[s] = Int(m, s);
                p["max_" + s] = Int(m, "max_" + s);
            }
            p["max_stamina"] = 0;
            p["mod_id"] = Int(m, "mod_id");
            p["mod_type"] = Int(mod, "mod_type");
            p["mod_name"] = Str(mod, "name") ?? "";
            p["mod_description"] = Str(mod, "description") ?? "";
            p["event_icon"] = Str(m, "event_icon") ?? "";
            foreach (string f in new[] { "equip_flag", "used_id", "new_flag", "lock_flag" }) p[f] = Int(own, f);
            p["addition_ids"] = Int(m, "addition_id") == 0 ? new JsonArray() : new JsonArray(Int(m, "addition_id"));
            p["total"] = new[] { "hp", "ability", "melee", "shot", "speed", "defence" }.Sum(k => Int(p, k));
            return p;
        }

        static JsonObject Find(JsonArray list, int id) { return list.OfType<JsonObject>().FirstOrDefault(x => Int(x, "id") == id); }

        static JsonObject Doll(User u, int id, bool required)
        {
            var d = Find(u.Dolls, id);
            if (d == null && required) throw new ApiError(1002, "no such doll " + id);
            return d;
        }

        /// <summary>Sets a flag on the listed ids; value -1 toggles it (as the client's cache does for locks).</summary>
        static void Flags(JsonArray list, List<int> ids, string flag, int value)
        {
            foreach (int id in ids)
                if (Find(list, id) is JsonObject o) o[flag] = value < 0 ? 1 - Int(o, flag) : value;
        }

        void RemoveDoll(User u, int id)
        {
            if (Find(u.Dolls, id) is JsonObject d) u.Dolls.Remove(d);
            foreach (var p in u.Parts.OfType<JsonObject>().Where(p => Int(p, "used_id") == id)) { p["used_id"] = 0; p["equip_flag"] = 0; }
            foreach (var t in u.Teams.OfType<JsonObject>())
                foreach (string k in new[] { "doll_id01", "doll_id02", "doll_id03" })
                    if (Int(t, k) == id) t[k] = 0;
            u.Boards.Remove(id);
        }

        /// <summary>Adds goods of a Defs.ProductType to the user (dolls, parts, stones, materials).</summary>
        void Give(User u, int type, int id, int num)
        {
            switch (type)
            {
                case 1: for (int i = 0; i < Math.Max(1, num); i++) u.Dolls.Add(MakeDoll(new JsonObject { ["id"] = ++u.LastDollId, ["doll_id"] = id, ["new_flag"] = 1 })); break;
                case 2: for (int i = 0; i < Math.Max(1, num); i++) u.Parts.Add(MakeParts(new JsonObject { ["id"] = ++u.LastPartsId, ["parts_id"] = id, ["new_flag"] = 1 })); break;
                case 3: case 4: Add(u.P, "magic_stone", num); break;
                case 10: case 11: case 12: case 13:
                    string key = "material0" + (type - 9);
                    u.P[key] = Math.Min(Int(u.P, key) + num, Int(u.P, "max_" + key, int.MaxValue));
                    break;
            }
        }

        /// <summary>Takes an in-game price (Defs.PayType: 1-4 materials, 7 stones); any other paid type is refused.</summary>
        static void Pay(User u, int priceType, int price)
        {
            if (price <= 0) return;
            string key = priceType == 7 ? "magic_stone" : priceType >= 1 && priceType <= 4 ? "material0" + priceType : null;
            if (key == null) throw new ApiError(1001, "この支払い方法は利用できません。");
            if (Int(u.P, key) < price) throw new ApiError(2030003, "必要な数が足りません。");
            Add(u.P, key, -price);
        }

        JsonNode GetBoardInfo(Req r)
        {
            int id = Int(r.P, "doll_id");
            var d = Doll(r.U, id, true);
            var o = new JsonObject { ["board_info"] = r.U.Boards.TryGetValue(id, out string b) ? b : null };
            foreach (string s in new[] { "hp", "ability", "melee", "shot", "speed", "defence" }) o["doll_" + s] = Int(d, s);
            // The stats a power-up step is priced from (DollPowerupMenu: doll_* less base_doll_* is left out of the price): the doll's own, as set-doll-bonus prices them.
            foreach (string s in new[] { "melee", "shot", "speed", "defence" }) o["base_doll_" + s] = Int(d, s);
            return o;
        }

        /// <summary>Keeps the doll's board; the parts on it are equipped on the doll, those it held before and left off are freed.</summary>
        JsonNode SetBoardInfo(Req r)
        {
            int id = Int(r.P, "doll_id");
            Doll(r.U, id, true);
            string board = Str(r.P, "board_info");
            r.U.Boards[id] = board;
            var placed = new HashSet<int>();
            if (!string.IsNullOrEmpty(board) && JsonNode.Parse(board)?["partsList"] is JsonArray list)
                foreach (var o in list.OfType<JsonObject>()) placed.Add(Int(o, "i_PartsID"));
            foreach (var p in r.U.Parts.OfType<JsonObject>())
                if (placed.Contains(Int(p, "id"))) { p["used_id"] = id; p["equip_flag"] = 1; }
                else if (Int(p, "used_id") == id) { p["used_id"] = 0; p["equip_flag"] = 0; }
            Step(r.U, 6); // the assembly's save is Step2 (PARTS_EQUIP), as pzBoardInfo marks it
            return null;
        }

        JsonNode SetAssistant(Req r)
        {
            var d = Doll(r.U, Int(r.P, "doll_id"), true);
            foreach (var x in r.U.Dolls) x["assistant_flag"] = 0;
            d["assistant_flag"] = 1;
            d["lock_flag"] = 1;
            r.U.P["assistant_doll_id"] = Int(d, "id");
            return null;
        }

        JsonNode SetTeam(Req r)
        {
            r.U.P["main_team_no"] = Int(r.P, "main_team_no", Int(r.U.P, "main_team_no"));
            if (r.P["teams"] is JsonArray teams)
                foreach (var t in teams)
                {
                    var mine = r.U.Teams.OfType<JsonObject>().FirstOrDefault(x => Int(x, "team_no") == Int(t, "team_no"));
                    if (mine == null) r.U.Teams.Add(mine = new JsonObject { ["team_no"] = Int(t, "team_no"), ["combination_flag"] = false, ["pair_name"] = "" });
                    foreach (string k in new[] { "doll_id01", "doll_id02", "doll_id03", "team_param" }) mine[k] = Int(t, k);
                }
            return null;
        }

        JsonNode SetDollBonus(Req r)
        {
            var d = Doll(r.U, Int(r.P, "doll_id"), true);
            var steps = master.TryGetValue("mst_doll_exp_table", out var t) ? t.OrderBy(x => Int(x, "param")).ToList() : new List<JsonNode>();
            var o = new JsonObject();
            foreach (string s in new[] { "melee", "shot", "speed", "defence" })
            {
                int pool = Int(r.U.P, "ex_" + s), value = Int(d, s), max = Int(d, "max_" + s);
                for (int add = Int(r.P, "add_" + s); add > 0 && value < max; add--)
                {
                    int cost = Math.Max(1, steps.Where(x => value >= Int(x, "param")).Select(x => Int(x, "ex_bonus")).LastOrDefault());
                    if (pool < cost) break;
                    pool -= cost;
                    value++;
                }
                r.U.P["ex_" + s] = pool;
                d[s] = value;
                o["ex_" + s] = pool;
                o[s] = value;
            }
            Total(d);
            return o;
        }

        JsonNode DollLimitOver(Req r)
        {
            var d = Doll(r.U, Int(r.P, "doll_id"), true);
            int rarity = Int(d, "rarity"), gauge = Int(d, "limit_over_gauge"), count = Int(d, "limit_over_count");
            int limit = Int(Mst("mst_limit_over_limit", "rarity", rarity), "limit", 5);
            // Only dolls of the base doll's kind (its basic_num) are material, as the composition list offers them.
            if (Ints(r.P, "material_doll_ids").Any(mid => Doll(r.U, mid, false) is JsonObject x && Int(x, "basic_num") != Int(d, "basic_num")))
                throw new ApiError(1002, "同じドールのみ素材にできます。");
            foreach (int mid in Ints(r.P, "material_doll_ids"))
            {
                var m = Doll(r.U, mid, false);
                if (m == null || m == d) continue;
                int mr = Int(m, "rarity");
                var row = master.TryGetValue("mst_limit_over_gauge", out var g) ? g.FirstOrDefault(x => Int(x, "rarity") == rarity && Int(x, "material_rarity") == mr) : null;
                gauge += Int(row, "gauge", 1000) * (Int(m, "limit_over_count") + 1); // a limit-broken material counts once more per break
                RemoveDoll(r.U, mid);
            }
            // The gauge accumulates (a break per 1000, up to the rarity's limit), as the client reads it.
            gauge = Math.Min(gauge, limit * 1000);
            var md = Mst("mst_doll", "doll_id", Int(d, "doll_id"));
            for (; count < gauge / 1000; count++)
                // Each limit break raises a stat by a share (config 51) and its cap by a share (config 52) of the doll's base cap, as the client previews.
                foreach (string s in new[] { "melee", "shot", "speed", "defence" })
                {
                    d[s] = Int(d, s) + (int)Math.Floor(Int(md, "max_" + s) * Config(51, 0));
                    d["max_" + s] = Int(d, "max_" + s) + (int)Math.Floor(Int(md, "max_" + s) * Config(52, 0));
                }
            Total(d);
            d["limit_over_count"] = count;
            d["limit_over_gauge"] = gauge;
            return new JsonObject { ["data_doll"] = d.DeepClone() };
        }

        static readonly string[] ExStats = { "melee", "shot", "speed", "defence" };

        /// <summary>sell-doll: each doll gives every point the sum of its four stats over the coefficient (config 200), as the sell screen previews (Sell.CalcSellExp).</summary>
        JsonNode SellDoll(Req r)
        {
            int n = 0;
            var gain = new int[4];
            foreach (int id in Ints(r.P, "doll_ids"))
            {
                var d = Doll(r.U, id, false);
                if (d == null) continue;
                if (Int(d, "assistant_flag") == 1) throw new ApiError(3020003, "サポート中のドールは売却できません。");
                int g = (int)Math.Floor(ExStats.Sum(s => Int(d, s)) / Config(200, 1));
                for (int i = 0; i < 4; i++) gain[i] += g;
                RemoveDoll(r.U, id);
                n++;
            }
            return ExGain(r.U, gain, "doll_num", n);
        }

        /// <summary>sell-parts: (base + level + (base + 2) × level / 4) × the coefficient (config 201), shared out by the part type's bonus rates, as the sell screen previews (Sell.CalcSellExp).</summary>
        JsonNode SellParts(Req r)
        {
            int n = 0;
            var gain = new int[4];
            foreach (int id in Ints(r.P, "parts_ids"))
            {
                var p = Find(r.U.Parts, id);
                if (p == null) continue;
                var sell = Mst("mst_sell_base_value", "parts_shape_type", Int(p, "shape_type"));
                int b = Int(sell, "base_value_rarity_0" + Math.Clamp(Int(p, "rarity"), 1, 4)), level = Int(p, "level");
                int g = (int)Math.Floor((b + level + (b + 2.0) * level / 4.0) * Config(201, 1));
                var rate = Mst("mst_bonus_rate", "parts_type", Int(p, "type"));
                for (int i = 0; i < 4; i++) gain[i] += (int)Math.Floor(g * (Int(rate, ExStats[i] + "_rate") / 100.0));
                r.U.Parts.Remove(p);
                n++;
            }
            return ExGain(r.U, gain, "parts_num", n);
        }

        /// <summary>Adds the gains to the points, each up to the cap (config 108) the sell screen cuts its preview at.</summary>
        JsonObject ExGain(User u, int[] gain, string countKey, int count)
        {
            var o = new JsonObject { [countKey] = count };
            int cap = (int)Config(108, int.MaxValue);
            for (int i = 0; i < 4; i++)
            {
                string s = "ex_" + ExStats[i];
                u.P[s] = Math.Max(Int(u.P, s), Math.Min(cap, Int(u.P, s) + gain[i]));
                o[s] = Int(u.P, s);
            }
            return o;
        }

        // ---- gacha, bonuses, presents ----

        JsonNode PlayGacha(Req r)
        {
            var g = gachas.FirstOrDefault(x => Int(x, "gacha_id") == Int(r.P, "gacha_id")) ?? throw new ApiError(1002, "no such gacha");
            var cat = (g["category"] as JsonArray)?.FirstOrDefault(x => Int(x, "category_id") == Int(r.P, "category_id")) ?? throw new ApiError(1002, "no such category");
            var order = (cat["order"] as JsonArray)?.FirstOrDefault() ?? throw new ApiError(1002, "no order");
            Pay(r.U, Int(order, "price_type"), Int(order, "price"));
            if (Int(g, "gacha_id") == (int)Config(10, 0)) Step(r.U, 0); // the first gacha (game config TUTORIAL_GACHA_ID) is Step1 (START)
            int type = Int(g, "goods_type", 1);
            var pool = master[type == 2 ? "mst_parts" : "mst_doll"];
            var results = new JsonArray();
            for (int i = 0; i < Math.Max(1, Int(order, "count")); i++)
            {
                int id = Int(pool[rng.Next(pool.Count)], type == 2 ? "parts_id" : "doll_id");
                Give(r.U, type, id, 1);
                results.Add(new JsonObject { ["goods_type"] = type, ["goods_id"] = id });
            }
            cat["today_count"] = Int(cat, "today_count") + 1;
            // junk picks one of the three stage backgrounds of the discharge type (GachaAnim: 0 to 2).
            return new JsonObject { ["results"] = results, ["junk"] = rng.Next(3), ["open_story"] = new JsonArray() };
        }

        JsonNode LoginBonus(Req r)
        {
            var u = r.U;
            int obtain = 0;
            if (loginBonus.Count > 0 && u.BonusDate != DateTime.Today)
            {
                var item = loginBonus[u.BonusCount % loginBonus.Count];
                u.BonusCount++;
                u.BonusDate = DateTime.Today;
                obtain = Int(item, "bonus_item_id");
                Give(u, Int(item, "goods_type"), Int(item, "goods_id"), Int(item, "num"));
            }
            int got = loginBonus.Count == 0 || u.BonusCount == 0 ? -1 : (u.BonusCount - 1) % loginBonus.Count;
            var list = new JsonArray();
            for (int i = 0; i < loginBonus.Count; i++)
            {
                var o = (JsonObject)loginBonus[i].DeepClone();
                o["obtained_flag"] = i <= got ? 1 : 0;
                list.Add(o);
            }
            return new JsonObject { ["bonus_item_list"] = list, ["obtain_bonus_id"] = obtain };
        }

        JsonNode GetPresent(Req r)
        {
            var p = r.U.Presents.FirstOrDefault(x => Int(x, "present_id") == Int(r.P, "present_id")) ?? throw new ApiError(4010090, "受け取れるプレゼントがありません。");
            if (!Fits(r.U, p)) throw new ApiError(Int(p, "present_type") == 1 ? 4010001 : 4010002, "所持数が一杯です。");
            TakePresent(r.U, p);
            return p;
        }

        /// <summary>Whether the dolls or parts of a present fit the user's slots (other goods always do).</summary>
        static bool Fits(User u, JsonNode p)
        {
            int type = Int(p, "present_type"), n = Math.Max(1, Int(p, "number"));
            if (type == 1) return u.Dolls.Count + n <= Int(u.P, "doll_slot") + Int(u.P, "doll_slot_ex");
            return type != 2 || u.Parts.Count + n <= Int(u.P, "parts_slot") + Int(u.P, "parts_slot_ex");
        }

        /// <summary>get-dictionary's gacha_list: each gacha with the dolls it draws (a doll gacha draws every doll).</summary>
        JsonArray DictionaryGachas()
        {
            return new JsonArray(gachas.Select(g =>
            {
                var c = (JsonObject)g.DeepClone();
                c.Remove("category");
                c.Remove("goods_type");
                c["doll_ids"] = new JsonArray(master["mst_doll"].Where(d => Int(g, "goods_type", 1) == 1).Select(d => (JsonNode)Int(d, "doll_id")).ToArray());
                return (JsonNode)c;
            }).ToArray());
        }

        void TakePresent(User u, JsonNode p)
        {
            u.Presents.Remove(p);
            Give(u, Int(p, "present_type"), Int(p, "master_id"), Int(p, "number"));
        }

        JsonArray Facilities()
        {
            var list = new JsonArray();
            foreach (var f in master.TryGetValue("mst_facility", out var rows) ? rows : new JsonArray())
            {
                var prod = Mst("mst_production", "production_id", Int(f, "production_id"));
                list.Add(new JsonObject
                {
                    ["id"] = Int(f, "facility_id"), ["facility_id"] = Int(f, "facility_id"), ["name"] = Str(f, "name"), ["level"] = Int(prod, "level", 1),
                    ["resource_type"] = Int(f, "resource_type"), ["production"] = Int(prod, "production"), ["max_production"] = Int(prod, "max_production"),
                    ["upgrade_start_date"] = null, ["upgrade_end_date"] = null,
                });
            }
            return list;
        }

        /// <summary>get-eventpoint-reward: the event's points (event_points.json), less what the player has exchanged, the milestones, the exchanges with the times used, the ranking.</summary>
        JsonNode EventPoints(Req r)
        {
            int total = Int(eventPoints, "total_ep");
            var changes = (JsonArray)eventPoints["change_list"].DeepClone();
            foreach (var c in changes) c["change_count"] = r.U.EpChanges.TryGetValue(Int(c, "change_id"), out int n) ? n : 0;
            var assistant = r.U.Dolls.FirstOrDefault(d => Int(d, "assistant_flag") == 1) ?? r.U.Dolls.FirstOrDefault();
            var ranking = (JsonArray)eventPoints["ranking_data"].DeepClone();
            foreach (var x in ranking) x["eventpoint_id"] = Int(r.P, "ep_id");
            return new JsonObject
            {
                ["total_ep"] = total, ["next_ep"] = Int(eventPoints, "next_ep"), ["ep_type"] = Int(eventPoints, "ep_type"), ["reward_list"] = eventPoints["reward_list"].DeepClone(),
                ["use_ep"] = total - r.U.UsedEp, ["change_list"] = changes,
                ["user_ranking_data"] = new JsonObject { ["user_id"] = r.U.ContactId, ["name"] = Str(r.U.P, "name"), ["doll_id"] = Int(assistant, "doll_id"), ["rank"] = ranking.Count + 1, ["total_ep"] = total, ["eventpoint_id"] = Int(r.P, "ep_id") },
                ["ranking_data"] = ranking,
            };
        }

        /// <summary>change-eventpoint: spends the exchange's points and gives its items, within its limit (0: none).</summary>
        JsonNode ChangeEventPoints(Req r)
        {
            int id = Int(r.P, "change_id");
            var c = eventPoints["change_list"].AsArray().FirstOrDefault(x => Int(x, "change_id") == id) ?? throw new ApiError(1002, "no such exchange");
            int used = r.U.EpChanges.TryGetValue(id, out int n) ? n : 0;
            if (Int(eventPoints, "total_ep") - r.U.UsedEp < Int(c, "change_ep")) throw new ApiError(2090001, "ポイントが不足しています。");
            if (Int(c, "change_limit") > 0 && used >= Int(c, "change_limit")) throw new ApiError(2090002, "交換できる回数を超えています。");
            r.U.UsedEp += Int(c, "change_ep");
            r.U.EpChanges[id] = used + 1;
            foreach (var item in c["item_list"].AsArray()) Give(r.U, Int(item, "item_type"), Int(item, "item_id"), Int(item, "num"));
            return EventPoints(r);
        }

        // ---- quests and races ----

        JsonNode RaceInfo(Req r)
        {
            var st = Stage(Int(r.P, "stage_id")) ?? throw new ApiError(1002, "no such stage");
            var race = Mst("mst_race", "race_id", Int(st, "race_id")) ?? throw new ApiError(1002, "stage has no race");
            string course = Str(race, "course_id") ?? "";
            var o = new JsonObject
            {
                ["race_name"] = Str(race, "race_name"), ["course_id"] = int.TryParse(new string(course.Where(char.IsDigit).ToArray()), out int c) ? c : 0,
                ["team_name"] = Str(race, "team_name"), ["user_name"] = Str(race, "user_name"), ["bgm"] = Str(race, "bgm"),
                ["enemy_dolls"] = new JsonArray(new[] { 1, 2, 3 }.Select(i => Mst("mst_enemy_doll", "enemy_id", Int(race, "enemy_doll_" + i)))
                    .Where(e => e != null && Int(e, "enemy_id") != 0).Select(e => e.DeepClone()).ToArray()),
                ["campaign_title"] = null, // no campaign: the client halves AP when a title is set
            };
            foreach (string k in new[] { "time_limit", "victory_terms_1", "victory_terms_2", "attribute1_flag", "attribute2_flag", "attribute3_flag", "rarity1_flag", "rarity2_flag", "rarity3_flag", "rarity4_flag" })
                o[k] = Int(race, k);
            return o;
        }

        /// <summary>get-quest-list: the free quests of levels min_level..max_level that the player has reached (free_quest_progress), each run on the free-quest stage.</summary>
        JsonNode QuestList(Req r)
        {
            var st = master["mst_stage"].FirstOrDefault(x => Int(x, "type") == 3);
            var list = new JsonArray();
            int last = Math.Min(Int(r.P, "max_level"), Int(r.U.P, "free_quest_progress"));
            for (int level = Math.Max(1, Int(r.P, "min_level")); st != null && level <= last; level++)
                list.Add(new JsonObject
                {
                    ["no"] = level, ["title"] = Str(st, "name") + " Lv" + level, ["ap_cost"] = Int(st, "ap"), ["difficulty_name"] = "",
                    ["clear_flag"] = level < Int(r.U.P, "free_quest_progress"), ["stage_id"] = Int(st, "stage_id"),
                });
            return new JsonObject { ["quest_list"] = list };
        }

        JsonObject Progress(User u, int stageId, bool create)
        {
            var p = u.Progress.OfType<JsonObject>().FirstOrDefault(x => Int(x, "stage_id") == stageId);
            if (p == null && create)
                u.Progress.Add(p = new JsonObject { ["stage_id"] = stageId, ["new_flag"] = true, ["clear_flag"] = false, ["current_flag"] = false, ["mission1_flag"] = false, ["mission2_flag"] = false, ["mission3_flag"] = false });
            return p;
        }

        void SeenStage(User u, int stageId)
        {
            if (Stage(stageId) != null) Progress(u, stageId, true)["new_flag"] = false;
        }

        /// <summary>end-game / end-quest: on a win the stage is cleared, the next one opens, rewards and commander exp are given.</summary>
        JsonNode EndStage(User u, int stageId, bool win)
        {
            var st = Stage(stageId);
            var p = u.P;
            int beforeMaxAp = Int(p, "max_ap"), beforeSlot = Int(p, "parts_slot"), gainExp = 0;
            bool rankUp = false;
            var items = new JsonArray();
            var firstReward = new JsonArray();
            var opened = new JsonArray();
            if (win && st != null)
            {
                var prog = Progress(u, stageId, true);
                bool first = Int(prog, "clear_flag") == 0;
                prog["clear_flag"] = true; prog["new_flag"] = false; prog["current_flag"] = false; prog["mission1_flag"] = true;
                var next = master["mst_stage"].Where(x => Int(x, "type") == Int(st, "type") && Int(x, "stage_id") > stageId).OrderBy(x => Int(x, "stage_id")).FirstOrDefault();
                if (next != null && Progress(u, Int(next, "stage_id"), false) == null)
                {
                    Progress(u, Int(next, "stage_id"), true)["current_flag"] = true;
                    var story = Mst("mst_story", "story_id", Int(next, "story_id"));
                    if (Int(next, "story_id") != Int(st, "story_id") && story != null)
                        opened.Add(new JsonObject { ["event_type"] = Int(story, "type"), ["chapter"] = Int(story, "season"), ["episode"] = Int(story, "episode"), ["title"] = Str(story, "title") });
                }
                if (master.TryGetValue("mst_reward", out var rewards))
                    foreach (var rw in rewards.Where(x => Int(x, "reward_id") == Int(st, "reward_id") && Int(st, "reward_id") != 0))
                    {
                        bool firstOnly = Int(rw, "first_flag") == 1;
                        if (firstOnly && !first) continue;
                        Give(u, Int(rw, "goods_type"), Int(rw, "goods_id"), Int(rw, "max_num"));
                        (firstOnly ? firstReward : items).Add(new JsonObject { ["item_type"] = Int(rw, "goods_type"), ["item_id"] = Int(rw, "goods_id"), ["num"] = Int(rw, "max_num") });
                    }
                gainExp = Int(st, "user_exp");
                Add(p, "exp", gainExp);
                for (var next2 = Mst("mst_rankup_table", "rank", Int(p, "rank") + 1); next2 != null && Int(next2, "exp") > 0 && Int(p, "exp") >= Int(next2, "exp"); next2 = Mst("mst_rankup_table", "rank", Int(p, "rank") + 1))
                {
                    Add(p, "exp", -Int(next2, "exp"));
                    p["rank"] = Int(next2, "rank");
                    p["max_ap"] = Math.Max(Int(p, "max_ap"), Int(next2, "ap"));
                    Add(p, "parts_slot", Int(next2, "parts_slot_ex"));
                    p["ap"] = Math.Max(Int(p, "ap"), Int(p, "max_ap"));
                    rankUp = true;
                }
            }
            UserParam(u);
            return new JsonObject
            {
                ["open_story"] = opened, ["item_list"] = items, ["first_reward"] = firstReward, ["parts_levelup_info"] = new JsonArray(),
                ["rankup_reward_flag"] = false, ["material_01"] = Int(p, "material01"), ["material_02"] = Int(p, "material02"),
                ["material_03"] = Int(p, "material03"), ["material_04"] = Int(p, "material04"), ["magic_stone"] = Int(p, "magic_stone"),
                ["ap"] = Int(p, "ap"), ["before_max_ap"] = beforeMaxAp, ["after_max_ap"] = Int(p, "max_ap"),
                ["before_parts_slot"] = beforeSlot, ["after_parts_slot"] = Int(p, "parts_slot"), ["rank"] = Int(p, "rank"),
                ["rankup_flag"] = rankUp, ["exp"] = Int(p, "exp"), ["parts_exp"] = win ? Int(st, "parts_exp") : 0, ["obtain_user_exp"] = gainExp,
                ["get_ep"] = 0, ["total_ep"] = 0, ["use_ep"] = 0, ["bonus_ep"] = 0, ["event_point_reward"] = new JsonArray(),
            };
        }

        // ---- spending in-game stones (never real money) ----

        JsonNode RecoveryAp(Req r)
        {
            var p = r.U.P;
            UserParam(r.U);
            int before = Int(p, "ap");
            if (before >= Int(p, "max_ap")) throw new ApiError(2020001, "APは満タンです。");
            Pay(r.U, 7, (int)Config(1, 5));
            p["ap"] = Int(p, "max_ap");
            r.U.ApTime = DateTime.Now;
            return new JsonObject { ["before_recovery_ap"] = before, ["max_ap"] = Int(p, "max_ap"), ["magic_stone"] = Int(p, "magic_stone") };
        }

        JsonNode ExpandSlot(Req r)
        {
            var p = r.U.P;
            bool dolls = Int(r.P, "extension") == 1;
            string slot = dolls ? "doll_slot" : "parts_slot";
            int before = Int(p, slot) + Int(p, slot + "_ex");
            int cap = (int)Config(dolls ? 100 : 101, 999);
            if (before >= cap) throw new ApiError(dolls ? 2030001 : 2030002, "これ以上拡張できません。");
            Pay(r.U, 7, (int)Config(dolls ? 2 : 3, 10));
            int add = Math.Min(cap - before, (int)Config(dolls ? 5 : 6, 5));
            Add(p, slot + "_ex", add);
            return new JsonObject { ["before_limit"] = before, ["current_limit"] = before + add, ["magic_stone"] = Int(p, "magic_stone") };
        }
    }
}
