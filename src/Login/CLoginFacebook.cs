/*
 * Builds the Facebook sign-in URL, reads the code from the redirect, then swaps it for an access
 * token and reads the profile into a UserOpenWX. Get_AccessTokenAndOpenId makes two blocking HTTP
 * calls one after the other, using the token from the first in the second.
 */
using System;
using System.Net.Http;
using System.Web;
using Newtonsoft.Json.Linq;
using LorroRix.Module;

namespace LorroRix.Login
{
    public class CLoginFacebook
    {
        private static String BaseUrl = "https://www.facebook.com/v18.0/dialog/oauth?response_type=code&client_id=";
        //在个人中心-服务管理，开启服务后，生成的OAuth2.0客户端ID。
        private static String ClientId = "YOUR_FACEBOOK_APP_ID";
        private static String AppSecret = "YOUR_FACEBOOK_APP_SECRET";
        //在“开发与服务”界面，进入对应应用下的“配置信息”界面，配置的重定向地址。
        public static String ReturnUrl = "https://login.notesapp.example/login";

        public static string GetUrl()
        {
            // A new state value is made on every call and is not kept anywhere.
            string nonce = Guid.NewGuid().ToString().Replace("-", "");
            string urlStr = BaseUrl + ClientId + "&redirect_uri=" + ReturnUrl + "&state=" + nonce;
            return urlStr;
        }

        //获取authorization_code
        public string Get_Code(string url)
        {
            if (url.Contains("code="))
            {
                Uri urlWithParam = new Uri(url);
                string code = HttpUtility.ParseQueryString(urlWithParam.Query)["code"];
                return code;
            }
            return null;

        }

        /// <summary>
        /// The value the redirect carries for the older sign-in window (frmLogin2): the code.
        /// </summary>
        public string Get_TokenNew(string url)
        {
            return Get_Code(url);
        }

        /// <summary>
        /// Exchanges the code for a token and reads the profile; the Facebook user id serves as
        /// both open id and union id. Null when either request fails.
        /// </summary>
        public UserOpenWX Get_AccessTokenAndOpenId(string code)
        {
            try
            {
                // Each request waits synchronously on .Result with a 15-second limit. Any network,
                // timeout or JSON error is caught below and logged, and the method then returns
                // null.
                using (HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(15) })
                {
                    string tokenUrl = "https://graph.facebook.com/v18.0/oauth/access_token?client_id=" + ClientId + "&redirect_uri=" + ReturnUrl
                        + "&client_secret=" + AppSecret + "&code=" + Uri.EscapeDataString(code);
                    // The code and the token are escaped before they are placed in a URL; a
                    // missing access_token field ends the flow with null before the profile
                    // request is sent.
                    string accessToken = (string)JObject.Parse(client.GetStringAsync(tokenUrl).Result)["access_token"];
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        return null;
                    }
                    JObject profile = JObject.Parse(client.GetStringAsync("https://graph.facebook.com/me?fields=id,name,picture&access_token=" + Uri.EscapeDataString(accessToken)).Result);
                    UserOpenWX info = new UserOpenWX();
                    info.openid = (string)profile["id"];
                    info.unionid = info.openid;
                    info.nickname = (string)profile["name"];
                    // The picture URL sits nested under picture.data.url; SelectToken returns null
                    // when any part of that path is missing.
                    info.headimgurl = (string)profile.SelectToken("picture.data.url");
                    return string.IsNullOrEmpty(info.openid) ? null : info;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("CLoginFacebook.Get_AccessTokenAndOpenId", ex);
            }
            return null;
        }
    }
}
