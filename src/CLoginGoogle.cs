namespace LorroRix
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Http;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;
    using Newtonsoft.Json.Linq;
    using LorroRix.Module;

    /// <summary>
    /// Google sign-in. Google refuses embedded browsers, so GetInfo runs the flow in the default
    /// browser with a loopback redirect and leaves the profile in user (in the UserOpenWX shape),
    /// which the sign-in pages poll. GetUrl/Get_Code/Get_AccessTokenAndOpenId serve a flow that
    /// watches the redirect to ReturnUrl itself.
    /// </summary>
    class CLoginGoogle
    {
        private static string client_id = "YOUR_GOOGLE_CLIENT_ID";
        private static string appKey = "YOUR_GOOGLE_CLIENT_SECRET";
        public static string ReturnUrl = "https://login.notesapp.example/login";
        /// <summary>
        /// How long GetInfo waits for the browser to come back.
        /// </summary>
        private static readonly TimeSpan WaitBrowser = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Set by GetInfo once sign-in succeeded; null until then and after a failure.
        /// </summary>
        public UserOpenWX user;

        /// <summary>
        /// The redirect the code was issued for; the token request must repeat it.
        /// </summary>
        private string redirectUri = ReturnUrl;

        public static string GetUrl()
        {
            return BuildUrl(ReturnUrl);
        }

        private static string BuildUrl(string redirect)
        {
            string nonce = Guid.NewGuid().ToString().Replace("-", "");
            return "https://accounts.google.com/o/oauth2/v2/auth?response_type=code&scope=openid%20email%20profile&client_id=" + client_id
                + "&redirect_uri=" + Uri.EscapeDataString(redirect) + "&state=" + nonce;
        }

        /// <summary>
        /// The code of the redirect, or null when the URL carries none.
        /// </summary>
        public string Get_Code(string url)
        {
            if (url.Contains("code="))
            {
                Uri urlWithParam = new Uri(url);
                return HttpUtility.ParseQueryString(urlWithParam.Query)["code"];
            }
            return null;
        }

        /// <summary>
        /// Runs on its own thread: opens Google's page in the default browser, waits for the
        /// redirect to a loopback port, and turns the code into the profile in user.
        /// </summary>
        public void GetInfo()
        {
            HttpListener listener = null;
            try
            {
                // A free port on the loopback address, which Google accepts for desktop apps.
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                string redirect = "http://127.0.0.1:" + port + "/";

                listener = new HttpListener();
                listener.Prefixes.Add(redirect);
                listener.Start();
                Process.Start(new ProcessStartInfo(BuildUrl(redirect)) { UseShellExecute = true });

                Task<HttpListenerContext> wait = listener.GetContextAsync();
                if (!wait.Wait(WaitBrowser))
                {
                    return;
                }
                HttpListenerContext context = wait.Result;
                string code = context.Request.QueryString["code"];
                // The browser tab is left on a short page; the app carries on by itself.
                byte[] page = Encoding.UTF8.GetBytes("<html><body>Sign-in complete. You can close this page.</body></html>");
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                if (string.IsNullOrEmpty(code))
                {
                    return;
                }

                redirectUri = redirect;
                UserOpenWX info = Get_AccessTokenAndOpenId(code);
                if (!string.IsNullOrEmpty(info.openid))
                {
                    user = info;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("CLoginGoogle.GetInfo", ex);
            }
            finally
            {
                listener?.Close();
            }
        }

        /// <summary>
        /// Exchanges the code for a token and reads the profile. Google's subject id serves as
        /// both open id and union id. On failure the result has no openid.
        /// </summary>
        public UserOpenWX Get_AccessTokenAndOpenId(string code)
        {
            UserOpenWX info = new UserOpenWX();
            try
            {
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) })
                {
                    FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "code", code },
                        { "client_id", client_id },
                        { "client_secret", appKey },
                        { "redirect_uri", redirectUri },
                        { "grant_type", "authorization_code" }
                    });
                    string tokenJson = client.PostAsync("https://oauth2.googleapis.com/token", form).Result.Content.ReadAsStringAsync().Result;
                    string accessToken = (string)JObject.Parse(tokenJson)["access_token"];
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        return info;
                    }
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", accessToken);
                    JObject profile = JObject.Parse(client.GetStringAsync("https://openidconnect.googleapis.com/v1/userinfo").Result);
                    info.openid = (string)profile["sub"];
                    info.unionid = info.openid;
                    info.nickname = (string)profile["name"] ?? (string)profile["email"];
                    info.headimgurl = (string)profile["picture"];
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("CLoginGoogle.Get_AccessTokenAndOpenId", ex);
            }
            return info;
        }
    }
}
