/*
 * Builds server endpoint URLs and sends JSON requests to them, returning the response text. Each
 * request method serializes its argument without null properties and forms a URL from a base
 * address, then optional version and class segments, an optional secret segment and the method
 * name. While IsConnectSecret is set, it encrypts the body before sending and decrypts the reply
 * afterwards. If the first call returns nothing, it retries once against the IP-based address.
 * Replies that look like markup are then dropped. The base address comes from the server_url
 * setting when present, which is read once and cached; otherwise built-in defaults are chosen by
 * CState.sysArea.
 */
using Newtonsoft.Json;
using System;
using LorroRix.Common;

namespace LorroRix.Api
{
    public class ApiBase
    {
        /// <summary>
        /// One switch drives three things: the /secret path segment, request encryption and
        /// response decryption. Changing it changes URL and payload together.
        /// </summary>
        private static bool IsConnectSecret = true;
        /// <summary>
        /// Cache of the trimmed setting. Null means not read yet, and an empty string means read
        /// but unset, so later calls skip the config lookup.
        /// </summary>
        private static string configuredUrl;

        /// <summary>
        /// The App.config setting server_url; when set it replaces all three server addresses below.
        /// </summary>
        private static string GetConfiguredUrl()
        {
            if (configuredUrl == null)
            {
                // A missing setting becomes an empty string so the cache is still filled. Trailing
                // slashes are removed so appended paths don't double them; for example " abc/ "
                // becomes "abc".
                configuredUrl = (Helper.ConfigHelper.GetAppConfig("server_url", System.Windows.Forms.Application.ExecutablePath) ?? "").Trim().TrimEnd('/');
            }
            // An empty setting is reported as null so each caller falls through to its own default
            // address.
            return configuredUrl.Length > 0 ? configuredUrl : null;
        }

        public static string GetUrl()
        {
            if (GetConfiguredUrl() != null)
            {
                return GetConfiguredUrl();
            }
            // With no override, CState.sysArea picks the main host; otherwise the address from
            // GetHkUrl is used.
            if (CState.sysArea)
            {
                return @"https://main.server.example";
            }
            return GetHkUrl();
        }

        public static string GetServerIpUrl()
        {
            if (GetConfiguredUrl() != null)
            {
                return GetConfiguredUrl();
            }
            return @"http://203.0.113.46:9998";
        }

        public static string GetHkUrl()
        {
            if (GetConfiguredUrl() != null)
            {
                return GetConfiguredUrl();
            }
            return @"https://hk.server.example:18080";
        }

        /// <summary>
        /// Segments are added only for non-none enum values, in the order version then class. For
        /// example, v5 and version give GetUrl() + "/v5/version", and with none for both the result
        /// is just the base address.
        /// </summary>
        private static string GetUrlFront(EnumClass.EVersion ver, EnumClass.EClass eClass)
        {
            var b = new System.Text.StringBuilder();
            b.Append(GetUrl());
            if (ver != EnumClass.EVersion.none)
            {
                b.Append("/" + ver.ToString());
            }

            if (eClass != EnumClass.EClass.none)
            {
                b.Append("/" + eClass.ToString());
            }

            return b.ToString();
        }

        private static string GetIpUrlFront(EnumClass.EVersion ver, EnumClass.EClass eClass)
        {
            var b = new System.Text.StringBuilder();
            b.Append(GetServerIpUrl());
            if (ver != EnumClass.EVersion.none)
            {
                b.Append("/" + ver.ToString());
            }

            if (eClass != EnumClass.EClass.none)
            {
                b.Append("/" + eClass.ToString());
            }

            return b.ToString();
        }

        private static string GetSecretUrlFront(EnumClass.EVersion ver, EnumClass.EClass eClass)
        {
            var b = new System.Text.StringBuilder();
            b.Append(GetUrl());
            if (ver != EnumClass.EVersion.none)
            {
                b.Append("/" + ver.ToString());
            }

            if (eClass != EnumClass.EClass.none)
            {
                b.Append("/" + eClass.ToString());
            }

            // The secret segment always follows class and precedes the method name that callers
            // append, giving for example ".../v5/version/secret/get".
            if (IsConnectSecret)
            {
                b.Append("/secret");
            }

            return b.ToString();
        }


        private static string GetSecretIpUrlFront(EnumClass.EVersion ver, EnumClass.EClass eClass)
        {
            var b = new System.Text.StringBuilder();
            b.Append(GetServerIpUrl());
            if (ver != EnumClass.EVersion.none)
            {
                b.Append("/" + ver.ToString());
            }

            if (eClass != EnumClass.EClass.none)
            {
                b.Append("/" + eClass.ToString());
            }

            if (IsConnectSecret)
            {
                b.Append("/secret");
            }

            return b.ToString();
        }

        /// <summary>
        /// Overload without a class segment and with a fixed 15000 ms timeout for both attempts.
        /// </summary>
        public static string PostUrlJson<T>(EnumClass.EVersion eVer, EnumClass.EMethod eMethod, T t)
        {
            string json = "";
            var config = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            // A null argument sends an empty string as the body, which is still encrypted when the
            // secret mode is on.
            if (t != null)
            {
                json = JsonConvert.SerializeObject(t, Formatting.None, config);
            }

            string url = string.Format("{0}/{1}", GetSecretUrlFront(eVer, EnumClass.EClass.none), eMethod.ToString());
            if (IsConnectSecret)
            {
                // Encryption happens once, before both attempts, so the fallback call sends the
                // same ciphertext.
                json = Utils.AesUtils.Encrypt(json);
            }

            string result = Helper.MyHttpHelper.HttpPostJsonAndHeader(url, json, CState.loginShare.token, 15000);
            // The fallback runs only on a null or empty reply; a non-empty error reply from the
            // first address is returned as is.
            if (string.IsNullOrEmpty(result))
            {
                result = Helper.MyHttpHelper.HttpPostJsonAndHeader(string.Format("{0}/{1}", GetSecretIpUrlFront(eVer, EnumClass.EClass.none), eMethod.ToString()), json, CState.loginShare.token, 15000);
            }

            // Decryption comes before sanitizing because the markup check must see plaintext.
            // DecryptSafe checks the flag again itself.
            return SanitizeJsonResponse(IsConnectSecret ? DecryptSafe(result) : result);
        }

        private static string DecryptSafe(string result)
        {
            if (!IsConnectSecret)
            {
                return result;
            }
            try
            {
                return Utils.AesUtils.Decrypt(result);
            }
            catch (Exception ex)
            {
                // On a decrypt failure the raw text is returned, so a plain-text or markup reply
                // still reaches SanitizeJsonResponse.
                Module.WriteLog.Write("ApiBase.DecryptSafe", ex);
                return result;
            }
        }

        private static string SanitizeJsonResponse(string result)
        {
            if (string.IsNullOrEmpty(result))
            {
                return result;
            }
            string trimmed = result.TrimStart();
            // A reply whose first non-whitespace character is '<' is markup, not JSON. It is
            // replaced by an empty string, which JsonConvert.DeserializeObject turns into null
            // rather than a parse exception.
            if (trimmed.Length > 0 && trimmed[0] == '<')
            {
                return string.Empty;
            }
            return result;
        }

        /// <summary>
        /// Plain variant: no /secret segment, no encryption, and the reply is returned without
        /// decrypting or sanitizing. The fallback uses the IP address built by GetIpUrlFront.
        /// </summary>
        public static string PostUrlJsonNoSecret<T>(EnumClass.EVersion eVer, EnumClass.EMethod eMethod, T t)
        {
            string json = "";
            var config = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            if (t != null)
            {
                json = JsonConvert.SerializeObject(t, Formatting.None, config);
            }

            string url = string.Format("{0}/{1}", GetUrlFront(eVer, EnumClass.EClass.none), eMethod.ToString());

            string result = Helper.MyHttpHelper.HttpPostJsonAndHeader(url, json, CState.loginShare.token, 15000);
            if (string.IsNullOrEmpty(result))
            {
                result = Helper.MyHttpHelper.HttpPostJsonAndHeader(string.Format("{0}/{1}", GetIpUrlFront(eVer, EnumClass.EClass.none), eMethod.ToString()), json, CState.loginShare.token, 15000);
            }

            return result;
        }

        /// <summary>
        /// The timeout argument applies to both the first attempt and the fallback.
        /// </summary>
        public static string PostUrlJson<T>(EnumClass.EVersion eVer, EnumClass.EClass eClass, EnumClass.EMethod eMethod, T t, int timeout = 15000)
        {
            string json = "";
            var config = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            if (t != null)
            {
                json = JsonConvert.SerializeObject(t, Formatting.None, config);
            }

            string url = string.Format("{0}/{1}", GetSecretUrlFront(eVer, eClass), eMethod.ToString());
            if (IsConnectSecret)
            {
                json = Utils.AesUtils.Encrypt(json);
            }

            string result = Helper.MyHttpHelper.HttpPostJsonAndHeader(url, json, CState.loginShare.token, timeout);
            if (string.IsNullOrEmpty(result))
            {
                result = Helper.MyHttpHelper.HttpPostJsonAndHeader(string.Format("{0}/{1}", GetSecretIpUrlFront(eVer,eClass), eMethod.ToString()), json, CState.loginShare.token, timeout);
            }

            return SanitizeJsonResponse(IsConnectSecret ? DecryptSafe(result) : result);
        }

        /// <summary>
        /// The first attempt goes through the compressing helper, which takes no timeout. The
        /// fallback uses the ordinary post helper with 15000 ms.
        /// </summary>
        public static string PostUrlJsonByCompress<T>(EnumClass.EVersion eVer, EnumClass.EClass eClass, EnumClass.EMethod eMethod, T t)
        {
            string json = "";
            var config = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            if (t != null)
            {
                json = JsonConvert.SerializeObject(t, Formatting.None, config);
            }

            string url = string.Format("{0}/{1}", GetSecretUrlFront(eVer, eClass), eMethod.ToString());
            if (IsConnectSecret)
            {
                json = Utils.AesUtils.Encrypt(json);
            }

            string result = Helper.MyHttpHelper.HttpPostJsonAndHeaderByCompress(url, json, CState.loginShare.token);
            if (string.IsNullOrEmpty(result))
            {
                result = Helper.MyHttpHelper.HttpPostJsonAndHeader(string.Format("{0}/{1}", GetSecretIpUrlFront(eVer, eClass), eMethod.ToString()), json, CState.loginShare.token, 15000);
            }
            return SanitizeJsonResponse(IsConnectSecret ? DecryptSafe(result) : result);
        }

        /// <summary>
        /// Sends the (possibly encrypted) JSON through HttpGetJsonAndHeader. The fallback uses
        /// HttpPostJsonAndHeader against the IP address.
        /// </summary>
        public static string GetUrlJson<T>(EnumClass.EVersion eVer, EnumClass.EMethod eMethod, T t)
        {
            string json = "";
            var config = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            if (t != null)
            {
                json = JsonConvert.SerializeObject(t, Formatting.None, config);
            }

            string url = string.Format("{0}/{1}", GetSecretUrlFront(eVer, EnumClass.EClass.none), eMethod.ToString());
            if (IsConnectSecret)
            {
                json = Utils.AesUtils.Encrypt(json);
            }

            string result = Helper.MyHttpHelper.HttpGetJsonAndHeader(url, json, CState.loginShare.token);
            if (string.IsNullOrEmpty(result))
            {
                result = Helper.MyHttpHelper.HttpPostJsonAndHeader(string.Format("{0}/{1}", GetSecretIpUrlFront(eVer, EnumClass.EClass.none), eMethod.ToString()), json, CState.loginShare.token, 15000);
            }
            return SanitizeJsonResponse(IsConnectSecret ? DecryptSafe(result) : result);
        }

        /// <summary>
        /// Same flow as the overload above, with a class segment between version and secret.
        /// </summary>
        public static string GetUrlJson<T>(EnumClass.EVersion eVer, EnumClass.EClass eClass, EnumClass.EMethod eMethod, T t)
        {
            string json = "";
            var config = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            if (t != null)
            {
                json = JsonConvert.SerializeObject(t, Formatting.None, config);
            }

            string url = string.Format("{0}/{1}", GetSecretUrlFront(eVer, eClass), eMethod.ToString());
            if (IsConnectSecret)
            {
                json = Utils.AesUtils.Encrypt(json);
            }

            string result = Helper.MyHttpHelper.HttpGetJsonAndHeader(url, json, CState.loginShare.token);
            if (string.IsNullOrEmpty(result))
            {
                result = Helper.MyHttpHelper.HttpPostJsonAndHeader(string.Format("{0}/{1}", GetSecretIpUrlFront(eVer, eClass), eMethod.ToString()), json, CState.loginShare.token, 15000);
            }
            return SanitizeJsonResponse(IsConnectSecret ? DecryptSafe(result) : result);
        }

        /// <summary>
        /// TryParse uses the current culture and fails on null or empty input. Any failure yields
        /// CState.dateNullDefault instead of throwing.
        /// </summary>
        public static DateTime GetDateVale(string dateStr)
        {
            DateTime dtVale;
            if (!DateTime.TryParse(dateStr, out dtVale))
            {
                dtVale = CState.dateNullDefault;
            }
            return dtVale;
        }

        /// <summary>
        /// With a last sync time set, the window runs from 15 days before that time to 15 days
        /// after now. For example, a sync on day 20 and today being day 30 give day 5 to day 45.
        /// Without one, the fixed start string is used and the end is left empty.
        /// </summary>
        protected object GetQueryCondition()
        {
            string strFrom = "2016-06-06 06:00:00";
            string strTo = string.Empty;
            DateTime? dt = CState.appData.appSystemData.systemSetting.lastSyncTimeEx;
            if (dt.HasValue)
            {
                if (dt.HasValue)
                {
                    strFrom = TimeCov.ToDateTimeStr(dt.Value.AddDays(-15), true);
                    strTo = TimeCov.ToDateTimeStr(DateTime.Now.AddDays(15), true);
                }
            }
            var condition = new { status = 9, query_create_time_from = strFrom, query_create_time_to = strTo };
            return condition;
        }

        protected object GetFullQueryCondition()
        {
            // Same shape and status value as GetQueryCondition but independent of the last sync
            // time.
            var condition = new { status = 9, query_create_time_from = "2016-06-06 06:00:00", query_create_time_to = string.Empty };
            return condition;
        }

        public bool PingServer()
        {
            try
            {
                var d = new { };
                // Posts an empty object to v5/version/secret/get with a 15000 ms timeout and reads
                // the reply as CommRtnOther. Exceptions from the request or from parsing are
                // caught below.
                var get = JsonConvert.DeserializeObject<Model.CommRtnOther>(PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.version, EnumClass.EMethod.@get, d, 15000));
                if (get != null)
                {
                    if (get.code == 0)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return true;
            }
            return true;
        }
    }
}
