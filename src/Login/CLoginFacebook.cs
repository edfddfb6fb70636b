using System;
using System.Web;

namespace LorroRix.Login
{
    public class CLoginFacebook
    {
        private static String BaseUrl = "https://www.facebook.com/v18.0/dialog/oauth?response_type=code&client_id=";
        //在个人中心-服务管理，开启服务后，生成的OAuth2.0客户端ID。
        private static String ClientId = "YOUR_FACEBOOK_APP_ID";
        //在“开发与服务”界面，进入对应应用下的“配置信息”界面，配置的重定向地址。
        public static String ReturnUrl = "https://login.notesapp.example/login";

        /// <summary>
        /// Builds the dialog URL with a fresh 32-hex-digit state; redirect_uri is appended without
        /// encoding.
        /// </summary>
        public static string GetUrl()
        {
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
    }
}
