// Stands for the cloud server's v5 API as src/Api/Api*V5.cs calls it: one handler per
// {class}/{method}, answering the {code,msg,data} envelope from the store and the files in Files/.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorroRix.Server
{
    public class Reply
    {
        public int code { get; set; }
        public string msg { get; set; }
        public object data { get; set; }

        public static Reply Ok(object data)
        {
            return new Reply { code = 0, msg = "success", data = data };
        }

        public static Reply Fail(int code, string msg)
        {
            return new Reply { code = code, msg = msg };
        }
    }

    public class Call
    {
        public JObject body;
        public UserRecord user;
    }

    public class ServerApi
    {
        /// <summary>
        /// The code the client treats as an expired token (ApiMemoV5, ApiTagV5).
        /// </summary>
        public const int TokenExpired = 10703;
        private const int Failed = 1;
        private static readonly string[] NonceFields = { "rand", "data_version", "authorize", "nonce", "nonce_str" };
        // ETypeLoginNew values, which login_auth/list answers as strings.
        private static readonly string[] LoginTypes = { "none", "weixin", "qq", "facebook", "google", "mail", "huawei", "microsoft", "apple" };

        private readonly ServerStore store;
        private readonly ServerCrypto crypto;
        private readonly string filesFolder;
        private readonly Dictionary<string, Func<Call, Reply>> handlers = new Dictionary<string, Func<Call, Reply>>();
        private readonly HashSet<string> anonymous = new HashSet<string>
        {
            "/login", "/server_time", "/product_list", "/check_token", "version/get", "version/check",
            "notice/getlist", "holiday/getlist", "crash/submit", "weather/getlist", "weather/getnow"
        };

        public ServerApi(ServerStore store, ServerCrypto crypto, string filesFolder)
        {
            this.store = store;
            this.crypto = crypto;
            this.filesFolder = filesFolder;
            Register();
        }

        public async Task Handle(HttpContext ctx, string cls, string method)
        {
            string name = (cls ?? "") + "/" + method;
            if (!handlers.TryGetValue(name, out var handler))
            {
                ctx.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            string raw;
            using (var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8))
            {
                raw = await reader.ReadToEndAsync();
            }
            Reply reply;
            try
            {
                string json = crypto.Decrypt(raw);
                var call = new Call
                {
                    body = string.IsNullOrWhiteSpace(json) ? new JObject() : JsonConvert.DeserializeObject<JObject>(json, ServerStore.JsonSettings)
                };
                lock (store.Sync)
                {
                    call.user = store.UserByToken(ctx.Request.Headers["X-Dalsara-Authorization"].ToString());
                    reply = call.user == null && !anonymous.Contains(name) ? Reply.Fail(TokenExpired, "token invalid or expired") : handler(call);
                }
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException || ex is System.Security.Cryptography.CryptographicException)
            {
                reply = Reply.Fail(Failed, "bad request body");
            }
            string text = crypto.Encrypt(JsonConvert.SerializeObject(reply));
            ctx.Response.Headers["X-Dalsara-Timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            ctx.Response.ContentType = "application/json";
            // The *Compress calls (PostUrlJsonByCompress) look for the gzip magic and unpack first.
            byte[] bytes = method == "getCompress" || method == "getlistByCompress" ? ServerCrypto.Gzip(text) : Encoding.UTF8.GetBytes(text);
            await ctx.Response.Body.WriteAsync(bytes, 0, bytes.Length);
        }

        private void Register()
        {
            // Synced collections, keyed by their ids.
            RegisterItems("list", "list_id", "getCompress", "get");
            RegisterItems("memo", "memo_id", "getlistByCompress", "getlist");
            RegisterItems("board", "board_id", "getlist");
            RegisterItems("note", "board_id", "getlist");
            RegisterItems("tag", "tag_id", "getlistByCompress", "getlist");
            RegisterItems("plan", "plan_id", "getCompress", "getlist");
            RegisterItems("calendar", "calendar_id", "getlist");
            foreach (string cls in new[] { "list", "memo" })
            {
                handlers[cls + "/done"] = c => Change(c, cls, cls + "_id", "done");
                handlers[cls + "/recover"] = c => Change(c, cls, cls + "_id", "recover");
                handlers[cls + "/stick"] = c => Change(c, cls, cls + "_id", "stick");
            }
            handlers["board/queryboardsort"] = c => Reply.Ok(c.user.board_sort);
            handlers["board/updateboardsort"] = UpdateBoardSort;
            handlers["tag/recommend"] = Recommend;

            // Pulls from third-party calendars happen behind the real server; here nothing is pulled.
            handlers["calendar/sync_all"] = c => Reply.Fail(Failed, "third-party calendar sync is not available on this server");
            handlers["calendar/syncbyid"] = handlers["calendar/sync_all"];
            handlers["events/sync_all"] = handlers["calendar/sync_all"];
            handlers["events/sync_type"] = handlers["calendar/sync_all"];
            handlers["events/getlistByCompress"] = c => Reply.Ok(Items(c.user, "events").ToList());
            handlers["events/getlist"] = handlers["events/getlistByCompress"];
            handlers["events/getByType"] = c => Reply.Ok(Items(c.user, "events").Where(e => (string)e["source"] == (string)c.body["open_type"]).ToList());
            handlers["programme/getlistByCompress"] = c => Reply.Ok(Items(c.user, "programme").ToList());
            handlers["programme/getlist"] = handlers["programme/getlistByCompress"];
            handlers["programme/getlistById"] = c => Reply.Ok(Items(c.user, "programme").Where(p => (string)p["calendar_id"] == FirstString(c.body, "calendar_id", "id")).ToList());

            // Sign-in and the account.
            handlers["/login"] = Login;
            handlers["/check_token"] = c => c.user != null ? Reply.Ok(new { @checked = "1" }) : new Reply { code = TokenExpired, msg = "token invalid or expired", data = new { @checked = "0" } };
            handlers["user/delete"] = c => { store.DeleteUser(c.user); store.Save(); return Reply.Ok(null); };
            handlers["login_auth/list"] = c => Reply.Ok(c.user.logins.Select(l => Array.IndexOf(LoginTypes, l.open_type).ToString()).Distinct().ToList());
            handlers["login_auth/get"] = c => Reply.Ok(c.user.logins.Exists(l => l.open_type == FirstString(c.body, "open_type")));
            handlers["login_auth/bind"] = Bind;
            handlers["login_auth/unbind"] = c => { c.user.logins.RemoveAll(l => l.open_type == (string)c.body["open_type"]); store.Save(); return Reply.Ok(null); };

            // Membership and payment: nothing is ever paid.
            handlers["/vip_days"] = c => Reply.Ok(new { vip_days = 0, has_recharge_record = 0, expiration_date = "" });
            handlers["/register_days"] = c => Reply.Ok((ServerStore.Now().Date - DateTime.Parse(c.user.create_time, CultureInfo.InvariantCulture).Date).Days + 1);
            handlers["/product_list"] = c => Reply.Ok(ReadFile("products.json").Children<JObject>()
                .Where(p => c.body["product_type"] == null || (string)p["cur_type"] == (string)c.body["product_type"]).ToList());
            // No payment provider stands behind this server: no QR code is made, and the attempt's
            // order is the one the client records through add_order.
            handlers["pay/unified_order"] = c => Reply.Fail(Failed, "online payment is not available on this server");
            handlers["pay/add_order"] = c => Reply.Ok(new { transaction_id = (string)AddOrder(c.user, c.body, (string)c.body["pay_channel"], (string)c.body["price"], (string)c.body["price_unit"])["transaction_id"] });
            handlers["pay/queryOrder"] = c => c.user.orders.Exists(o => (string)o["transaction_id"] == FirstString(c.body, "tradeNo", "trade_no", "transaction_id")) ? Reply.Ok(0) : Reply.Fail(Failed, "order not found");
            handlers["pay/refundOrder"] = c => Reply.Fail(Failed, "the order was not paid, so there is nothing to refund");
            handlers["pay/order_list"] = c => Reply.Ok(new { is_have_refund = 0, order_list = c.user.orders });
            handlers["pay/order_reward_list"] = handlers["pay/order_list"];
            // No recharge promotion runs here: data null is "no activity" to the client.
            handlers["/activity_status"] = c => Reply.Ok(null);

            // Server data from Files/.
            handlers["/server_time"] = c => Reply.Ok(ServerStore.NowText());
            handlers["version/get"] = c =>
            {
                var v = (JObject)ReadFile("version.json");
                return Reply.Ok(new { version = (string)v["version"], desc = (string)v["changelogZh"], desc_en = (string)v["changelogEn"] });
            };
            handlers["version/check"] = c => Reply.Ok(ReadFile("version.json"));
            handlers["notice/getlist"] = c => Reply.Ok(ReadFile("notices.json"));
            handlers["holiday/getlist"] = c => Reply.Ok(ReadFile("holidays.json"));
            handlers["weather/getlist"] = c => Reply.Ok(Weather(c.body).Take(15).ToList());
            handlers["weather/getnow"] = c => Reply.Ok(Weather(c.body).FirstOrDefault(w => (string)w["date"] == ServerStore.Now().ToString("yyyy-MM-dd")));
            // No assistant stands behind this server: questions get no answer and typed text is not parsed.
            handlers["/customerService"] = c => Reply.Fail(Failed, "no assistant answers on this server");
            handlers["/conversation"] = handlers["/customerService"];
            handlers["crash/submit"] = c =>
            {
                c.body["time"] = ServerStore.NowText();
                store.AppendLine("crash-reports.jsonl", c.body.ToString(Formatting.None));
                return Reply.Ok(null);
            };
        }

        private void RegisterItems(string cls, string idKey, params string[] reads)
        {
            foreach (string read in reads)
            {
                handlers[cls + "/" + read] = c => Reply.Ok(Items(c.user, cls).Where(i => Matches(i, c.body)).ToList());
            }
            handlers[cls + "/create"] = c => Upsert(c, cls, idKey, true);
            handlers[cls + "/update"] = c => Upsert(c, cls, idKey, false);
            handlers[cls + "/delete"] = c => Change(c, cls, idKey, "delete");
        }

        private static IEnumerable<JObject> Items(UserRecord user, string cls)
        {
            return user.Collection(cls).Values;
        }

        /// <summary>
        /// The read filters the client sends: GetQueryCondition {status (9 = all), query_create_time_from/to},
        /// the deleted-export {State, ModifyTime}, and a query naming only a time (memo GetListReq byDoneTime),
        /// which asks for items done since then.
        /// </summary>
        private static bool Matches(JObject item, JObject q)
        {
            int state = (int?)item["state"] ?? 0;
            if (q["status"] != null || q["State"] != null || q["query_create_time_from"] != null)
            {
                int? status = (int?)q["status"];
                if (status.HasValue && status.Value != 9 && status.Value != state)
                {
                    return false;
                }
                if (q["State"] != null && (int)q["State"] != state)
                {
                    return false;
                }
                return InRange(item["create_time"], q["query_create_time_from"], q["query_create_time_to"])
                    && InRange(item["modify_time"], q["ModifyTime"], null);
            }
            var since = q.Properties().Select(p => p.Value).FirstOrDefault(v => v.Type == JTokenType.String && ParseTime(v).HasValue);
            if (since != null)
            {
                return !string.IsNullOrEmpty((string)item["done_time"]) && InRange(item["done_time"], since, null);
            }
            return true;
        }

        private static bool InRange(JToken value, JToken from, JToken to)
        {
            DateTime? t = ParseTime(value);
            DateTime? f = ParseTime(from);
            DateTime? e = ParseTime(to);
            if (!f.HasValue && !e.HasValue)
            {
                return true;
            }
            return t.HasValue && (!f.HasValue || t.Value >= f.Value) && (!e.HasValue || t.Value <= e.Value);
        }

        private static DateTime? ParseTime(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            if (token.Type == JTokenType.Date)
            {
                return (DateTime)token;
            }
            return DateTime.TryParse((string)token, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt) ? dt : (DateTime?)null;
        }

        private Reply Upsert(Call c, string cls, string idKey, bool isCreate)
        {
            string id = (string)c.body[idKey];
            if (string.IsNullOrEmpty(id))
            {
                return Reply.Fail(Failed, idKey + " is missing");
            }
            var coll = c.user.Collection(cls);
            coll.TryGetValue(id, out var item);
            string now = ServerStore.NowText();
            string createTime = item == null ? null : (string)item["create_time"];
            item ??= new JObject();
            foreach (var prop in c.body.Properties())
            {
                if (!NonceFields.Contains(prop.Name))
                {
                    item[prop.Name] = prop.Value;
                }
            }
            // The client copies server_time into create_time on create and into modify_time on every write.
            item["create_time"] = isCreate || createTime == null ? now : createTime;
            item["modify_time"] = now;
            if (cls == "calendar")
            {
                // The calendar is never reached from here, so it shows as not connected (sync_state 1 = connected).
                item["sync_state"] = 2;
            }
            coll[id] = item;
            store.Save();
            if (cls == "calendar")
            {
                return Reply.Ok(new { sync_state = 2, modify_time = now, server_time = now });
            }
            return Reply.Ok(new { server_time = now });
        }

        /// <summary>
        /// done, recover, delete and stick. States: list 0 to-do, 1 done; memo 1 normal, 3 done; 2 deleted.
        /// </summary>
        private Reply Change(Call c, string cls, string idKey, string action)
        {
            string id = (string)c.body[idKey];
            string now = ServerStore.NowText();
            if (string.IsNullOrEmpty(id) || !c.user.Collection(cls).TryGetValue(id, out var item))
            {
                // A delete of an item the server never got leaves nothing to delete.
                return action == "delete" && !string.IsNullOrEmpty(id) ? Reply.Ok(new { server_time = now }) : Reply.Fail(Failed, cls + " not found");
            }
            switch (action)
            {
                case "done":
                    item["state"] = cls == "memo" ? 3 : 1;
                    item["done_time"] = now;
                    break;
                case "recover":
                    item["state"] = cls == "memo" ? 1 : 0;
                    item["done_time"] = "";
                    break;
                case "delete":
                    item["state"] = 2;
                    break;
                case "stick":
                    item["stick_time"] = (int?)c.body["stick"] == 1 ? now : "";
                    break;
            }
            item["modify_time"] = now;
            store.Save();
            return Reply.Ok(new { server_time = now });
        }

        private Reply UpdateBoardSort(Call c)
        {
            string now = ServerStore.NowText();
            c.user.board_sort = new JObject
            {
                ["board_sort_result"] = (string)c.body["board_sort_result"] ?? "[]",
                ["create_time"] = (string)c.user.board_sort?["create_time"] ?? now,
                ["modify_time"] = now
            };
            store.Save();
            return Reply.Ok(new { server_time = now });
        }

        /// <summary>
        /// The user's most used tag names, counted over the tag lists of items not deleted.
        /// </summary>
        private Reply Recommend(Call c)
        {
            int limit = (int?)c.body["limit"] ?? 9;
            var counts = new Dictionary<string, int>();
            foreach (string cls in new[] { "list", "memo", "plan" })
            {
                foreach (var item in Items(c.user, cls).Where(i => (int?)i["state"] != 2 && InRange(i["modify_time"], c.body["modify_time"], null)))
                {
                    if (item["tag_list"] is JArray tags)
                    {
                        foreach (string tag in tags.Values<string>().Where(t => !string.IsNullOrEmpty(t)))
                        {
                            counts[tag] = counts.TryGetValue(tag, out int n) ? n + 1 : 1;
                        }
                    }
                }
            }
            return Reply.Ok(counts.OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key, StringComparer.Ordinal).Take(limit).Select(kv => kv.Key).ToList());
        }

        /// <summary>
        /// Sign-in stand-in: the code (or open id, or mail) the sign-in window hands over names the account.
        /// </summary>
        private Reply Login(Call c)
        {
            var identity = Identity(c.body);
            if (identity == null)
            {
                return Reply.Fail(Failed, "sign-in data is missing");
            }
            var user = store.FindByLogin(identity.open_type, identity.key);
            bool isNew = user == null;
            if (isNew)
            {
                var data = c.body["data"] as JObject;
                user = store.CreateUser((string)data?["open_nick"] ?? (string)data?["mail"] ?? identity.open_type + " user");
                user.logins.Add(identity);
            }
            else if (identity.passwd_hash != null && user.logins.Find(l => l.open_type == identity.open_type && l.key == identity.key).passwd_hash != identity.passwd_hash)
            {
                return Reply.Fail(Failed, "wrong mail or password");
            }
            string token = store.IssueToken(user);
            store.Save();
            return Reply.Ok(new
            {
                uid = user.uid,
                open_nick = user.open_nick,
                token = token,
                login_type = isNew ? 1 : 0,
                head_img_url = "",
                register_days = (ServerStore.Now().Date - DateTime.Parse(user.create_time, CultureInfo.InvariantCulture).Date).Days + 1
            });
        }

        private Reply Bind(Call c)
        {
            var identity = Identity(c.body);
            if (identity == null)
            {
                return Reply.Fail(Failed, "sign-in data is missing");
            }
            var owner = store.FindByLogin(identity.open_type, identity.key);
            if (owner != null && owner.uid != c.user.uid)
            {
                // 15: the client's "already linked to another account" message.
                return Reply.Fail(15, "this account is linked to another user");
            }
            if (owner == null)
            {
                c.user.logins.Add(identity);
                store.Save();
            }
            return Reply.Ok(null);
        }

        private static LoginIdentity Identity(JObject body)
        {
            var data = body["data"] as JObject;
            string openType = (string)body["open_type"];
            if (data == null || string.IsNullOrEmpty(openType))
            {
                return null;
            }
            string key = openType == "mail" ? (string)data["mail"] : (string)data["open_id"] ?? (string)data["code"];
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }
            return new LoginIdentity
            {
                open_type = openType,
                key = key,
                passwd_hash = openType == "mail" ? ServerStore.HashPassword((string)data["passwd"]) : null
            };
        }

        private JObject AddOrder(UserRecord user, JObject body, string payChannel, string amount, string unit)
        {
            var product = ReadFile("products.json").Children<JObject>().FirstOrDefault(p => (string)p["product_id"] == (string)body["product_id"]);
            var order = new JObject
            {
                ["product_id"] = (string)body["product_id"],
                ["product_name"] = (string)product?["product_name"] ?? "",
                ["amount"] = amount ?? ((int?)product?["amount"] ?? 0).ToString(),
                ["unit"] = unit ?? (string)product?["cur_type"] ?? "",
                ["pay_channel"] = payChannel ?? "",
                ["transaction_id"] = ServerStore.Now().ToString("yyyyMMddHHmmss") + Guid.NewGuid().ToString("N").Substring(0, 8),
                ["create_time"] = ServerStore.NowText(),
                ["is_refund"] = 0,
                ["is_over"] = 0,
                ["is_reward"] = 0,
                ["reward_type"] = 0,
                ["reward_days"] = 0
            };
            user.orders.Add(order);
            store.Save();
            return order;
        }

        /// <summary>
        /// Weather from Files/weather.json: its days, in order, dated from today on.
        /// </summary>
        private IEnumerable<JObject> Weather(JObject body)
        {
            DateTime today = ServerStore.Now().Date;
            return ReadFile("weather.json").Children<JObject>()
                .Select((w, i) =>
                {
                    var day = (JObject)w.DeepClone();
                    day["date"] = today.AddDays(i).ToString("yyyy-MM-dd");
                    day["index"] = i;
                    return day;
                });
        }

        private JToken ReadFile(string name)
        {
            return JsonConvert.DeserializeObject<JToken>(File.ReadAllText(Path.Combine(filesFolder, name)), ServerStore.JsonSettings);
        }

        private static string FirstString(JObject body, params string[] names)
        {
            foreach (string name in names)
            {
                if (body[name] != null)
                {
                    return (string)body[name];
                }
            }
            // The request types name their one field (Str<T>, PositionStr<T>, CommonIdStr<T>); take the first string.
            return body.Properties().Where(p => p.Name != "nonce" && p.Value.Type == JTokenType.String).Select(p => (string)p.Value).FirstOrDefault();
        }
    }
}
