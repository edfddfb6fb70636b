/*
 * Keeps the in-memory list of third-party schedule events: it loads the list from the local
 * database, changes an event's color in both the database and the list, and drops events by
 * calendar id from memory only.
 */
using System.Collections.Generic;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Operation
{
    /// <summary>
    /// 第三方日程数据操作
    /// </summary>
    public class AppThirdProgrammeData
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
        public void LoadLocalData(List<ModelSchedule> listBingObsProgramme)
        {
            // Clears the caller's list before the reload, so an empty database result leaves it
            // empty.
            listBingObsProgramme.Clear();

            localDb.TProgramme.GetAllProgramme(out var items);
            if (items == null || items.Count == 0)
            {
                return;
            }

            foreach (var item in items)
            {
                listBingObsProgramme.Add(item);
            }
        }
        #endregion

        #region 数据操作
        /// <summary>
        /// 修改事件颜色
        /// </summary>
        /// <param name="item"></param>
        public void ModifyProgrammeColor(ModelSchedule item)
        {
            localDb.TProgramme.ModifyProgrammeColor(item);

            // Only the first event with a matching event_id is replaced. If none matches, only the
            // database is changed.
            var findex = CState.appData.listBingObsProgramme.FindIndex(t => t.event_id == item.event_id);
            if (findex != -1)
            {
                //直接修改会造成日历的绑定变量失效（obs+bool），引发“日历数据-日历列表”失效，导致无法在界面显示当日事件
                CState.appData.listBingObsProgramme[findex] = item;
            }
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="calendarId"></param>
        public void DeleteByCalendarId(string calendarId)
        {
            // Removes every event of this calendar from memory only; the database is not touched
            // here.
            CState.appData.listBingObsProgramme.RemoveAll(t => t.calendar_id == calendarId);
        }
        #endregion
    }
}
