// Stands for the cloud server's database: users, sessions and each user's synced items,
// kept in memory and written to one JSON file in the data folder so a restart keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorroRix.Server
{
    public class LoginIdentity
    {
        public string open_type { get; set; }
        public string key { get; set; }
        public string passwd_hash { get; set; }
    }

    public class UserRecord
    {
        public long uid { get; set; }
        public string open_nick { get; set; }
        public string create_time { get; set; }
        public List<LoginIdentity> logins { get; set; } = new List<LoginIdentity>();
        /// <summary>
        /// Collection name (list, memo, board, note, tag, plan, calendar, events, programme) to items by id.
        /// </summary>
        public Dictionary<string, Dictionary<string, JObject>> items { get; set; } = new Dictionary<string, Dictionary<string, JObject>>();
        public JObject board_sort { get; set; }
        public List<JObject> orders { get; set; } = new List<JObject>();

        public Dictionary<string, JObject> Collection(string name)
        {
            if (!items.TryGetValue(name, out var coll))
            {
                coll = new Dictionary<string, JObject>();
                items[name] = coll;
            }
            return coll;
        }
    }

    public class StoreData
    {
        public long next_uid { get; set; } = 10001;
        public Dictionary<long, UserRecord> users { get; set; } = new Dictionary<long, UserRecord>();
        public Dictionary<string, long> tokens { get; set; } = new Dictionary<string, long>();
    }

    public class ServerStore
    {
        public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        // Strings that look like dates stay the strings the app sent.
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
        public readonly object Sync = new object();
        public StoreData Data { get; private set; }
        public string Folder { get; }
        private readonly string file;

        public ServerStore(string folder)
        {
            Folder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Folder);
            file = Path.Combine(Folder, "store.json");
            Data = File.Exists(file) ? JsonConvert.DeserializeObject<StoreData>(File.ReadAllText(file), JsonSettings) ?? new StoreData() : new StoreData();
        }

        /// <summary>
        /// Server times are China Standard Time (UTC+8), as the client's TimeZoneUtils expects.
        /// </summary>
        public static DateTime Now()
        {
            return DateTime.UtcNow.AddHours(8);
        }

        public static string NowText()
        {
            return Now().ToString(TimeFormat);
        }

        /// <summary>
        /// Writes the whole store; call inside lock (Sync).
        /// </summary>
        public void Save()
        {
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(Data, Formatting.Indented));
            File.Move(tmp, file, true);
        }

        public UserRecord UserByToken(string token)
        {
            if (string.IsNullOrEmpty(token) || !Data.tokens.TryGetValue(token, out long uid))
            {
                return null;
            }
            Data.users.TryGetValue(uid, out var user);
            return user;
        }

        public UserRecord FindByLogin(string openType, string key)
        {
            foreach (var user in Data.users.Values)
            {
                if (user.logins.Exists(l => l.open_type == openType && l.key == key))
                {
                    return user;
                }
            }
            return null;
        }

        public UserRecord CreateUser(string nick)
        {
            var user = new UserRecord { uid = Data.next_uid++, open_nick = nick, create_time = NowText() };
            Data.users[user.uid] = user;
            return user;
        }

        public string IssueToken(UserRecord user)
        {
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            Data.tokens[token] = user.uid;
            return token;
        }

        public void DeleteUser(UserRecord user)
        {
            Data.users.Remove(user.uid);
            var gone = new List<string>();
            foreach (var kv in Data.tokens)
            {
                if (kv.Value == user.uid)
                {
                    gone.Add(kv.Key);
                }
            }
            gone.ForEach(t => Data.tokens.Remove(t));
        }

        public static string HashPassword(string passwd)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(passwd ?? ""))).ToLowerInvariant();
        }

        public void AppendLine(string name, string line)
        {
            File.AppendAllText(Path.Combine(Folder, name), line + Environment.NewLine);
        }
    }
}
