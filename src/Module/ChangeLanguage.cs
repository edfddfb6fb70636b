/*
 * Switches the WPF UI strings between a zh-CN resource dictionary and a default one by swapping
 * entries in the application's merged dictionaries. It then records the choice in the shared
 * CState object, refreshes the tray and the windows, and sets the calling thread's culture. The
 * bool argument picks the side: true loads the zh-CN dictionary and false loads the default one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using LorroRix.Common;

namespace LorroRix.Module
{
    /// <summary>
    /// 手动切换系统语言
    /// </summary>
    public class ChangeLanguage
    {
        /// <summary>
        /// 切换语言
        /// </summary>
        /// <param name="language"></param>
        public void ChangeUILanguage(bool language)
        {
            // Copies the merged dictionaries into a separate list, so the searches below work on a
            // snapshot taken before any Remove or Add changes the live collection.
            List<ResourceDictionary> languageDictionarys = new List<ResourceDictionary>();

            foreach (ResourceDictionary _dictionary in Application.Current.Resources.MergedDictionaries)
            {
                languageDictionarys.Add(_dictionary);
            }

            //读取当前语言资源文件
            string requestedCulture = "/Resources/LanguageResource.xaml";
            // Matching is by the exact relative source string, so a dictionary merged under any
            // other URI text is not found here and stays merged.
            ResourceDictionary languageEnDictionary = languageDictionarys.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCulture));

            //读取切换的语言文件
            string requestedCultureCn = "/Resources/LanguageResource.zh-CN.xaml";
            ResourceDictionary languageCnDictionary = languageDictionarys.FirstOrDefault(d => d.Source.OriginalString.Equals(requestedCultureCn));

            if (language)
            {
                //中文简体
                if (languageEnDictionary != null)
                {
                    //移除当前语言资
                    Application.Current.Resources.MergedDictionaries.Remove(languageEnDictionary);
                }

                //加载新语言资源
                if (languageCnDictionary == null)
                {
                    // The zh-CN dictionary is added only when it is not already merged, so calling
                    // again with true does not stack a second copy.
                    ResourceDictionary resourceProCn = (new ResourceDictionary
                    {
                        Source = new Uri("/Resources/LanguageResource.zh-CN.xaml", UriKind.Relative)
                    });
                    Application.Current.Resources.MergedDictionaries.Add(resourceProCn);

                }
                // The refresh calls come after the swap, so any resource lookups they make resolve
                // against the newly merged dictionary.
                CState.appData.appSystemData.UpdateLanguage(1);
                CState.sysLanguage = true;
                CState.windowControl.mainWindow.RefreshTray();
                CState.windowControl.RefreshLanguage();
                // Only the calling thread's UI culture and formatting culture change; other
                // threads keep theirs.
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("zh-CN");
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            }
            else
            {
                //英文
                if (languageCnDictionary != null)
                {
                    //移除当前语言资
                    Application.Current.Resources.MergedDictionaries.Remove(languageCnDictionary);
                }

                //加载新语言资源
                if (languageEnDictionary == null)
                {
                    // The default dictionary is added only when it is missing, so calling again
                    // with false does not add a duplicate.
                    ResourceDictionary resourceProCn = (new ResourceDictionary
                    {
                        Source = new Uri("/Resources/LanguageResource.xaml", UriKind.Relative)
                    });
                    Application.Current.Resources.MergedDictionaries.Add(resourceProCn);

                }
                // Mirrors the Chinese branch, passing 9 to UpdateLanguage, setting sysLanguage to
                // false and using the "en" culture.
                CState.appData.appSystemData.UpdateLanguage(9);
                CState.sysLanguage = false;
                CState.windowControl.mainWindow.RefreshTray();
                CState.windowControl.RefreshLanguage();
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en");
            }
        }

    }
}
