/*
 * Holds the single system settings record in systemSetting and mirrors each change to the local
 * database. LoadLocalData makes sure a row exists and reads it back, so it must run before the
 * setters persist anything useful. Each Update method writes one field on systemSetting and then
 * passes the whole object to the table method named for that field. The two Is methods read 0 as
 * "on".
 */
using System;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Operation
{
    /// <summary>
    /// 系统配置数据操作
    /// </summary>
    public class AppSystemData
    {
        #region 变量
        /// <summary>
        /// 系统配置数据
        /// </summary>
        public ModelSystem systemSetting = new ModelSystem();
        /// <summary>
        /// 不登录情况下的系统语言
        /// </summary>
        public int NotLoginLanguage;
        /// <summary>
        /// 本地数据库操作
        /// </summary>
        public Local.LocalDb localDb = new Local.LocalDb();
        #endregion

        #region 加载本地数据
        /// <summary>
        /// 加载系统配置数据
        /// </summary>
        public void LoadLocalData()
        {
            // Seeds the initial row when the table is empty, so that the read below has a record
            // to return.
            if (localDb.TSystem.IsExistRecord() == false)
            {
                localDb.TSystem.CreateInitData();
            }

            // If the read returns null, a blank ModelSystem is used in memory only. Nothing is
            // written back for it.
            systemSetting = localDb.TSystem.GetSystemData() ?? new ModelSystem();
        }
        #endregion

        #region 数据操作
        /// <summary>
        /// 删除是否询问
        /// </summary>
        /// <returns></returns>
        public bool IsDeleteConfirm()
        {
            // Returns true only when deleteConfirm is 0. Any other value means deletes proceed
            // without asking.
            return systemSetting.deleteConfirm == 0;
        }
        /// <summary>
        /// 监控显示器连接状态
        /// </summary>
        /// <returns></returns>
        public bool IsMonitorDisplayChange()
        {
            // Returns true only when displayChange is 0, the same convention as deleteConfirm.
            return systemSetting.displayChange == 0;
        }
        /// <summary>
        /// 更新开机启动状态
        /// </summary>
        /// <param name="autoRun"></param>
        public void UpdateAutoRun(int autoRun)
        {
            // Memory is updated before the database call, so if the call throws, systemSetting
            // already holds the new value. Every setter below uses this order.
            systemSetting.autoRun = autoRun;
            localDb.TSystem.UpdateAutoRun(systemSetting);
        }
        /// <summary>
        /// 吸附桌面
        /// </summary>
        /// <param name="autoDock"></param>
        public void UpdateAutoDock(int autoDock)
        {
            systemSetting.autoDock = autoDock;
            localDb.TSystem.UpdateAutoDock(systemSetting);
        }
        /// <summary>
        /// 跟随桌面壁纸
        /// </summary>
        /// <param name="changeWallpaper"></param>
        public void UpdateChangeWallpaper(int changeWallpaper)
        {
            systemSetting.changeWallpaper = changeWallpaper;
            localDb.TSystem.UpdateChangeWallpaper(systemSetting);
        }
        /// <summary>
        /// 更新升级状态
        /// </summary>
        /// <param name="ignoreUpgrade"></param>
        public void UpdateIgnoreUpgrade(int ignoreUpgrade)
        {
            systemSetting.ignoreUpgrade = ignoreUpgrade;
            localDb.TSystem.UpdateIgnoreUpgrade(systemSetting);
        }
        /// <summary>
        /// 更新提示弹框
        /// </summary>
        /// <param name="tipDateExpiredEx"></param>
        public void UpdateTipDateExpired(DateTime tipDateExpiredEx)
        {
            // Stores the full DateTime value and mirrors it to the database.
            systemSetting.tipDateExpiredEx = tipDateExpiredEx;
            localDb.TSystem.UpdateTipDateExpired(systemSetting);
        }
        /// <summary>
        /// 更新初始化时间
        /// </summary>
        /// <param name="initDateEx"></param>
        public void UpdateInitDate(DateTime initDateEx)
        {
            systemSetting.initDateEx = initDateEx;
            localDb.TSystem.UpdateInitDate(systemSetting);
        }
        /// <summary>
        /// 更新日历展开状态
        /// </summary>
        /// <param name="expand"></param>
        public void UpdateCalendarExpand(int expand)
        {
            systemSetting.calendarExpand = expand;
            localDb.TSystem.UpdateCalendarExpand(systemSetting);
        }
        /// <summary>
        /// 更新天气展开状态
        /// </summary>
        /// <param name="expand"></param>
        public void UpdateWeatherExpand(int expand)
        {
            systemSetting.weatherExpand = expand;
            localDb.TSystem.UpdateWeatherExpand(systemSetting);
        }
        /// <summary>
        /// 更新软件字体
        /// </summary>
        /// <param name="font"></param>
        public void UpdateSystemFont(string font)
        {
            systemSetting.font = font;
            localDb.TSystem.UpdateSystemFont(systemSetting);
        }
        /// <summary>
        /// 更新最后一次同步时间
        /// </summary>
        /// <param name="lastSyncTimeEx"></param>
        public void UpdateLastSyncTime(DateTime lastSyncTimeEx)
        {
            // Records the last sync time both in memory and in the database row.
            systemSetting.lastSyncTimeEx = lastSyncTimeEx;
            localDb.TSystem.UpdateLastSyncTime(systemSetting);
        }
        /// <summary>
        /// 更新删除是否询问选项
        /// </summary>
        /// <param name="deleteConfirm"></param>
        public void UpdateDeleteConfirm(int deleteConfirm)
        {
            systemSetting.deleteConfirm = deleteConfirm;
            localDb.TSystem.UpdateDeleteConfirm(systemSetting);
        }
        /// <summary>
        /// 更新监控显示器连接状态选项
        /// </summary>
        /// <param name="displayChange"></param>
        public void UpdateDisplayChange(int displayChange)
        {
            systemSetting.displayChange = displayChange;
            localDb.TSystem.UpdateDisplayChange(systemSetting);
        }
        /// <summary>
        /// 更新插件初始化状态
        /// </summary>
        /// <param name="pluginInited"></param>
        public void UpdatePluginInited(int pluginInited)
        {
            systemSetting.pluginInited = pluginInited;
            localDb.TSystem.UpdatePluginInited(systemSetting);
        }
        /// <summary>
        /// 更新语言
        /// </summary>
        /// <param name="language"></param>
        public void UpdateLanguage(int language)
        {
            // Changes only the stored language. NotLoginLanguage is separate and is not touched
            // here.
            systemSetting.language = language;
            localDb.TSystem.UpdateLanguage(systemSetting);
        }
        #endregion
    }
}
