/*
 * Starts the server from ServerHost.Build on a loopback port chosen at start. Post then talks to
 * it as the client does: AES-encrypted JSON bodies, a token header, and gzip on the *Compress
 * routes. Every reply must carry a timestamp header and decrypt to JSON with a code and data. Each
 * test logs in for a token, then exercises list items, token refusal or payment calls.
 * IAsyncLifetime starts the server before each test instance and removes its data folder after.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using LorroRix.Server;
using LorroRix.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LorroRix.Tests
{
    /// <summary>
    /// The server replacement on a free loopback port, spoken to as ApiBase does: AES bodies from the app's
    /// AesUtils, the token header, and gzip on the *Compress calls.
    /// </summary>
    public class ServerTests : IAsyncLifetime
    {
        /// <summary>
        /// A new folder per test instance, so tests never share stored data.
        /// </summary>
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "lorrorix-server-" + Guid.NewGuid().ToString("N"));
        private readonly HttpClient http = new HttpClient();
        private WebApplication app;
        private string baseUrl;

        public async Task InitializeAsync()
        {
            // Port 0 lets the system pick a free port. The real address is only known once
            // started, so it is read from IServerAddressesFeature after StartAsync.
            app = ServerHost.Build(new[] { "--urls", "http://127.0.0.1:0", "--DataFolder", dataFolder });
            await app.StartAsync();
            baseUrl = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        }

        public async Task DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
            // Deleted recursively, only after the server has been stopped and disposed.
            Directory.Delete(dataFolder, true);
        }

        private async Task<JObject> Post(string path, object body, string token, bool compressed = false)
        {
            // A null body is sent as an encrypted empty string, not as "null".
            string json = body == null ? "" : JObject.FromObject(body).ToString(Newtonsoft.Json.Formatting.None);
            var request = new HttpRequestMessage(HttpMethod.Post, baseUrl + "/v5/" + path)
            {
                Content = new StringContent(AesUtils.Encrypt(json), Encoding.UTF8, "application/json")
            };
            // A null token, as at login, is sent as an empty header.
            request.Headers.Add("X-Dalsara-Authorization", token ?? "");
            var response = await http.SendAsync(request);
            Assert.True(response.Headers.Contains("X-Dalsara-Timestamp"));
            byte[] bytes = await response.Content.ReadAsByteArrayAsync();
            // Holds both ways: a plain route must not answer gzip, and a *Compress route must
            // start with the two-byte gzip header.
            Assert.Equal(compressed, bytes.Length >= 2 && bytes[0] == 0x1F && bytes[1] == 0x8B);
            if (compressed)
            {
                using var gzip = new GZipStream(new MemoryStream(bytes), CompressionMode.Decompress);
                using var output = new MemoryStream();
                gzip.CopyTo(output);
                bytes = output.ToArray();
            }
            // Once unzipped, the bytes are the UTF-8 text of the ciphertext, which is decrypted
            // and parsed.
            return JObject.Parse(AesUtils.Decrypt(Encoding.UTF8.GetString(bytes)));
        }

        private async Task<string> Login(string code)
        {
            var login = await Post("secret/login", new { open_type = "weixin", client_type = "pc2", data = new { code } }, null);
            // A code of 0 marks success throughout these replies.
            Assert.Equal(0, (int)login["code"]);
            return (string)login["data"]["token"];
        }

        private static object FullQuery()
        {
            // The query the tests use to fetch every item: an early create-time floor with an
            // empty upper bound.
            return new { status = 9, query_create_time_from = "2016-06-06 06:00:00", query_create_time_to = "" };
        }

        private static object ListItem(string id)
        {
            // A fresh rand goes with every request. getlist replies must not echo it back.
            return new
            {
                list_id = id, content = "buy milk", checksum = "", create_time = "2026-12-01 08:00:00", modify_time = "2026-12-01 08:00:00",
                done_time = "", stick_time = "", state = 0, plan_id = "", tag_list = new[] { "home" }, target_date = "2026-12-02",
                list_all_day = "1", rand = Guid.NewGuid()
            };
        }

        [Fact]
        public async Task CreatedListItemComesBackFromGetlist()
        {
            string token = await Login("code-1");
            var created = await Post("list/secret/create", ListItem("todo-1"), token);
            Assert.Equal(0, (int)created["code"]);
            // The create reply's server_time is what the stored item later shows as create_time.
            string serverTime = (string)created["data"]["server_time"];
            Assert.True(DateTime.TryParse(serverTime, out _));

            var compressed = await Post("list/secret/getCompress", FullQuery(), token, true);
            var plain = await Post("list/secret/get", FullQuery(), token);
            foreach (var reply in new[] { compressed, plain })
            {
                var item = Assert.Single((JArray)reply["data"]);
                Assert.Equal("todo-1", (string)item["list_id"]);
                Assert.Equal("buy milk", (string)item["content"]);
                Assert.Equal("home", (string)item["tag_list"][0]);
                // The server stamps create_time with its own time, not the client's 08:00 value.
                Assert.Equal(serverTime, (string)item["create_time"]);
                Assert.Null(item["rand"]);
            }
        }

        [Fact]
        public async Task BadTokenIsRefusedAsExpired()
        {
            await Login("code-2");
            var list = await Post("memo/secret/getlistByCompress", FullQuery(), "not-a-token", true);
            // An unknown token gets the TokenExpired code even while another login is valid.
            Assert.Equal(ServerApi.TokenExpired, (int)list["code"]);
            var check = await Post("secret/check_token", null, "not-a-token");
            // check_token must not report the bad token as checked.
            Assert.NotEqual("1", (string)check["data"]["checked"]);
        }

        [Fact]
        public async Task DoneAndDeleteShowInTheNextGetlist()
        {
            string token = await Login("code-3");
            await Post("list/secret/create", ListItem("todo-3"), token);

            var done = await Post("list/secret/done", new { list_id = "todo-3", modify_time = "2026-12-01 09:00:00", rand = Guid.NewGuid() }, token);
            var item = Assert.Single((JArray)(await Post("list/secret/get", FullQuery(), token))["data"]);
            Assert.Equal(1, (int)item["state"]);
            // done_time is taken from the done reply's server time.
            Assert.Equal((string)done["data"]["server_time"], (string)item["done_time"]);

            await Post("list/secret/delete", new { list_id = "todo-3", modify_time = "2026-12-01 10:00:00", rand = Guid.NewGuid() }, token);
            // A query for deleted items: the deleted item comes back with state 2.
            var deleted = await Post("list/secret/getCompress", new { State = 2, ModifyTime = "2016-06-06 06:00:00" }, token, true);
            Assert.Equal(2, (int)Assert.Single((JArray)deleted["data"])["state"]);
        }

        [Fact]
        public async Task OrdersStayUnpaidAndVipDaysStayZero()
        {
            string token = await Login("code-4");
            // One WeChat attempt, as the membership page makes it: add_order, then unified_order.
            await Post("pay/secret/add_order", new { product_id = "pro_year_cny", price = "9800", price_unit = "CNY", pay_channel = "wxpay", trade_type = "NATIVE", client_type = "pc", nonce = "n" }, token);
            var order = await Post("pay/secret/unified_order", new { product_id = "pro_year_cny", trade_type = "NATIVE", client_type = "pc", nonce_str = "n" }, token);
            // unified_order must answer with a non-zero code, so no payment starts.
            Assert.NotEqual(0, (int)order["code"]);
            await Post("pay/secret/add_order", new { product_id = "pro_year_usd", price = "1999", price_unit = "USD", pay_channel = "paypal", trade_type = "", client_type = "pc", nonce = "n" }, token);

            // The Orders tab asks order_reward_list: every order the user made, one per attempt.
            var orders = (JArray)(await Post("pay/secret/order_reward_list", new { }, token))["data"]["order_list"];
            // Both add_order attempts come back in the order made, one entry each.
            Assert.Equal(new[] { "wxpay", "paypal" }, orders.Select(o => (string)o["pay_channel"]));
            Assert.All(orders, o => Assert.Equal(0, (int)o["is_over"]));
            // Refunding an unpaid order fails, and the user's vip_days stays 0.
            Assert.NotEqual(0, (int)(await Post("pay/secret/refundOrder", new { transaction_id = (string)orders[0]["transaction_id"], nonce = "n" }, token))["code"]);
            Assert.Equal(0, (int)(await Post("secret/vip_days", null, token))["data"]["vip_days"]);
        }
    }
}
