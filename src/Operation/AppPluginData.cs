/*
 * Keeps widget records in step between the local database table and the in-memory dictionary
 * CState.appData.listPlugin: each create, update or delete writes the database first and then
 * changes the dictionary entry. A new widget is bound to a board chosen by priority: the earliest
 * board, then the earliest note, then the fixed schedule or countdown board. A widget counts as
 * normal when its board is neither the fixed calendar board nor the fixed weather board. AddPlugin
 * and ReducePlugin grow and shrink that normal set and open or close the matching windows
 * registered in CState.windowControl.dicPlugin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.Common;
using LorroRix.Model;
using PluginContentType = LorroRix.EnumClass.BoardTypeEnum;

namespace LorroRix.Operation
{
    /// <summary>
    /// 小部件数据操作
    /// </summary>
    public class AppPluginData
    {
        #region 变量
        /// <summary>
        /// 本地数据库操作
        /// </summary>
        Local.LocalDb localDb = new Local.LocalDb();
        #endregion

        #region 加载本地数据
        /// <summary>
        /// 加载本地数据
        /// </summary>
        public void LoadLocalData(out Dictionary<string, ModelPlugin> listPlugin)
        {
            // The out parameter always gets a new dictionary, so the caller's previous collection
            // is left untouched; entries are then copied one by one from the database result.
            listPlugin = new Dictionary<string, ModelPlugin>();

            localDb.TPlugin.GetAllPlugin(out var dic);

            foreach (var item in dic)
            {
                listPlugin.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// 依赖小部件，创建小部件
        /// </summary>
        public void CreateDefaultPlugin()
        {
            // Only normal widgets are counted, so existing calendar or weather widgets do not stop
            // this default widget from being created. At most one widget is created per call.
            var listItem = GetNormalPlugin(); ;
            if (listItem.Count == 0)
            {
                CreatePlugin();
            }
        }
        /// <summary>
        /// 创建小部件
        /// </summary>
        /// <returns></returns>
        private ModelPlugin CreatePlugin()
        {
            // These values stay as they are if no board is found (no boards, no notes, and no
            // schedule or countdown id). The widget is then still created, with an empty board id
            // and type -1.
            var board_id = String.Empty;
            int board_type = -1;

            #region 获取对应看板
            if (CState.appData.listBingObsBoard.Count > 0)
            {//第一顺位级别：看板列表

                // Sorts the boards by create_timeEx ascending and takes the first entry of the
                // rebuilt dictionary, aiming at the earliest created board.
                var firstItem = CState.appData.listBingObsBoard
                  .OrderBy(item => item.Value.create_timeEx)
                  .ToDictionary(k => k.Key, v => v.Value)
                  .FirstOrDefault();
                board_id = firstItem.Key;
                board_type = (int)PluginContentType.Board;
            }
            else if (CState.appData.listBingObsNote.Count > 0)
            {//第二顺位级别：便笺列表

                var firstItem = CState.appData.listBingObsNote
                .OrderBy(item => item.Value.create_timeEx)
                .ToDictionary(k => k.Key, v => v.Value)
                .FirstOrDefault();
                board_id = firstItem.Key;
                board_type = (int)PluginContentType.Note;
            }
            else
            {//第三顺位遍历固定看板
                // The schedule board takes precedence, and the countdown board is read only when
                // the schedule id is empty. For example, if schedule is "" and countdown is "abc",
                // the widget gets board_id "abc" and type Countdown. If both are empty, the widget
                // stays unbound.
                if (CState.appData.listFixBoard.Count > 0)
                {
                    var ret = CState.FixBoard[CString.schedule];//日程
                    if (String.IsNullOrEmpty(ret))
                    {
                        ret = CState.FixBoard[CString.countdown];//倒数
                        if (!String.IsNullOrEmpty(ret))
                        {
                            board_id = ret;
                            board_type = (int)PluginContentType.Countdown;
                        }
                    }
                    else
                    {
                        board_id = ret;
                        board_type = (int)PluginContentType.Programme;
                    }
                }
            }
            #endregion

            // Builds the widget id from the "plugin_" prefix through the timestamp-and-GUID
            // helper.
            var pluginId = CMethod.GetTimestampNewGuid("plugin_");

            ModelPlugin mp = new ModelPlugin();
            mp.pluginId = pluginId;//小部件id
            mp.WinMode = default;//精简模式
            mp.Layout = (int)PluginLayout.NormalL;//尺寸
            mp.Opacity = 0.2;//透明度
            mp.BkgColor = System.Windows.Media.Colors.Black;//背景色
            mp.FontColor = System.Windows.Media.Colors.White;//字体色
            mp.FontSize = 16;//字体大小
            mp.Sorption = false;//吸附
            mp.board_id = board_id;//看板id
            mp.board_type = board_type;//看板类型 2-看板 3-便笺 4-日程 5-倒数
            mp.create_timeEx = CMethod.GetDateTimeNow();//创建时间
            mp.state = default;//开启状态 0-正常 1-隐藏
            mp.isLock = default;//锁定状态 0-开启 1-锁定

            // The row is stored before the dictionary is updated. Dictionary.Add throws if
            // listPlugin already holds this id.
            localDb.TPlugin.CreatePlugin(mp);

            CState.appData.listPlugin.Add(pluginId, mp);

            return mp;
        }

        /// <summary>
        /// 创建一个缺省的固定的小部件
        /// </summary>
        /// <returns></returns>
        public ModelPlugin GetDefaultPlugin()
        {
            // Uses the same display defaults as CreatePlugin, but sets no board_id or board_type,
            // so those keep ModelPlugin's own initial values. This widget is also persisted and
            // added to listPlugin.
            var pluginId = CMethod.GetTimestampNewGuid("plugin_");

            ModelPlugin mp = new ModelPlugin();
            mp.pluginId = pluginId;//小部件id
            mp.WinMode = default;//精简模式
            mp.Layout = (int)PluginLayout.NormalL;//尺寸
            mp.Opacity = 0.2;//透明度
            mp.BkgColor = System.Windows.Media.Colors.Black;//背景色
            mp.FontColor = System.Windows.Media.Colors.White;//字体色
            mp.FontSize = 16;//字体大小
            mp.Sorption = false;//吸附
            mp.create_timeEx = CMethod.GetDateTimeNow();//创建时间
            mp.state = default;//开启状态 0-正常 1-隐藏
            mp.isLock = default;//锁定状态 0-开启 1-锁定

            localDb.TPlugin.CreatePlugin(mp);

            CState.appData.listPlugin.Add(pluginId, mp);

            return mp;
        }
        #endregion

        #region 数据操作
        /// <summary>
        /// 非固定看板的普通小部件
        /// </summary>
        /// <returns></returns>
        public List<ModelPlugin> GetNormalPlugin()
        {
            // Builds a new list on each call, so callers can use its Count without touching the
            // shared dictionary.
            var normalItems = new List<ModelPlugin>();

            foreach (KeyValuePair<string, ModelPlugin> item in CState.appData.listPlugin)
            {
                // A widget with an empty board_id counts as normal, unless one of the fixed-board
                // ids is empty as well.
                if (item.Value.board_id != CState.FixBoard[CString.calender]
                    && item.Value.board_id != CState.FixBoard[CString.weather])
                {
                    normalItems.Add(item.Value);
                }
            }

            return normalItems;
        }

        /// <summary>
        /// 固定看板的小部件
        /// </summary>
        /// <param name="boardId"></param>
        /// <returns></returns>
        public ModelPlugin GetFixPluginByBoardId(String boardId)
        {
            var item = new ModelPlugin();

            // Returns the first widget whose board_id matches. If none matches, a new default
            // widget is created, stored and returned, and this method does not bind it to boardId.
            foreach (KeyValuePair<string, ModelPlugin> tem in CState.appData.listPlugin)
            {
                if (tem.Value.board_id == boardId)
                {
                    item = tem.Value;
                    return item;
                }
            }

            return GetDefaultPlugin();
        }

        /// <summary>
        /// 最新的 非固定看板的普通小部件
        /// </summary>
        /// <returns></returns>
        public string GetLastPlugin()
        {
            //按创建时间降序
            var newItems = CState.appData.listPlugin
            .OrderByDescending(item => item.Value.create_timeEx);
            if (newItems == null)
            {
                return null;
            }

            // The enumeration runs newest first, so the key returned is that of the most recently
            // created normal widget. The method returns null when every widget belongs to the
            // calendar or weather board.
            foreach (KeyValuePair<string, ModelPlugin> item in newItems)
            {
                if (item.Value.board_id != CState.FixBoard[CString.calender]
                    && item.Value.board_id != CState.FixBoard[CString.weather])
                {
                    return item.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// 更新小插件，全部（WinPluginFix 使用）
        /// </summary>
        /// <param name="item"></param>
        public void UpdatePlugin(ModelPlugin item)
        {
            // Writes every setting through ModifyPluginSet, then stores the item under its id,
            // adding it if it is missing. The three update methods below follow the same upsert
            // order and differ only in which table method they call.
            localDb.TPlugin.ModifyPluginSet(item);

            if (CState.appData.listPlugin.ContainsKey(item.pluginId))
            {
                CState.appData.listPlugin[item.pluginId] = item;
            }
            else
            {
                CState.appData.listPlugin.Add(item.pluginId, item);
            }
        }
        /// <summary>
        /// 更新小插件，看板内容
        /// </summary>
        /// <param name="item"></param>
        public void UpdatePluginBoard(ModelPlugin item)
        {
            // Persists only the board binding through ModifyPluginBoard, but the whole object
            // replaces the cached entry.
            localDb.TPlugin.ModifyPluginBoard(item);

            if (CState.appData.listPlugin.ContainsKey(item.pluginId))
            {
                CState.appData.listPlugin[item.pluginId] = item;
            }
            else
            {
                CState.appData.listPlugin.Add(item.pluginId, item);
            }
        }
        /// <summary>
        /// 更新小插件，位置
        /// </summary>
        /// <param name="item"></param>
        public void UpdatePluginPosition(ModelPlugin item)
        {
            // Persists only the position, while the cached entry is still replaced by the whole
            // item.
            localDb.TPlugin.MofifyPlubinPosition(item);

            if (CState.appData.listPlugin.ContainsKey(item.pluginId))
            {
                CState.appData.listPlugin[item.pluginId] = item;
            }
            else
            {
                CState.appData.listPlugin.Add(item.pluginId, item);
            }
        }

        /// <summary>
        /// 更新小插件，锁定
        /// </summary>
        /// <param name="item"></param>
        public void UpdatePluginLock(ModelPlugin item)
        {
            // Persists only the lock state before the same upsert into listPlugin.
            localDb.TPlugin.ModifyPluginLock(item);

            if (CState.appData.listPlugin.ContainsKey(item.pluginId))
            {
                CState.appData.listPlugin[item.pluginId] = item;
            }
            else
            {
                CState.appData.listPlugin.Add(item.pluginId, item);
            }
        }

        /// <summary>
        /// 删除小插件
        /// </summary>
        /// <param name="item"></param>
        public void DeletePlugin(ModelPlugin item)
        {
            // Deletes the database row first. Removing a key that is missing from memory is
            // skipped, so the memory step never throws.
            localDb.TPlugin.DeletePlugin(item);

            if (CState.appData.listPlugin.ContainsKey(item.pluginId))
            {
                CState.appData.listPlugin.Remove(item.pluginId);
            }
        }
        /// <summary>
        /// Same as DeletePlugin, but works from the id alone, for callers that have no model
        /// object.
        /// </summary>
        public void DeletePluginById(string pluginId)
        {
            localDb.TPlugin.DeletePluginById(pluginId);

            if (CState.appData.listPlugin.ContainsKey(pluginId))
            {
                CState.appData.listPlugin.Remove(pluginId);
            }
        }
        #endregion

        #region 外部方法
        /// <summary>
        /// 增加小插件
        /// </summary>
        public void AddPlugin()
        {
            // Stops once the number of normal widgets equals 20, so no further widget is created
            // or shown.
            if (GetNormalPlugin().Count == 20)
            {
                return;
            }

            var item = CreatePlugin();
            if (item != null)
            {
                // The window is registered in dicPlugin under the widget id before
                // ChangePluginWinMode and ShowUnMemberMask run for that same widget.
                var winplugin = new View.WinPlugin(item);
                winplugin.Show();
                CState.windowControl.dicPlugin.Add(item.pluginId, winplugin);

                CState.windowControl.ChangePluginWinMode(item.pluginId);

                winplugin.ShowUnMemberMask();

                //设置-插件 刷新
                CState.windowControl.RefreshAppSetting();
            }
        }
        /// <summary>
        /// 减少小插件
        /// </summary>
        public void ReducePlugin()
        {
            // Removes the newest normal widget: its window is unmasked, closed and unregistered,
            // and then the database row and cache entry are deleted. Unlike ReducePluginById, it
            // does not refresh the settings view.
            if (GetNormalPlugin().Count == 0)
            {
                return;
            }

            var pluginId = GetLastPlugin();
            if (String.IsNullOrEmpty(pluginId))
            {
                return;
            }

            if (CState.windowControl.dicPlugin.ContainsKey(pluginId))
            {//关闭显示窗体
                CState.windowControl.dicPlugin[pluginId].RemoveMask();
                CState.windowControl.dicPlugin[pluginId].Close();
                CState.windowControl.dicPlugin.Remove(pluginId);
            }
            //删除数据库记录
            DeletePluginById(pluginId);
        }
        /// <summary>
        /// 减少小插件 
        /// </summary>
        public void ReducePluginById(string pluginId)
        {
            // Accepts any widget id, including a calendar or weather widget, and skips the
            // normal-count check that ReducePlugin makes. A null or empty id does nothing.
            if (String.IsNullOrEmpty(pluginId))
            {
                return;
            }

            if (CState.windowControl.dicPlugin.ContainsKey(pluginId))
            {//关闭显示窗体
                CState.windowControl.dicPlugin[pluginId].RemoveMask();
                CState.windowControl.dicPlugin[pluginId].Close();
                CState.windowControl.dicPlugin.Remove(pluginId);
            }
            //删除数据库记录
            DeletePluginById(pluginId);

            //设置-插件 刷新
            CState.windowControl.RefreshAppSetting();
        }
        #endregion
    }
}
