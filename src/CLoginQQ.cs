namespace LorroRix
{
    using System;
    using System.Web;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Builds the QQ sign-in URL, then turns the returned code into a token, the open id and union
    /// id, and the profile (the QQ DTOs are in CLoginWX.cs).
    /// </summary>
    class CLoginQQ
    {
        private static string state = Guid.NewGuid().ToString("N");
        private static string client_id = "YOUR_QQ_APP_ID";
        private static string appKey = "YOUR_QQ_APP_KEY";
        public static string Return_url = "https://login.notesapp.example/login";

        public static string GetUrl()
        {
            return string.Format("https://graph.qq.com/oauth2.0/authorize?response_type=code&client_id={0}&redirect_uri={1}&state={2}&t={3}",
                                   client_id, Uri.EscapeDataString(Return_url), state, DateTime.Now.Ticks);
        }

        /// <summary>
        /// The code of the redirect, or null when the URL carries none or not this process's state.
        /// </summary>
        public string Get_Code(string url)
        {
            if (url.Contains("code="))
            {
                Uri urlWithParam = new Uri(url);
                var query = HttpUtility.ParseQueryString(urlWithParam.Query);
                return query["state"] == state ? query["code"] : null;
            }
            return null;
        }

        /// <summary>
        /// Exchanges the code for an access token; empty when the reply has none.
        /// </summary>
        public string Get_AccessToken(string code)
        {
            string content = LorroRix.Helper.MyHttpHelper.HttpNormalGet(string.Format("https://graph.qq.com/oauth2.0/token?grant_type=authorization_code&client_id={0}&client_secret={1}&code={2}&redirect_uri={3}&fmt=json",
                                   client_id, appKey, code, Uri.EscapeDataString(Return_url)));
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            return (string)JObject.Parse(content)["access_token"] ?? string.Empty;
        }

        internal QQCallBackUnion Get_UnionID(string access_token)
        {
            string content = LorroRix.Helper.MyHttpHelper.HttpNormalGet("https://graph.qq.com/oauth2.0/me?unionid=1&fmt=json&access_token=" + access_token);
            // Without fmt=json the reply is wrapped as callback( {...} ); both forms are read.
            return JsonConvert.DeserializeObject<QQCallBackUnion>(content.Replace("callback(", "").Replace(");", ""));
        }

        public UserOpenQQ Get_userInfo(string access_token, string open_id)
        {
            string apiUrl = string.Format("https://graph.qq.com/user/get_user_info?access_token={0}&oauth_consumer_key={1}&openid={2}",
                                   access_token, client_id, open_id);
            string content = LorroRix.Helper.MyHttpHelper.HttpNormalGet(apiUrl);
            return JsonConvert.DeserializeObject<UserOpenQQ>(content);
        }
    }
}
