/*
 * Keeps calendar records in step between the server, the local database and the in-memory
 * observable list CState.appData.listBingObsCalendar. The login pass copies every server calendar
 * into the local store and then reloads memory from that store. The regular pass first merges
 * server changes item by item, skipping ids that still have unsent local operations, and then
 * replays those pending operations. The single-item Create, Update and Delete methods call the
 * server first; when that call fails, they leave an operation log entry for the regular pass to
 * resubmit. When a calendar with sync_state 1 is created, updated or moved to another server, its
 * programme data is pulled through CState.asyncApp.asyncProgramme.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using OperationAction = LorroRix.EnumClass.OperationEnum;

namespace LorroRix.Async
{
    #region 日历类数据
    /// <summary>
    /// Each public method is one sync step. All of them work on the shared CState.appData state,
    /// the local tables and the server helper below.
    /// </summary>
    public class AsyncCalendar
    {
        /// <summary>
        /// All server traffic in this class goes through this helper, and all local persistence
        /// goes through the LocalDb field beneath it.
        /// </summary>
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDb = new LocalDb();
        public AsyncCalendar() { }

        /// <summary>
        /// 同步数据 - 登录初始执行
        /// </summary>
        public void SyncAllCalendarData()
        {
            // Any exception is logged under the CalendarSync tag, and the UI refresh at the end is
            // then skipped.
            try
            {
                //获取服务器基础数据
                apiV5.ApiThirdCalendar.GetAllCalendarManagement(out List<ModelCalendar> apiData);

                //获取失败
                if (apiData == null)
                {
                    // A null list means the fetch failed, so the method returns before anything is
                    // written locally or reloaded.
                    Module.WriteLog.Write("CalendarSync", "SyncAllCalendarData: API returned null");
                    return;
                }

                //插入本地数据库
                foreach (ModelCalendar item in apiData)
                {
                    // Each server item is handed to CreateCalendar as it is, with no state
                    // filtering in this pass.
                    localDb.TCalendar.CreateCalendar(item);
                }

                //将本地数据载入内存
                CState.appData.appCalendarData.LoadLocalData(CState.appData.listBingObsCalendar);
                // Memory is rebuilt from the local store rather than from apiData, so this count
                // is whatever the store holds after the inserts.
                Module.WriteLog.Write("CalendarSync", $"SyncAllCalendarData: synced {CState.appData.listBingObsCalendar.Count} calendars");

                //更新界面UI
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Dispatcher.Invoke runs the refresh on the UI thread and blocks the caller
                    // until it finishes.
                    CState.windowControl.RefreshWinView(WinViewPage.ThirdProgramme);
                });
            }
            catch (Exception ex)
            {
                Module.WriteLog.Write("CalendarSync", ex);
            }
        }


        /// <summary>
        /// 同步数据 - 常规执行
        /// </summary>
        public void SyncCalendarData()
        {
            try
            {
                //获取本地未提交成功的数据IDs
                localDb.TCalendarOperationLog.GetNotSuccessIdList(out List<string> notSuccessoLogIdList);

                //取服务器数据-来覆盖本地存储
                apiV5.ApiThirdCalendar.GetAllCalendarManagement(out List<ModelCalendar> apiData);
                // When the fetch fails, the merge and the UI refresh are skipped, but the pending
                // operations below are still pushed.
                if (apiData != null)
                {
                    // State value 2 is the value this merge treats as removed on the server.
                    int stateDel = 2; //01-启用 02-禁用 03-删除

                    // Each server item is handled by the first case that fits, in this order: a
                    // pending local operation (skip), no id (match by name), found in memory by
                    // id, found only in the store, or not known at all.
                    foreach (ModelCalendar item in apiData)
                    {
                        // 遍历服务器数据, 逐个对比修改本地

                        //改动过的id不做覆盖
                        if (notSuccessoLogIdList.Contains(item.calendar_id)) continue;

                        // For a server item with an empty id, store rows matching that empty id
                        // are deleted, and the first in-memory entry with an empty id is removed.
                        if (string.IsNullOrEmpty(item.calendar_id))
                        {
                            localDb.TCalendar.DeleteEventCalendarByCalendarId(item.calendar_id);
                            var delData = CState.appData.listBingObsCalendar
                                .FirstOrDefault(t => string.IsNullOrEmpty(t.calendar_id));
                            if (delData != null) { CState.appData.listBingObsCalendar.Remove(delData); }
                        }

                        // 本地不存在，添加
                        if (string.IsNullOrEmpty(item.calendar_id))
                        {
                            // Items without an id can only be matched by calendar_name, so an item
                            // is added to the store and to memory only if no entry with the same
                            // name is already in memory.
                            if (CState.appData.listBingObsCalendar.FirstOrDefault(t => t.calendar_name == item.calendar_name) == null)
                            {
                                this.localDb.TCalendar.CreateCalendar(item);
                                CState.appData.listBingObsCalendar.Add(item);
                            }
                            continue;
                        }

                        // The in-memory lookup by id decides between the "known" branch and the
                        // store-only or new branches.
                        ModelCalendar modelCalendar = CState.appData.listBingObsCalendar.FirstOrDefault(t => t.calendar_id == item.calendar_id);

                        // 同一个ID
                        if (modelCalendar != null)
                        {
                            // 服务器删除了，本地有，删除本地
                            if (item.state == stateDel)
                            {
                                // The removal runs only on the transition into state 2. If the
                                // in-memory copy already has state 2, nothing is done again.
                                if (modelCalendar.state != stateDel)
                                {
                                    //删除本地数据
                                    this.localDb.TCalendar.DeleteCalendar(item, false);
                                    // The calendar's programmes are cleared from both the store
                                    // and the in-memory programme data, so none of its entries
                                    // remain after the calendar is removed.
                                    this.localDb.TProgramme.DeleteProgrammeByCalendar(item);
                                    CState.appData.listBingObsCalendar.Remove(modelCalendar);
                                    CState.appData.appThirdProgrammeData.DeleteByCalendarId(item.calendar_id);
                                }
                                continue;
                            }
                            else
                            {
                                // 修改了，数据覆盖 - 时间不一致
                                if (modelCalendar.modify_timeEx != item.modify_timeEx)
                                {
                                    // A change is any difference in modify_timeEx, in either
                                    // direction, and the server copy always wins. For example,
                                    // local 100 against server 90 still overwrites the local copy.
                                    this.localDb.TCalendar.ModifyCalendar(item);
                                    //存储中替换
                                    int indexReplace = CState.appData.listBingObsCalendar.FindIndex(t => t.calendar_id == item.calendar_id);
                                    // Replacing the entry at its index keeps the calendar's
                                    // position in the observable list.
                                    if (indexReplace != -1) { CState.appData.listBingObsCalendar[indexReplace] = item; }
                                }
                                continue;
                            }
                        }
                        else
                        {
                            // The id is absent from memory but present in the store. The store row
                            // is overwritten even when the server state is 2, but memory only
                            // gains the item when its state is not 2.
                            if (localDb.TCalendar.IsExistData(item.calendar_id))
                            {
                                this.localDb.TCalendar.ModifyCalendar(item);
                                if (item.state != stateDel)
                                {
                                    //存储中替换
                                    int indexReplace = CState.appData.listBingObsCalendar.FindIndex(t => t.calendar_id == item.calendar_id);
                                    if (indexReplace != -1)
                                    {
                                        CState.appData.listBingObsCalendar[indexReplace] = item;
                                    }
                                    else
                                    {
                                        CState.appData.listBingObsCalendar.Add(item);
                                    }
                                }
                                continue;
                            }
                            else
                            {
                                // An id that is new to both the store and memory is created only
                                // when its state is not 2. A server item already in state 2 leaves
                                // nothing behind locally.
                                if (item.state != stateDel)
                                {
                                    this.localDb.TCalendar.CreateCalendar(item);
                                    CState.appData.listBingObsCalendar.Add(item);
                                }
                            }
                        }
                    }

                    //更新界面UI
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // This refresh happens only when the server fetch returned data.
                        CState.windowControl.RefreshWinView(WinViewPage.ThirdProgramme);
                    });
                }

                //本地数据修改提交服务器
                localDb.TCalendarOperationLog.GetNotSuccessList(out List<ModelCalendarLog> apiLogList);
                // Pending operations are replayed on every pass, including when the fetch above
                // failed.
                if (apiLogList.Count > 0)
                {
                    //逐个遍历提交 - 做存在判断
                    foreach (ModelCalendarLog apiLog in apiLogList)
                    {
                        // The current local row is preferred over the logged snapshot, so any
                        // edits made after the log entry was written are what get sent.
                        bool calendarIsExist = localDb.TCalendar.GetCalendarById(apiLog.calendar_id, out ModelCalendar localCalendar);

                        #region 提交数据服务器 - 并逐个删除记录到日历修改列表

                        // 解决日历同时创建后续有修改的情况
                        switch (apiLog.operation)
                        {
                            // When a create is followed by further offline edits, the Add entry
                            // sends the latest local row, so the server receives one create that
                            // already holds the later changes.
                            case (int)OperationAction.Add:
                                ModelCalendar addCal = calendarIsExist ? localCalendar : apiLog;
                                // On success, the pending log is removed and the local row is
                                // rewritten. On failure, the log entry stays and is retried on the
                                // next pass.
                                if (apiV5.ApiThirdCalendar.CreateCalendarManagement(addCal))
                                {
                                    localDb.TCalendarOperationLog.DeletePendingLog(apiLog.calendar_id);
                                    localDb.TCalendar.ModifyCalendar(addCal);
                                    if (addCal.sync_state == 1)
                                        CState.asyncApp.asyncProgramme.SyncProgrammeDataByCalendar(addCal.calendar_id);
                                }
                                break;
                            case (int)OperationAction.Update:
                                // An Update needs the local row. If the calendar no longer exists
                                // locally, the log entry is left in place.
                                if (calendarIsExist && apiV5.ApiThirdCalendar.UpdateCalendarManagement(localCalendar))
                                {
                                    localDb.TCalendarOperationLog.DeletePendingLog(apiLog.calendar_id);
                                    localDb.TCalendar.ModifyCalendar(localCalendar);
                                    // After a successful update, the calendar's stored and
                                    // in-memory programmes are dropped. They are re-pulled only
                                    // when sync_state is 1.
                                    localDb.TProgramme.DeleteProgrammeByCalendar(localCalendar);
                                    CState.appData.appThirdProgrammeData.DeleteByCalendarId(localCalendar.calendar_id);
                                    if (localCalendar.sync_state == 1)
                                        CState.asyncApp.asyncProgramme.SyncProgrammeDataByCalendar(localCalendar.calendar_id);
                                }
                                break;
                            case (int)OperationAction.Delete:
                                // When the local row is gone, the Delete request is built from the
                                // logged snapshot, which is itself a ModelCalendar.
                                ModelCalendar delCal = calendarIsExist ? localCalendar : apiLog;
                                JObject delResult = apiV5.ApiThirdCalendar.DeleteCalendarManagement(delCal);
                                if (delResult != null)
                                {
                                    localDb.TCalendarOperationLog.DeletePendingLog(apiLog.calendar_id);
                                    // The row is not removed here. Only its time is set from the
                                    // server_time field of the response, with the flag false.
                                    localDb.TCalendar.UpdateTimeFromServer(apiLog.calendar_id, delResult["server_time"].ToString(), false);
                                }
                                break;
                        }
                        #endregion
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public void CreateCalendar(ModelCalendar item)
        {
            //提交到服务器
            if (apiV5.ApiThirdCalendar.CreateCalendarManagement(item))
            {
                //清除暂挂日志信息
                localDb.TCalendarOperationLog.DeletePendingLog(item.calendar_id);
                //再次更新时间信息
                localDb.TCalendar.ModifyCalendar(item);

                //create成功后开启了同步，则拉取数据
                if (item.sync_state == 1)
                    CState.asyncApp.asyncProgramme.SyncProgrammeDataByCalendar(item.calendar_id);
            }
            else
            {
                //生成待提交操作日志
                localDb.TCalendarOperationLog.CreateTCalendarOperationLog(item, (int)OperationAction.Add);
            }
        }

        /// <summary>
        /// 更新日历数据
        /// </summary>
        /// <param name="item"></param>
        /// <param name="IsChangeServer">是否变更过服务器</param>
        public void UpdateCalendar(ModelCalendar item, bool IsChangeServer = false)
        {
            //提交到服务器
            if (apiV5.ApiThirdCalendar.UpdateCalendarManagement(item))
            {
                //清除暂挂日志信息
                localDb.TCalendarOperationLog.DeletePendingLog(item.calendar_id);
                //更新时间信息
                localDb.TCalendar.ModifyCalendar(item);
                //若变更过服务器则清除本地日程信息并尝试拉取 - 因为切换服务器较少见就不做放置离开导致数据重复的问题
                if (IsChangeServer)
                {
                    // A change of server discards every local programme for this calendar. They
                    // are fetched again only when sync_state is 1; otherwise the calendar stays
                    // empty until a later sync.
                    localDb.TProgramme.DeleteProgrammeByCalendar(item);
                    CState.appData.appThirdProgrammeData.DeleteByCalendarId(item.calendar_id);
                    //拉取新服务器
                    if (item.sync_state == 1)
                        CState.asyncApp.asyncProgramme.SyncProgrammeDataByCalendar(item.calendar_id);
                }
            }
            else
            {
                //生成待提交操作日志
                int? pending = localDb.TCalendarOperationLog.GetPendingOperationType(item.calendar_id);
                // Only one pending entry is kept per id, so any existing entry is removed before
                // the new one is written.
                if (pending != null)
                {
                    localDb.TCalendarOperationLog.DeletePendingLog(item.calendar_id);
                    // If an Add is still pending, the create never reached the server, so the
                    // entry is rewritten as an Add carrying the new data. For example, a pending
                    // Add followed by a failed update stays an Add, while a pending Delete
                    // followed by a failed update becomes an Update.
                    if (pending == (int)OperationAction.Add)
                    {
                        localDb.TCalendarOperationLog.CreateTCalendarOperationLog(item, (int)OperationAction.Add);
                        return;
                    }
                }
                localDb.TCalendarOperationLog.CreateTCalendarOperationLog(item, (int)OperationAction.Update);

            }
        }

        /// <summary>
        /// 移除日历
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public void DeleteCalendar(ModelCalendar item)
        {
            //提交到服务器
            JObject apiResult = apiV5.ApiThirdCalendar.DeleteCalendarManagement(item);
            // A null result is treated as failure. Any other result counts as success, and its
            // server_time is stored.
            if (apiResult != null)
            {
                //清除暂挂日志信息
                localDb.TCalendarOperationLog.DeletePendingLog(item.calendar_id);
                // The row is kept locally. Its time is updated from the server response with the
                // flag false.
                localDb.TCalendar.UpdateTimeFromServer(item.calendar_id, apiResult["server_time"].ToString(), false);
            }
            else
            {
                int? pending = localDb.TCalendarOperationLog.GetPendingOperationType(item.calendar_id);

                //生成待提交操作日志
                if (pending == (int)OperationAction.Add)
                {
                    // A calendar whose Add is still pending never reached the server, so deleting
                    // it only drops that log entry and queues nothing.
                    localDb.TCalendarOperationLog.DeletePendingLog(item.calendar_id);
                }
                else
                {
                    //清除以前记录
                    if (pending != null) localDb.TCalendarOperationLog.DeletePendingLog(item.calendar_id);
                    // Any other earlier pending entry is replaced by a single Delete.
                    localDb.TCalendarOperationLog.CreateTCalendarOperationLog(item, (int)OperationAction.Delete);
                }
            }
        }

        /// <summary>
        /// 同步全部数据
        /// </summary>
        public void SyncAllCalendar()
        {
            // This only asks the server-side helper to sync all calendars. No local data or UI is
            // changed here.
            apiV5.ApiThirdCalendar.SyncAllCalendar();
        }

        /// <summary>
        /// 同步指定数据
        /// </summary>
        public void SyncCalendarById(string calendarId)
        {
            // Programmes for the calendar are pulled only when the server call reports success.
            if (apiV5.ApiThirdCalendar.SyncCalendarById(calendarId))
                CState.asyncApp.asyncProgramme.SyncProgrammeDataByCalendar(calendarId);
        }
    }
    #endregion
}
