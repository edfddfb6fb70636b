/*
 * Builds the Huawei authorization URL and takes the authorization code out of the callback URL.
 * The static state value links the two: it is placed in the request, and Get_Code refuses
 * callbacks that don't carry it.
 */
using System;
using LorroRix.Common;

namespace LorroRix.Login
{
    public class CLoginHuawei
    {
        public static String client_id="YOUR_HUAWEI_CLIENT_ID";
        public static String appKey = "YOUR_HUAWEI_APP_KEY";
        //在“开发与服务”界面，进入对应应用下的“配置信息”界面，配置的重定向地址。
        public static String Return_url = "http://login.notesapp.example/login";

        /// <summary>
        /// Random state value chosen once per process; Get_Code requires it in the callback
        /// and strips "&amp;state=" followed by it.
        /// </summary>
        public static String state = Guid.NewGuid().ToString("N");

        public static string GetUrl()
        {
            // The Ticks value in t makes each URL different even though state stays the same for
            // the whole process; the return address is passed through CMethod.EncodeStr.
            var loginUrl = string.Format("https://oauth-login.cloud.huawei.com/oauth2/v2/authorize?response_type=code&client_id={0}&redirect_uri={1}&state={2}&t={3}"
                 , client_id, CMethod.EncodeStr(Return_url), state, DateTime.Now.Ticks);
            return loginUrl;
        }

        //获取authorization_code
        public string Get_Code(string url)
        {
            if (url.Contains("authorization_code="))
            {
                if (!url.Contains("state=" + state))
                {
                    return null;
                }
                // The state pair is removed, and then everything after the 19 characters of
                // "authorization_code=" is unescaped. For example
                // "...authorization_code=ab%2Fc&state=S" becomes "ab/c".
                url = url.Replace("&state=" + state, "");
                return Uri.UnescapeDataString(url.Substring(url.IndexOf("authorization_code=") + 19));
            }
            return null;

        }
    }
}
