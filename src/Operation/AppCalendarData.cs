/*
 * Mirrors calendars between the local TCalendar table, the shared listBingObsCalendar list in
 * CState.appData and CState.asyncApp.asyncCalendar. Each change is written to localDb first, then
 * applied to the list, then handed to the sync service through an un-awaited Task.Run. Deleting a
 * calendar also removes its rows in TProgramme and its third-party entries. Both sync methods wipe
 * the matching local programme rows synchronously before the background refetch starts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Operation
{
    /// <summary>
    /// Calendar数据
    /// </summary>
    public class AppCalendarData
    {
        private LocalDb localDb = new LocalDb();
        #region ********************** Calendar列表 ********************** 

        /// <summary>
        /// 查询所有Calendar
        /// </summary>
        /// <returns></returns>
        public void LoadLocalData(List<ModelCalendar> listBingObsCalendar)
        {
            // The list is cleared first. Rows with state 2 are skipped, and the rest are appended
            // in the order the table returns them.
            listBingObsCalendar.Clear();
            localDb.TCalendar.GetAllCalendar(out List<ModelCalendar> calendarList);
            if (calendarList == null || calendarList.Count == 0)
            {
                return;
            }
            int iState = 2;//防止存在删除但是还没同步状态
            foreach (var item in calendarList)
            {
                if (item.state != iState)
                {
                    listBingObsCalendar.Add(item);
                }
            }
        }
        #endregion ********************** Calendar列表 **********************

        #region ***************** Calendar ***************** 

        public void CreateCalendar(ModelCalendar item)
        {
            this.localDb.TCalendar.CreateCalendar(item);
            // A plain List append: unlike the board cache, nothing here stops a second entry with
            // the same calendar_id.
            CState.appData.listBingObsCalendar.Add(item);

            Task.Run(() =>
            {
                CState.asyncApp.asyncCalendar.CreateCalendar(item);
            });
        }

        public void ModifyCalendar(ModelCalendar item, bool IsChangeServer = false)
        {
            localDb.TCalendar.ModifyCalendar(item);
            // Matches on calendar_id and replaces in place, keeping list order; an unknown id is
            // appended instead. IsChangeServer is only passed on to UpdateCalendar.
            int index = CState.appData.listBingObsCalendar.FindIndex(t => t.calendar_id == item.calendar_id);
            if (index != -1)
            {
                CState.appData.listBingObsCalendar[index] = item;
            }
            else
            {
                CState.appData.listBingObsCalendar.Add(item);
            }

            Task.Run(() =>
            {
                CState.asyncApp.asyncCalendar.UpdateCalendar(item, IsChangeServer);
            });
        }

        /// <summary>
        /// 删除Calendar
        /// </summary>
        /// <param name="item"></param>
        public void DeleteCalendar(ModelCalendar item)
        {
            this.localDb.TCalendar.DeleteCalendar(item, false);
            // FirstOrDefault followed by Remove drops only the first cached entry with this
            // calendar_id.
            var calendar = CState.appData.listBingObsCalendar.FirstOrDefault(t => t.calendar_id == item.calendar_id);
            if (calendar != null)
            {
                CState.appData.listBingObsCalendar.Remove(calendar);
            }
            //日程单单独删除
            this.localDb.TProgramme.DeleteProgrammeByCalendar(item);
            //第三方日程单删除
            CState.appData.appThirdProgrammeData.DeleteByCalendarId(item.calendar_id);

            Task.Run(() =>
            {
                CState.asyncApp.asyncCalendar.DeleteCalendar(item);
            });
        }

        /// <summary>
        /// 同步所有Calendar
        /// </summary>
        public void SyncAllCalendar()
        {
            //清空日程单表
            this.localDb.TProgramme.DeleteAllProgramme();

            // The wipe above finishes before this un-awaited sync is queued, so the method returns
            // while TProgramme is still empty.
            Task.Run(() =>
            {
                CState.asyncApp.asyncCalendar.SyncAllCalendar();
            });
        }

        public void SyncCalendarById(ModelCalendar item)
        {
            // Until the queued refetch finishes, the table holds no programme rows for this
            // calendar.
            this.localDb.TProgramme.DeleteProgrammeByCalendar(item);
            Task.Run(() =>
            {
                CState.asyncApp.asyncCalendar.SyncCalendarById(item.calendar_id);
            });
        }
        #endregion ***************** Calendar ***************** 
    }
}
