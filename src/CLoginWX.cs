/*
 * Builds the WeChat QR-login URL and walks the OAuth code exchange. Get_Code pulls the
 * authorization code from the redirect URL, Get_AccessToken trades it for a token, and
 * Get_userInfo fetches the profile into UserOpenWX. The static state value is created once per
 * process and embedded in the URL, and Get_Code accepts only a redirect that carries that same
 * value. Get_OpenID instead calls the QQ graph endpoint and strips its callback wrapper before
 * parsing. The remaining classes are JSON shapes for these replies, and UserOpenQQ can copy itself
 * into a LoginShare.
 */
namespace LorroRix
{
    using System;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Text;
    using System.Collections.Generic;
    using System.Linq;
    using LorroRix.Login;
    class CLoginWX
    {
        /// <summary>
        /// Format N gives 32 hex digits with no dashes. GetUrl and Get_Code must see the same
        /// value, and nothing here regenerates it.
        /// </summary>
        private static string state = Guid.NewGuid().ToString("N");
        private static string client_id = "YOUR_WECHAT_APP_ID";
        private static string appKey = "YOUR_WECHAT_APP_SECRET";
        private static string Return_url = "http://auth.notes.example";

        public static string GetUrl()
        {
            // The t parameter carries the current tick count, so each call produces a distinct
            // query string.
            return string.Format("https://open.weixin.qq.com/connect/qrconnect?appid={0}&redirect_uri={1}&response_type=code&scope=snsapi_login&state={2}&t={3}",
                                   client_id, Return_url, state, DateTime.Now.Ticks);
        }

        /// <summary>
        /// Substring throws ArgumentOutOfRangeException when fewer than 32 characters follow the
        /// first code=.
        /// </summary>
        public string Get_Code(string url)
        {
            // Returns null when the URL carries no "code=" or not this process's state.
            if (url.Contains("code=") && url.Contains("state=" + state))
            {
                // Takes exactly the 32 characters after the first "code="; for example "...?code="
                // followed by 32 characters and then "&state=..." gives just those 32 characters.
                string strCode = url.Substring(url.IndexOf("code=") + 5, 32);
                return strCode;
            }
            return null;
        }

        /// <summary>
        /// 获取access_token
        /// </summary>
        /// <returns></returns>
        public CReToken Get_AccessToken(string code)
        {
            // The code is sent exactly as it was passed in, and the reply JSON is mapped onto
            // CReToken by property name.
            string strRequestJson = LorroRix.Helper.MyHttpHelper.HttpNormalGet(string.Format("https://api.weixin.qq.com/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code",
                                   client_id, appKey, code));
            CReToken cReToken = JsonConvert.DeserializeObject<CReToken>(strRequestJson);
            // An error reply has no access_token, so the caller gets a new CReToken with every
            // field null instead of the partial reply.
            if (!string.IsNullOrEmpty(cReToken.access_token))
            {
                return cReToken;
            }
            return new CReToken();
        }

        public string Get_OpenID(string access_token)
        {
            string apiUrl = "https://graph.qq.com/oauth2.0/me?access_token=" + access_token;
            string content = LorroRix.Helper.MyHttpHelper.HttpNormalGet(apiUrl);
            // The reply wraps its JSON as callback( ... ); so both pieces are removed before
            // parsing. For example, callback( {"client_id":"x","openid":"y"} ); becomes the bare
            // object, and the method returns y.
            QQCallBack _Openid = JsonConvert.DeserializeObject<QQCallBack>(content.Replace("callback(", "").Replace(");", ""));
            return _Openid.openid;
        }

        public UserOpenWX Get_userInfo(string access_token, string open_id)
        {
            string apiUrl = string.Format("https://api.weixin.qq.com/sns/userinfo?access_token={0}&openid={1}", access_token, open_id);
            string content = LorroRix.Helper.MyHttpHelper.HttpNormalGet(apiUrl);
            // The typed parse leaves privileges null, because the JSON field is an array named
            // privilege; the second parse below fills it.
            UserOpenWX _Userinfo = JsonConvert.DeserializeObject<UserOpenWX>(content);

            // 使用Newtonsoft.Json.Linq.JObject直接解析原始JSON
            var jObject = JObject.Parse(content);
            if (jObject != null)
            {
                // 直接提取privilege字段
                var privilegeArray = jObject["privilege"] as JArray;
                // An absent or empty privilege array leaves privileges null.
                if (privilegeArray != null && privilegeArray.Count > 0)
                {
                    StringBuilder pv = new StringBuilder();
                    foreach (JToken token in privilegeArray)
                    {
                        pv.Append(token.Value<string>() + "_");
                    }
                    // Drops the trailing separator. For example, ["A","B"] builds A_B_ and ends as
                    // A_B. The Count check above keeps Remove from running on an empty builder.
                    pv.Remove(pv.Length - 1, 1);
                    _Userinfo.privileges = pv.ToString();
                }
            }

            return _Userinfo;
        }
    }

    /// <summary>
    /// Get_AccessToken returns a fresh instance with all fields null when the reply carries no
    /// access_token.
    /// </summary>
    internal class CReToken
    {
        //    access_token 接口调用凭证
        //expires_in access_token 接口调用凭证超时时间，单位（秒）
        //refresh_token 用户刷新 access_token
        //openid 授权用户唯一标识
        //scope 用户授权的作用域，使用逗号（,）分隔

        public string access_token
        {
            get;
            set;
        }

        public string expires_in
        {
            get;
            set;
        }

        public string refresh_token
        {
            get;
            set;
        }

        public string openid
        {
            get;
            set;
        }

        public string scope
        {
            get;
            set;
        }

        public string unionid
        {
            get;
            set;
        }
    }

    public class UserOpenQQ
    {
        public int ret { get; set; }
        public string msg { get; set; }
        public string is_lost { get; set; }
        public string nickname { get; set; }
        public string gender { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string year { get; set; }
        public string figureurl { get; set; }
        public string figureurl_2 { get; set; }
        public string figureurl_qq_2 { get; set; }

        /// <summary>
        /// Only nickname, gender and the first figureurl are copied into a LoginShare built with
        /// the true flag; the other fields are dropped.
        /// </summary>
        public LoginShare GetShare()
        {
            LoginShare loginShare = new LoginShare(true)
            {
                nickname = this.nickname,
                gender = this.gender,
                url = this.figureurl
            };
            return loginShare;
        }
    }

    /// <summary>
    /// WeChat sns/userinfo profile, also the shape the Facebook and Google sign-ins fill. The
    /// JSON privilege array is joined into privileges by Get_userInfo.
    /// </summary>
    public class UserOpenWX
    {
        public string openid { get; set; }
        public string unionid { get; set; }
        public string nickname { get; set; }
        public string sex { get; set; }
        public string province { get; set; }
        public string city { get; set; }
        public string country { get; set; }
        public string headimgurl { get; set; }
        public string privileges { get; set; }
    }

    /// <summary>
    /// Shape of the QQ me reply once the callback wrapper is removed; Get_OpenID reads only openid.
    /// </summary>
    public class QQCallBack
    {
        public string client_id { get; set; }
        public string openid { get; set; }
    }

    class QQCallBackUnion
    {
        public string client_id { get; set; }
        public string openid { get; set; }
        public string unionid { get; set; }
    }
}
