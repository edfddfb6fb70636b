// Stands for the app's cloud server (the addresses in src/Api/ApiBase.cs). Start it with
//   dotnet run --project stubs/LorroRix.Server -- --urls http://127.0.0.1:5080
// the address that server_url in the app's App.config ships with.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace LorroRix.Server
{
    public static class ServerHost
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Builds the server. Settings: urls (loopback only), DataFolder (where store.json is kept), AesKey (the app's key).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            string urls = builder.Configuration["urls"];
            if (string.IsNullOrWhiteSpace(urls))
            {
                urls = DefaultUrl;
                builder.WebHost.UseUrls(urls);
            }
            foreach (string url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string host = new Uri(url.Trim()).Host;
                if (host != "127.0.0.1" && host != "localhost" && host != "[::1]")
                {
                    throw new ArgumentException("The server binds to loopback only: " + url);
                }
            }

            string dataFolder = builder.Configuration["DataFolder"];
            if (string.IsNullOrWhiteSpace(dataFolder))
            {
                dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorroRix.Server");
            }
            var store = new ServerStore(dataFolder);
            var crypto = new ServerCrypto(builder.Configuration["AesKey"] ?? "YOUR_AES_KEY_16B");
            var api = new ServerApi(store, crypto, Path.Combine(AppContext.BaseDirectory, "Files"));

            var app = builder.Build();
            // GET {base}/v5/web/activate: the client only checks for 200.
            app.MapGet("/v5/web/activate", () => Results.Ok());
            app.MapPost("/v5/secret/{method}", (HttpContext ctx, string method) => api.Handle(ctx, null, method));
            app.MapPost("/v5/{cls}/secret/{method}", (HttpContext ctx, string cls, string method) => api.Handle(ctx, cls, method));
            return app;
        }
    }

    public class Program
    {
        public static void Main(string[] args)
        {
            ServerHost.Build(args).Run();
        }
    }
}
