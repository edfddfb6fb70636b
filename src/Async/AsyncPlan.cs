/*
 * Keeps plans in step between the server, the local database and CState.appData.listBingObsPlan,
 * and rebuilds the plan tasks after each merge. The create, update and delete calls go straight to
 * the server; on failure they leave an entry in the plan operation log (codes 0, 1 and 2) merged
 * with whatever entry was pending. SyncPlanData merges the server list while skipping ids with
 * pending entries, and keeps a local plan_create_note_time when the server's is missing or
 * earlier. It then calls CreatePlanTask, refreshes the plan, calendar-filter and schedule views on
 * the UI thread, and replays the pending entries; SyncAllPlanData is a full download followed by a
 * reload.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Async
{
    public class AsyncPlan
    {
        ApiV5 apiV5 = new ApiV5();
        LocalDb localDb = new LocalDb();
        public void SyncAllPlanData()
        {
            // Any exception ends the method with nothing logged.
            try
            {
                Dictionary<string, ModelPlan> items;
                apiV5.ApiPlan.GetAllPlan(out items);
                if (items == null) return;
                foreach (var item in items)
                {
                    // Every server plan is stored, whatever its state.
                    localDb.TPlan.CreatePlan(item.Value);
                }
                CState.appData.appPlanData.LoadLocalData(CState.appData.listBingObsPlan);
                // CreatePlanTask runs after the map is reloaded, so it works from the downloaded
                // plans.
                CState.appData.appPlanData.CreatePlanTask();
                // The calendar filter and the schedule view are refreshed along with the plan
                // view, on the UI thread.
                Application.Current.Dispatcher.Invoke(() => {
                    CState.windowControl.RefreshWinView((int)PluginView.Plan);
                    CState.windowControl.UpdateWinCalenderFilter();
                    CState.windowControl.RefreshPluginScheduleData();
                });
            }
            catch
            {

            }
        }

        public void SyncPlanData()
        {
            try
            {
                //获取未成功操作UUID
                List<string> idList;
                // Ids with unsent operations are collected before the pull so their server copies
                // are skipped and cannot overwrite local changes still waiting to be sent.
                localDb.TPlanOperationLog.GetNotSuccessIdList(out idList);
                Dictionary<string, ModelPlan> items;
                apiV5.ApiPlan.GetAllPlan(out items);
                if (items != null)
                {
                    int stateDelete = 2;
                    foreach (var item in items)
                    {
                        if (!idList.Contains(item.Key))
                        {
                            if (CState.appData.listBingObsPlan.ContainsKey(item.Key))
                            {
                                if (item.Value.state == stateDelete)
                                {
                                    // A server deletion removes the plan locally only when the map
                                    // copy is not already in state 2.
                                    if (CState.appData.listBingObsPlan[item.Key].state != stateDelete)
                                    {
                                        localDb.TPlan.DeletePlan(item.Value, false);
                                        CState.appData.listBingObsPlan.Remove(item.Key);
                                    }
                                }
                                else
                                {
                                    // A changed modify_timeEx, in either direction, makes the
                                    // server copy replace the local one, after the merge of
                                    // plan_create_note_time below.
                                    if (CState.appData.listBingObsPlan[item.Key].modify_timeEx != item.Value.modify_timeEx)
                                    {
                                        //增添了创建便签时间，解决创建便签更新导致真正修改后的数据判定为不需更新的问题
                                        if (CState.appData.listBingObsPlan[item.Key].plan_create_note_time != null)
                                        {
                                            // The server copy takes the local
                                            // plan_create_note_time when the server has none or an
                                            // earlier one, so the stored result holds the later of
                                            // the two. Example: local 20 and server 15 keep 20;
                                            // local 20 and server 25 keep 25; a null local value
                                            // leaves the server value unchanged.
                                            if (item.Value.plan_create_note_time == null
                                                || CState.appData.listBingObsPlan[item.Key].plan_create_note_time.Value > item.Value.plan_create_note_time.Value)
                                            {
                                                item.Value.plan_create_note_time = CState.appData.listBingObsPlan[item.Key].plan_create_note_time;
                                            }
                                        }
                                        localDb.TPlan.ModifyPlan(item.Value);
                                        CState.appData.listBingObsPlan[item.Key] = item.Value;
                                    }
                                }
                            }
                            else
                            {
                                // The plan has a database row but is not in the map: the row takes
                                // the server copy, and the plan joins the map only when it is not
                                // deleted.
                                if (localDb.TPlan.IsExistData(item.Key))
                                {
                                    localDb.TPlan.ModifyPlan(item.Value);
                                    if (item.Value.state != stateDelete)
                                    {
                                        CState.appData.listBingObsPlan.Add(item.Key, item.Value);
                                    }
                                }
                                else
                                {
                                    // Plans unknown locally are created only when they are not
                                    // deleted.
                                    if (item.Value.state != stateDelete)
                                    {
                                        localDb.TPlan.CreatePlan(item.Value);
                                        if (!CState.appData.listBingObsPlan.ContainsKey(item.Key))
                                        {
                                            CState.appData.listBingObsPlan.Add(item.Key, item.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Tasks are rebuilt after the merge and before the views refresh, and only
                    // when the server list was fetched.
                    CState.appData.appPlanData.CreatePlanTask();
                    Application.Current.Dispatcher.Invoke(() => {
                        CState.windowControl.RefreshWinView((int)PluginView.Plan);
                        CState.windowControl.UpdateWinCalenderFilter();
                        CState.windowControl.RefreshPluginScheduleData();
                    });
                }
                //操作同步
                List<ModelPlanLog> operationList;
                localDb.TPlanOperationLog.GetNotSuccessList(out operationList);
                if (operationList.Count > 0)
                {
                    foreach (ModelPlanLog item in operationList)
                    {
                        //获取当前本地便签数据
                        ModelPlan dbItem = localDb.TPlan.GetPlanById(item.plan_id);
                        bool isExist = dbItem != null;
                        // Only codes 0, 1 and 2 are replayed; an entry with any other code stays
                        // in the log.
                        switch (item.operation) //操作类型
                        {
                            //新增
                            case 0:
                                ModelPlan createItem = isExist ? dbItem : item;
                                JObject createResult = apiV5.ApiPlan.CreatePlan(createItem);
                                if (createResult != null)
                                {
                                    localDb.TPlanOperationLog.DeletePendingLog(item.plan_id);
                                    localDb.TPlan.UpdateTimeFromServer(item.plan_id, createResult["server_time"].ToString(), true);
                                }
                                break;
                            //更新
                            case 1: //更新
                                // An update needs the local row; without it the entry is kept for
                                // a later sync.
                                if (isExist)
                                {
                                    //更新到服务器
                                    JObject updateResult = apiV5.ApiPlan.UpdatePlan(dbItem);
                                    if (updateResult != null)
                                    {
                                        //更新成功后，删除待操作记录，更新数据
                                        localDb.TPlanOperationLog.DeletePendingLog(item.plan_id);
                                        localDb.TPlan.UpdateTimeFromServer(item.plan_id, updateResult["server_time"].ToString(), false);
                                    }
                                }
                                break;
                            //删除
                            case 2:
                                ModelPlan deleteItem = isExist ? dbItem : item;
                                JObject deleteResult = apiV5.ApiPlan.DeletePlan(deleteItem);
                                if (deleteResult != null)
                                {
                                    localDb.TPlanOperationLog.DeletePendingLog(item.plan_id);
                                    localDb.TPlan.UpdateTimeFromServer(item.plan_id, deleteResult["server_time"].ToString(), false);
                                }
                                break;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A successful create clears any pending entry and stores server_time with the create flag
        /// true; a failed one queues code 0 holding this item.
        /// </summary>
        public void CreatePlan(ModelPlan item)
        {
            JObject jObject = apiV5.ApiPlan.CreatePlan(item);
            if (jObject != null)
            {
                localDb.TPlanOperationLog.DeletePendingLog(item.plan_id);
                localDb.TPlan.UpdateTimeFromServer(item.plan_id, jObject["server_time"].ToString(), true);
            }
            else
            {
                localDb.TPlanOperationLog.CreateTPlanOperationLog(item, 0);
            }
        }

        /// <summary>
        /// On failure, a pending create (0) is rewritten as a create carrying the edited plan, so
        /// the later replay sends one create with the latest content; any other pending entry is
        /// replaced by an update (1).
        /// </summary>
        public void UpdatePlan(ModelPlan item)
        {
            JObject jObject = apiV5.ApiPlan.UpdatePlan(item);
            if (jObject != null)
            {
                localDb.TPlanOperationLog.DeletePendingLog(item.plan_id);
                localDb.TPlan.UpdateTimeFromServer(item.plan_id, jObject["server_time"].ToString(), false);
            }
            else
            {
                int? type = localDb.TPlanOperationLog.GetPendingOperationType(item.plan_id);
                if (type != null)
                {
                    localDb.TPlanOperationLog.DeletePendingLog(item.plan_id);
                    if (type == 0)
                    {
                        localDb.TPlanOperationLog.CreateTPlanOperationLog(item, 0);
                        return;
                    }
                }
                localDb.TPlanOperationLog.CreateTPlanOperationLog(item, 1);
            }
        }

        /// <summary>
        /// On failure, a plan still pending creation is only removed from the log, since the server
        /// never received it; otherwise any pending entry is replaced by a delete (2).
        /// </summary>
        public void DeletePlan(ModelPlan item)
        {
            JObject jObject = apiV5.ApiPlan.DeletePlan(item);
            if (jObject != null)
            {
                localDb.TPlanOperationLog.DeletePendingLog(item.plan_id);
                localDb.TPlan.UpdateTimeFromServer(item.plan_id, jObject["server_time"].ToString(), false);
            }
            else
            {
                int? type = localDb.TPlanOperationLog.GetPendingOperationType(item.plan_id);
                if (type == 0)
                {
                    localDb.TPlanOperationLog.DeletePendingLog(item.plan_id);
                }
                else
                {
                    if (type != null)
                    {
                        localDb.TPlanOperationLog.DeletePendingLog(item.plan_id);
                    }
                    localDb.TPlanOperationLog.CreateTPlanOperationLog(item, 2);
                }
            }
        }
    }
}
