/*
 * Reads one appSettings value from the configuration file of the executable at exePath. It returns
 * null when no key matches strKey exactly.
 */
using System.Configuration;

namespace LorroRix.Helper
{
    public class ConfigHelper
    {
        /// <summary>
        /// 用于获取config文件appSettings中的配置值
        /// </summary>
        public static string GetAppConfig(string strKey, string exePath)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(exePath);
            // The scan confirms the key is present before the indexer below is used.
            foreach (string key in config.AppSettings.Settings.AllKeys)
            {
                if (key == strKey)
                {
                    return config.AppSettings.Settings[strKey].Value.ToString();
                }
            }

            return null;
        }
    }
}
