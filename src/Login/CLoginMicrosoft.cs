/*
 * Builds the Microsoft identity platform authorization URL and reads the code from the redirect.
 */
using System;
using System.Web;

namespace LorroRix.Login
{
    public class CLoginMicrosoft
    {
        private static String BaseUrl = "https://login.microsoftonline.com/common/oauth2/v2.0/authorize?response_type=code&client_id=";
        private static String ClientId = "YOUR_MICROSOFT_CLIENT_ID";
        //在“开发与服务”界面，进入对应应用下的“配置信息”界面，配置的重定向地址。
        public static String ReturnUrl = "https://login.notesapp.example/login";

        public static string GetUrl()
        {
            string nonce = Guid.NewGuid().ToString().Replace("-", "");
            // Asks for User.Read, Calendars.Read and offline_access, joined by encoded spaces;
            // response_mode=query returns the code in the query string.
            string urlStr = BaseUrl + ClientId + "&redirect_uri=" + ReturnUrl + "&state=" + nonce + "&response_mode=query&scope=User.Read%20Calendars.Read%20offline_access"; 

            return urlStr;
        }

        //获取authorization_code
        public string Get_Code(string url)
        {
            // The result is null unless the URL contains "code=", and also null when no parameter
            // is named exactly code.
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
