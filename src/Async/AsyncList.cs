/*
 * Keeps to-do list items in step between the server, the local database and the in-memory
 * dictionary CState.appData.dicModelListAll, keyed by list id. The login pass stores every server
 * item and then rebuilds memory, done-item data, plan end dates and scheduled reminders. The
 * regular pass merges server changes item by item, skipping ids with unsent local operations, and
 * then resubmits queued operations. Each single-item action calls the server first; when the
 * result is null, it records an operation log entry, merged with any pending one, for the regular
 * pass to replay. A successful call stores the returned server_time through the matching TList
 * update.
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
    /// <summary>
    /// 清单类数据
    /// </summary>
    public class AsyncList
    {
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDb = new LocalDb();
        public AsyncList() { }
        #region 清单数据
        /// <summary>
        /// 同步数据 - 登录初始执行
        /// </summary>
        public void SyncAllListData()
        {
            try
            {
                //获取服务器基础数据
                Dictionary<string, ModelList> apiData;
                // GetAllList fills a dictionary keyed by list id; only the values are written to
                // the store below.
                apiV5.ApiList.GetAllList(out apiData);
                // A null dictionary means the fetch failed, so the method returns before any local
                // change.
                if (apiData == null) return;

                //插入本地数据库
                foreach (var item in apiData)
                {
                    // Both sync inserts in this class call CreateList with false as the second
                    // argument.
                    localDb.TList.CreateList(item.Value, false);
                }

                //将本地数据载入内存
                CState.appData.appListData.LoadLocalData(CState.appData.dicModelListAll);
                // The order matters. Memory is loaded first because done data, plan end dates and
                // reminders are all computed from dicModelListAll.
                CState.appData.appListData.RefreshDoneDataSrc();//重建已完成内存记录
                CState.appData.appPlanData.GetPlanTaskEnd(CState.appData.dicModelListAll); //重建清单对应计划里程碑日期
                // Reminders of the items the sync brought.
                Scheduler.SchedulerCenter.Instance.AddStoredScheduleJobs(CState.appData.dicModelListAll.Values.ToList());


                //更新界面UI
                if (Application.Current != null)
                {
                    // Application.Current can be null when no WPF application object exists, and
                    // in that case the UI refresh is skipped.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CState.windowControl.UpdateWinCalendarTodoList();
                        CState.windowControl.UpdateWinCalenderFilter(false);
                        CState.windowControl.RefreshPluginListData();
                        CState.windowControl.RefreshPluginArchiveData();
                    });
                }
            }
            catch (Exception ex)
            {
                // Failures in the login pass are logged under this tag.
                Module.WriteLog.Write("AsyncList.CreateOrUpdateList", ex);
            }
        }

        /// <summary>
        /// 同步数据 - 常规执行
        /// </summary>
        public void SyncListData()
        {
            try
            {
                //获取本地未提交成功的数据IDs
                localDb.TListOperationLog.GetNotSuccessIdList(out List<string> notSuccessoLogIdList);

                //取服务器数据-来覆盖本地存储
                apiV5.ApiList.GetAllList(out Dictionary<string, ModelList> apiData);
                // When the fetch fails, the merge, the rebuilds and the UI refresh are skipped,
                // but queued operations are still sent.
                if (apiData != null)
                {
                    // State value 2 is what this merge treats as removed on the server.
                    int stateDel = 2; // 01 启用 02禁用 03删除                

                    // Each server entry is handled by the first case that fits, in this order: a
                    // pending local operation (skip), a key already in memory, a row present only
                    // in the store, or an unknown id.
                    foreach (var item in apiData)
                    {
                        // 遍历服务器数据, 逐个对比修改本地

                        //改动过的id不做覆盖
                        if (notSuccessoLogIdList.Contains(item.Key)) continue;

                        // 同一个ID
                        if (CState.appData.dicModelListAll.ContainsKey(item.Key))
                        {
                            // 服务器删除了，本地有，删除本地
                            if (item.Value.state == stateDel)
                            {
                                // Removal runs only on the transition into state 2. It deletes the
                                // store row and drops the dictionary key.
                                if (CState.appData.dicModelListAll[item.Key].state != stateDel)
                                {
                                    //删除本地数据
                                    localDb.TList.DeleteList(item.Value, false);
                                    CState.appData.dicModelListAll.Remove(item.Key);
                                }
                                continue;
                            }
                            else
                            {
                                // 修改了，数据覆盖 - 时间不一致
                                if (CState.appData.dicModelListAll[item.Key].modify_timeEx != item.Value.modify_timeEx)
                                {
                                    // Any difference in modify_timeEx counts as a change, and the
                                    // server copy replaces the local one.
                                    localDb.TList.ModifyList(item.Value);

                                    // Before the entry is replaced, list_color is copied from the
                                    // old in-memory entry, so memory keeps the locally chosen
                                    // colour.
                                    item.Value.list_color = CState.appData.dicModelListAll[item.Key].list_color;
                                    CState.appData.dicModelListAll[item.Key] = item.Value;
                                }
                                continue;
                            }
                        }
                        else
                        {
                            // The key is absent from memory but present in the store. The row is
                            // overwritten even when the server state is 2, but the item enters
                            // memory only when its state is not 2.
                            if (localDb.TList.IsExistData(item.Key))
                            {
                                localDb.TList.ModifyList(item.Value);
                                if (item.Value.state != stateDel)
                                {
                                    CState.appData.dicModelListAll.Add(item.Key, item.Value);
                                }
                                continue;
                            }
                            else
                            {
                                if (item.Value.state != stateDel)
                                {
                                    localDb.TList.CreateList(item.Value, false);
                                    // ContainsKey guards Dictionary.Add, which throws on a
                                    // duplicate key.
                                    if (!CState.appData.dicModelListAll.ContainsKey(item.Key))
                                    {
                                        CState.appData.dicModelListAll.Add(item.Key, item.Value);
                                    }

                                }
                            }
                        }
                    }

                    // The rebuilds and reminders run after the whole merge, over all items in
                    // memory.
                    CState.appData.appPlanData.GetPlanTaskEnd(CState.appData.dicModelListAll); //重建清单对应计划里程碑日期
                    CState.appData.appListData.RefreshDoneDataSrc(); //重建已完成内存记录
                    Scheduler.SchedulerCenter.Instance.AddStoredScheduleJobs(CState.appData.dicModelListAll.Values.ToList());
                    //更新界面UI
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            CState.windowControl.UpdateWinCalendarTodoList();
                            CState.windowControl.UpdateWinCalenderFilter(false);
                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.RefreshPluginArchiveData();
                        });
                    }
                }

                //本地数据修改提交服务器
                localDb.TListOperationLog.GetNotSuccessList(out List<ModelListLog> apiLogList);
                // Queued operations are replayed on every pass, including after a failed fetch.
                if (apiLogList.Count > 0)
                {
                    //逐个遍历提交 - 做存在判断
                    foreach (ModelListLog apiLog in apiLogList)
                    {
                        // The current local row is preferred over the logged snapshot, so later
                        // edits are what get sent.
                        bool listIsExist = localDb.TList.GetListById(apiLog.list_id, out ModelList localList);

                        #region 提交数据服务器 - 并逐个删除记录到日历修改列表

                        switch (apiLog.operation)
                        {
                            case (int)OperationAction.Add:
                                // When the local row is gone, the request is built from the log
                                // entry, which is itself a ModelList. The same fallback applies to
                                // every case except Update.
                                ModelList addList = listIsExist ? localList : apiLog;

                                //提交到服务器
                                JObject addResult = apiV5.ApiList.CreateList(addList);
                                // On success the log is cleared and server_time is stored with the
                                // flag true. On failure the entry stays and is retried on the next
                                // pass.
                                if (addResult != null)
                                {
                                    //清除暂挂日志信息
                                    localDb.TListOperationLog.DeletePendingLog(apiLog.list_id);
                                    //更新时间信息
                                    localDb.TList.UpdateTimeFromServer(apiLog.list_id, addResult["server_time"].ToString(), true);
                                }
                                break;
                            case (int)OperationAction.Update:
                                // An Update needs the local row. Without it, the log entry is left
                                // in place.
                                if (listIsExist)
                                {
                                    //提交到服务器
                                    JObject updateResult = apiV5.ApiList.UpdateList(localList);
                                    if (updateResult != null)
                                    {
                                        //清除暂挂日志信息
                                        localDb.TListOperationLog.DeletePendingLog(apiLog.list_id);
                                        //更新时间信息
                                        localDb.TList.UpdateTimeFromServer(apiLog.list_id, updateResult["server_time"].ToString(), false);
                                    }
                                }
                                break;
                            case (int)OperationAction.Delete:
                                ModelList delList = listIsExist ? localList : apiLog;

                                //提交到服务器
                                JObject delResult = apiV5.ApiList.DeleteList(delList);
                                if (delResult != null)
                                {
                                    //清除暂挂日志信息
                                    localDb.TListOperationLog.DeletePendingLog(apiLog.list_id);
                                    //更新时间信息
                                    localDb.TList.UpdateTimeFromServer(apiLog.list_id, delResult["server_time"].ToString(), false);
                                }
                                break;
                            case (int)OperationAction.Stick:
                                ModelList stickList = listIsExist ? localList : apiLog;

                                //提交到服务器
                                JObject stickResult = apiV5.ApiList.StickList(stickList);
                                if (stickResult != null)
                                {
                                    localDb.TListOperationLog.DeletePendingLog(apiLog.list_id);
                                    // For a stick, the server_time is stored through the
                                    // stick-specific update rather than the general time update.
                                    localDb.TList.UpdateStickTimeFromServer(apiLog.list_id, stickResult["server_time"].ToString());
                                }
                                break;
                            case (int)OperationAction.UnStick:
                                ModelList unStickList = listIsExist ? localList : apiLog;

                                //提交到服务器
                                JObject unStickResult = apiV5.ApiList.UnStickList(unStickList);
                                // When an UnStick succeeds during replay, only the log is cleared
                                // and no server time is stored. The direct UnStickList does store
                                // a server time.
                                if (unStickResult != null)
                                {
                                    //清除暂挂日志信息
                                    localDb.TListOperationLog.DeletePendingLog(apiLog.list_id);
                                }
                                break;
                            case (int)OperationAction.Done:
                                ModelList doneList = listIsExist ? localList : apiLog;

                                //提交到服务器
                                JObject doneResult = apiV5.ApiList.DoneList(doneList);
                                if (doneResult != null)
                                {
                                    localDb.TListOperationLog.DeletePendingLog(apiLog.list_id);
                                    // For a done item, the server_time is stored through the
                                    // done-specific update.
                                    localDb.TList.UpdateDoneTimeFromServer(apiLog.list_id, doneResult["server_time"].ToString());
                                }
                                break;
                            case (int)OperationAction.Recover:
                                ModelList recoverList = listIsExist ? localList : apiLog;

                                //提交到服务器
                                JObject recoverResult = apiV5.ApiList.RecoverList(recoverList);
                                // A successful Recover during replay also clears only the log,
                                // while the direct RecoverList stores a server time.
                                if (recoverResult != null)
                                {
                                    //清除暂挂日志信息
                                    localDb.TListOperationLog.DeletePendingLog(apiLog.list_id);
                                }
                                break;
                        }
                        #endregion
                    }
                }
            }
            catch (Exception ex)
            {
                // The regular pass logs failures under its own tag.
                Module.WriteLog.Write("AsyncList.SyncListData", ex);
            }
        }

        /// <summary>
        /// 新增数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public void CreateList(ModelList item)
        {
            //提交到服务器
            JObject apiResult = apiV5.ApiList.CreateList(item);
            // A null result means the server call failed, and the item is then queued as an Add.
            if (apiResult != null)
            {
                //清除暂挂日志信息
                localDb.TListOperationLog.DeletePendingLog(item.list_id);
                //更新时间信息
                localDb.TList.UpdateTimeFromServer(item.list_id, apiResult["server_time"].ToString(), true);
            }
            else
            {
                //生成待提交操作日志
                localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Add);
            }
        }

        /// <summary>
        /// 更新清单数据
        /// </summary> 
        /// <returns></returns>
        public void UpdateList(ModelList item)
        {
            //提交到服务器
            JObject apiResult = apiV5.ApiList.UpdateList(item);
            if (apiResult != null)
            {
                localDb.TListOperationLog.DeletePendingLog(item.list_id);
                localDb.TList.UpdateTimeFromServer(item.list_id, apiResult["server_time"].ToString(), false);
            }
            else
            {
                //生成待提交操作日志
                int? pending = localDb.TListOperationLog.GetPendingOperationType(item.list_id);
                // Only one pending entry is kept per id. A pending Add is kept as an Add carrying
                // the new data, because the item never reached the server. Any other pending entry
                // is replaced by an Update.
                if (pending != null)
                {
                    localDb.TListOperationLog.DeletePendingLog(item.list_id);
                    if (pending == (int)OperationAction.Add)
                    {
                        localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Add);
                        return;
                    }
                }
                localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Update);
            }
        }

        /// <summary>
        /// 移除清单
        /// </summary>
        /// <returns></returns>
        public void DeleteList(ModelList item)
        {
            //提交到服务器
            JObject apiResult = apiV5.ApiList.DeleteList(item);
            // On success the item's time is set from the server_time field of the response, with
            // the flag false.
            if (apiResult != null)
            {
                localDb.TListOperationLog.DeletePendingLog(item.list_id);
                localDb.TList.UpdateTimeFromServer(item.list_id, apiResult["server_time"].ToString(), false);
            }
            else
            {
                int? pending = localDb.TListOperationLog.GetPendingOperationType(item.list_id);

                //生成待提交操作日志
                if (pending == (int)OperationAction.Add)
                {
                    // Deleting an item whose Add is still pending only drops that log entry, so
                    // the server is never told about it.
                    localDb.TListOperationLog.DeletePendingLog(item.list_id);
                }
                else
                {
                    //清除以前记录
                    if (pending != null) localDb.TListOperationLog.DeletePendingLog(item.list_id);
                    // Any other pending entry is replaced by a single Delete.
                    localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Delete);
                }
            }
        }

        /// <summary>
        /// 置顶清单
        /// </summary>
        /// <returns></returns>
        public void StickList(ModelList item)
        {
            //提交到服务器
            JObject apiResult = apiV5.ApiList.StickList(item);
            if (apiResult != null)
            {
                localDb.TListOperationLog.DeletePendingLog(item.list_id);
                localDb.TList.UpdateStickTimeFromServer(item.list_id, apiResult["server_time"].ToString());
            }
            else
            {
                // A failed stick is merged in the same way as an update. For example, a pending
                // Done followed by a failed stick leaves only a Stick entry, while a pending Add
                // stays an Add.
                int? pending = localDb.TListOperationLog.GetPendingOperationType(item.list_id);
                if (pending != null)
                {
                    localDb.TListOperationLog.DeletePendingLog(item.list_id);
                    if (pending == (int)OperationAction.Add)
                    {
                        localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Add);
                        return;
                    }
                }
                localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Stick);
            }
        }

        /// <summary>
        /// 取消置顶清单
        /// </summary>
        /// <returns></returns>
        public void UnStickList(ModelList item)
        {
            //提交到服务器
            JObject apiResult = apiV5.ApiList.UnStickList(item);
            if (apiResult != null)
            {
                localDb.TListOperationLog.DeletePendingLog(item.list_id);
                // A successful unstick stores server_time through the general time update.
                localDb.TList.UpdateTimeFromServer(item.list_id, apiResult["server_time"].ToString(), false);
            }
            else
            {
                int? pending = localDb.TListOperationLog.GetPendingOperationType(item.list_id);
                if (pending != null)
                {
                    localDb.TListOperationLog.DeletePendingLog(item.list_id);
                    if (pending == (int)OperationAction.Add)
                    {
                        localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Add);
                        return;
                    }
                }
                localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.UnStick);
            }
        }

        /// <summary>
        /// 清单完成
        /// </summary>
        /// <returns></returns>
        public void DoneList(ModelList item)
        {
            //提交到服务器
            JObject apiResult = apiV5.ApiList.DoneList(item);
            if (apiResult != null)
            {
                localDb.TListOperationLog.DeletePendingLog(item.list_id);
                // A successful done stores server_time through the done-specific update.
                localDb.TList.UpdateDoneTimeFromServer(item.list_id, apiResult["server_time"].ToString());
            }
            else
            {
                int? pending = localDb.TListOperationLog.GetPendingOperationType(item.list_id);
                if (pending != null)
                {
                    localDb.TListOperationLog.DeletePendingLog(item.list_id);
                    if (pending == (int)OperationAction.Add)
                    {
                        localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Add);
                        return;
                    }
                }
                // Without a pending Add, the failed action is queued as Done, replacing any
                // earlier entry.
                localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Done);
            }
        }

        /// <summary>
        /// 恢复清单
        /// </summary>
        /// <returns></returns>
        public void RecoverList(ModelList item)
        {
            //提交到服务器
            JObject apiResult = apiV5.ApiList.RecoverList(item);
            if (apiResult != null)
            {
                localDb.TListOperationLog.DeletePendingLog(item.list_id);
                // A successful recover stores server_time with the flag false.
                localDb.TList.UpdateTimeFromServer(item.list_id, apiResult["server_time"].ToString(), false);
            }
            else
            {
                int? pending = localDb.TListOperationLog.GetPendingOperationType(item.list_id);
                if (pending != null)
                {
                    localDb.TListOperationLog.DeletePendingLog(item.list_id);
                    if (pending == (int)OperationAction.Add)
                    {
                        localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Add);
                        return;
                    }
                }
                // Without a pending Add, the failed action is queued as Recover, replacing any
                // earlier entry.
                localDb.TListOperationLog.CreateTListOperationLog(item, (int)OperationAction.Recover);
            }
        }
        #endregion
    }
}
