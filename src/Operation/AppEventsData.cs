/*
 * Keeps the shared listBingObsEvents list in CState.appData in step with the local TEvents table,
 * and queues refetches on CState.asyncApp.asyncEvents. The sync methods delete the matching local
 * rows synchronously, then start an un-awaited refetch on the thread pool. Deleting by type
 * removes both the rows and the list entries but starts no sync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Operation
{
    /// <summary>
    /// 事件数据，天气/节假日
    /// </summary>
    public class AppEventsData
    {
        private LocalDb localDb = new LocalDb();
        #region ********************** 事件列表 ********************** 

        /// <summary>
        /// 查询所有日历数据
        /// </summary>
        /// <returns></returns>
        public void LoadLocalData(List<ModelEvents> listBingObsEvents)
        {
            // The list is cleared first. Rows with state 2 are skipped, and the rest are appended
            // in the order the table returns them.
            listBingObsEvents.Clear();
            localDb.TEvents.GetAllEvents(out List<ModelEvents> dicEvents);
            if (dicEvents == null || dicEvents.Count == 0)
            {
                return;
            }
            int iState = 2;//防止存在删除但是还没同步状态
            foreach (var item in dicEvents)
            {
                if (item.state != iState)
                {
                    listBingObsEvents.Add(item);
                }
            }
        }
        #endregion ********************** 事件列表 **********************

        #region ***************** 事件 ***************** 

        /// <summary>
        /// 同步所有日历
        /// </summary>
        public void SyncAllEvents()
        {
            // Only the table is emptied here; listBingObsEvents keeps its entries until it is
            // loaded again.
            this.localDb.TEvents.DeleteAllEvents();
            Task.Run(() =>
            {
                CState.asyncApp.asyncEvents.SyncAllEventsData();
            });
        }

        public void SyncEventsByType(string openType)
        {
            // Only rows of openType are deleted before the refetch, and the in-memory list is not
            // changed here.
            localDb.TEvents.DeleteEventsByType(openType);
            Task.Run(() =>
            {
                CState.asyncApp.asyncEvents.SyncEventsByType(openType);
            });
        }

        /// <summary>
        /// 修改事件颜色
        /// </summary>
        /// <param name="item"></param>
        public void ModifyEventColor(ModelEvents item)
        {
            localDb.TEvents.ModifyEventColor(item);
            // Matches on list_id and replaces the first match. Unlike the calendar modify, an
            // event missing from the list is not added.
            int index = CState.appData.listBingObsEvents.FindIndex(t => t.list_id == item.list_id);
            if (index != -1)
            {
                CState.appData.listBingObsEvents[index] = item;
            }
        }

        /// <summary>
        /// 按类型删除事件
        /// </summary>
        /// <param name="openType"></param>
        public void DeleteEventsByType(string openType)
        {
            this.localDb.TEvents.DeleteEventsByType(openType);
            // The table call filters by type, while the list is filtered by source using the same
            // openType value. RemoveAll drops every matching entry, not just the first.
            DeleteEventsBySource(openType);
        }
        private void DeleteEventsBySource(string openType)
        {
            CState.appData.listBingObsEvents.RemoveAll(t => t.source == openType);
        }
        #endregion ***************** 事件 ***************** 
    }
}
