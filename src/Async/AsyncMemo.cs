/*
 * Keeps memos in step between the server, the local database and the in-memory map
 * CState.appData.listBingObsMemo, and queues changes that fail to send. Each single-memo action
 * (create, update, delete, stick, unstick, done, recover) calls the server first. On success it
 * clears any pending log entry for that memo and stores the returned server_time. On failure it
 * writes an operation log entry with code 0, 1, 2, 3, 4, 6 or 7, merged with any entry already
 * pending. SyncMemoData pulls the full server list and merges it while skipping memos that still
 * have pending entries, refreshes the memo and archive views on the UI thread, then replays the
 * pending entries; SyncAllMemoData is a plain full download followed by a reload.
 */
using Lierda.WPFHelper;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Web;
using System.Windows;
using System.Windows.Ink;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.View;

namespace LorroRix.Async
{
    public class AsyncMemo
    {
        /// <summary>
        /// Created per instance together with localDb; every method reaches the server through
        /// apiV5 and the database through localDb.
        /// </summary>
        ApiV5 apiV5 = new ApiV5();
        LocalDb localDb = new LocalDb();


        /// <summary>
        /// 同步全部便签数据
        /// </summary>
        public void SyncAllMemoData()
        {
            // An exception from the server call, the database or the view refresh ends the method
            // and is written to the log under this method's name.
            try
            {
                Dictionary<string, ModelMemo> items;
                // GetAllMemo returns the server memos keyed by id through the out parameter; a
                // null result stops the method before any local data is touched.
                apiV5.ApiMemo.GetAllMemo(out items);
                if (items == null) return;
                foreach (var item in items)
                {
                    // Every server memo is passed to CreateMemo, including ones in the deleted
                    // state; the in-memory map is rebuilt only after the loop.
                    localDb.TMemo.CreateMemo(item.Value);
                }
                // Reloads listBingObsMemo from the database so that the views refreshed next show
                // the downloaded rows.
                CState.appData.appMemoData.LoadLocalData(CState.appData.listBingObsMemo);
                // Without a running WPF Application there is no dispatcher, so the refresh is
                // skipped while the stored data is kept.
                if(Application.Current != null)
                {
                    // Dispatcher.Invoke blocks until both refreshes have run on the UI thread,
                    // because this method may be running on another thread.
                    Application.Current.Dispatcher.Invoke(() => {
                        CState.windowControl.RefreshPluginMemoData();
                        CState.windowControl.RefreshPluginArchiveData();
                    });
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("AsyncMemo.SyncAllMemoData", ex);
            }
        }
        /// <summary>
        /// 同步便签数据
        /// 先完成待操作同步之后再获取服务器最新数据
        /// </summary>
        public void SyncMemoData()
        {
            // The pull phase runs before the push phase, so an exception during the pull ends the
            // method before any pending operation is replayed.
            try
            {
                //获取未成功操作UUID
                List<string> idList;
                // Ids with unsent local operations; their server copies are skipped below so that
                // a server version cannot overwrite a local change that has not reached the server
                // yet.
                localDb.TMemoOperationLog.GetNotSuccessIdList(out idList);
                Dictionary<string, ModelMemo> items;
                apiV5.ApiMemo.GetAllMemo(out items);
                if (items != null)
                {
                    // State 2 is the deleted state, compared in both the server copy and the map
                    // copy.
                    int stateDelete = 2;
                    foreach (var item in items)
                    {
                        if (!idList.Contains(item.Key))
                        {
                            if (CState.appData.listBingObsMemo.ContainsKey(item.Key))
                            {
                                // When the server reports the memo deleted, the local copy is
                                // deleted (second argument false) and removed from the map, but
                                // only if the map copy is not already in state 2.
                                if (item.Value.state == stateDelete)
                                {
                                    if (CState.appData.listBingObsMemo[item.Key].state != stateDelete)
                                    {
                                        localDb.TMemo.DeleteMemo(item.Value, false);
                                        CState.appData.listBingObsMemo.Remove(item.Key);
                                    }
                                }
                                else
                                {
                                    // Only modify_timeEx is compared: any difference, earlier or
                                    // later, makes the server copy replace both the database row
                                    // and the map entry, while equal values leave the local copy
                                    // untouched.
                                    if (CState.appData.listBingObsMemo[item.Key].modify_timeEx != item.Value.modify_timeEx)
                                    {
                                        localDb.TMemo.ModifyMemo(item.Value);
                                        CState.appData.listBingObsMemo[item.Key] = item.Value;
                                    }
                                }
                            }
                            else
                            {
                                // The memo is not in the map but has a database row: the row takes
                                // the server copy, and the memo joins the map only when the server
                                // state is not 2.
                                if (localDb.TMemo.IsExistData(item.Key))
                                {
                                    localDb.TMemo.ModifyMemo(item.Value);
                                    if (item.Value.state != stateDelete)
                                    {
                                        CState.appData.listBingObsMemo.Add(item.Key, item.Value);
                                    }
                                }
                                else
                                {
                                    // A memo unknown locally is stored only when it is not
                                    // deleted; a server memo in state 2 that exists nowhere
                                    // locally is ignored.
                                    if (item.Value.state != stateDelete)
                                    {
                                        localDb.TMemo.CreateMemo(item.Value);
                                        // Dictionary.Add throws on a duplicate key, so the add is
                                        // guarded.
                                        if (!CState.appData.listBingObsMemo.ContainsKey(item.Key))
                                        {
                                            CState.appData.listBingObsMemo.Add(item.Key, item.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // This refresh runs only when the server list was fetched; a null list skips
                    // straight to the push phase.
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.Invoke(() => {
                            CState.windowControl.RefreshPluginMemoData();
                            CState.windowControl.RefreshPluginArchiveData();
                        });
                    }
                }
                //操作同步
                List<ModelMemoLog> operationList;
                // Pending entries are read fresh, and each one replayed successfully is deleted
                // from the log so that it is not sent again on the next sync.
                localDb.TMemoOperationLog.GetNotSuccessList(out operationList);
                if (operationList.Count > 0)
                {
                    foreach (ModelMemoLog item in operationList)
                    {
                        //获取当前本地便签数据
                        ModelMemo dbItem;
                        // The current database row is preferred over the snapshot in the log
                        // entry, so the server receives the latest local content; when no row
                        // exists, the log entry itself is sent.
                        bool isExist = localDb.TMemo.GetMemoById(item.memo_id, out dbItem);
                        // Operation codes are 0 create, 1 update, 2 delete, 3 stick, 4 unstick, 6
                        // done and 7 recover; an entry with any other code matches no case and
                        // stays in the log.
                        switch (item.operation) //操作类型
                        {
                            //新增
                            case 0:
                                ModelMemo createItem = isExist ? dbItem : item;
                                JObject createResult = apiV5.ApiMemo.CreateMemo(createItem);
                                if (createResult != null)
                                {
                                    //新增成功后，删除待操作记录，更新数据
                                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                                    // The server_time from the response becomes the memo's stored
                                    // time; the third argument is true only after a create.
                                    localDb.TMemo.UpdateTimeFromServer(item.memo_id, createResult["server_time"].ToString(),true);
                                }
                                break;
                            //更新
                            case 1: //更新
                                // An update is sent only when a local row exists; otherwise its
                                // log entry stays and is tried again on every later sync.
                                if (isExist)
                                {
                                    //更新到服务器
                                    JObject updateResult = apiV5.ApiMemo.UpdateMemo(dbItem);
                                    if (updateResult != null)
                                    {
                                        //更新成功后，删除待操作记录，更新数据
                                        localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                                        localDb.TMemo.UpdateTimeFromServer(item.memo_id, updateResult["server_time"].ToString(), false);
                                    }
                                }
                                break;
                            //删除
                            case 2:
                                ModelMemo deleteItem = isExist ? dbItem : item;
                                JObject deleteResult = apiV5.ApiMemo.DeleteMemo(deleteItem);
                                if(deleteResult != null)
                                {
                                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                                    localDb.TMemo.UpdateTimeFromServer(item.memo_id, deleteResult["server_time"].ToString(),false);
                                }
                                break;
                            //置顶
                            case 3:
                                ModelMemo stickItem = isExist ? dbItem : item;
                                JObject stickResult = apiV5.ApiMemo.StickMemo(stickItem);
                                if(stickResult != null)
                                {
                                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                                    // A stick stores its server time through
                                    // UpdateStickTimeFromServer instead of the general time
                                    // update.
                                    localDb.TMemo.UpdateStickTimeFromServer(item.memo_id, stickResult["server_time"].ToString());
                                }
                                break;
                            //解除置顶
                            case 4:
                                ModelMemo unStickItem = isExist ? dbItem : item;
                                JObject unStickResult = apiV5.ApiMemo.UnStickMemo(unStickItem);
                                if(unStickResult != null)
                                {
                                    // During replay, unstick and recover clear the log entry but
                                    // store no server time, whereas their single-call methods do
                                    // call UpdateTimeFromServer.
                                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                                }
                                break;
                            //做完
                            case 6:
                                ModelMemo doneItem = isExist ? dbItem : item;
                                JObject doneResult = apiV5.ApiMemo.DoneMemo(doneItem);
                                if(doneResult != null)
                                {
                                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                                    // A done operation stores its server time through
                                    // UpdateDoneTimeFromServer.
                                    localDb.TMemo.UpdateDoneTimeFromServer(item.memo_id, doneResult["server_time"].ToString());
                                }
                                break;
                            //恢复
                            case 7:
                                ModelMemo recoverItem = isExist ? dbItem : item;
                                JObject recoverResult = apiV5.ApiMemo.RecoverMemo(recoverItem);
                                if(recoverResult != null)
                                {
                                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                                }
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("AsyncMemo.SyncMemoData", ex);
            }
        }

        /// <summary>
        /// 创建便签
        /// 当网络请求失败，则创建待操作记录
        /// 新创建便签未同步成功，进行编辑操作：
        /// 如果操作为0，继续叠加操作；
        /// 否则创建新增操作记录，覆盖旧操作记录。
        /// </summary>
        /// <param name="item"></param>
        public void CreateMemo(ModelMemo item)
        {
            // On success, any earlier pending entry for this id is cleared; on a null response, a
            // create entry (code 0) holding this item is queued.
            JObject jObject = apiV5.ApiMemo.CreateMemo(item);
            if (jObject != null)
            {
                localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                localDb.TMemo.UpdateTimeFromServer(item.memo_id, jObject["server_time"].ToString(), true);
            }
            else
            {
                localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 0);
            }
        }

        /// <summary>
        /// Sends an edit at once and merges it into the pending log on failure. A pending create
        /// (0) stays a create, rewritten with the edited item, because the server has not yet
        /// received the memo; any other pending code is replaced by an update (1). Example: a
        /// failed create leaves code 0, and a failed edit then rewrites it as code 0 with the new
        /// content; a failed stick (3) followed by a failed edit leaves code 1.
        /// </summary>
        public void UpdateMemo(ModelMemo item)
        {
            JObject jObject = apiV5.ApiMemo.UpdateMemo(item);
            if(jObject != null)
            {
                localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                localDb.TMemo.UpdateTimeFromServer(item.memo_id, jObject["server_time"].ToString(), false);
            }
            else
            {
                // GetPendingOperationType returns null when no entry is pending for this id, and
                // the update is then queued as code 1.
                int? type = localDb.TMemoOperationLog.GetPendingOperationType(item.memo_id);
                if (type != null)
                {
                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                    if (type == 0)
                    {
                        localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 0);
                        return;
                    }
                }
                localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 1);
            }
        }

        /// <summary>
        /// On failure, a memo whose pending entry is still its create (0) is only removed from the
        /// log, since the server never received it and has nothing to delete. Otherwise any pending
        /// entry is replaced by a delete (2). Example: a pending update (1) followed by a failed
        /// delete leaves code 2.
        /// </summary>
        public void DeleteMemo(ModelMemo item)
        {
            JObject jObject = apiV5.ApiMemo.DeleteMemo(item);
            if(jObject != null)
            {
                localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                localDb.TMemo.UpdateTimeFromServer(item.memo_id, jObject["server_time"].ToString(), false);
            }
            else
            {
                int? type = localDb.TMemoOperationLog.GetPendingOperationType(item.memo_id);
                if (type == 0)
                {
                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                }
                else
                {
                    if(type != null)
                    {
                        localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                    }
                    localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 2);
                }
            }
        }

        /// <summary>
        /// Uses the same merge as UpdateMemo with code 3: a pending create absorbs the stick as a
        /// re-queued create carrying the current item, and any other pending entry is replaced by
        /// code 3.
        /// </summary>
        public void StickMemo(ModelMemo item)
        {
            JObject jObject = apiV5.ApiMemo.StickMemo(item);
            if(jObject != null)
            {
                localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                // A successful stick stores its time through UpdateStickTimeFromServer.
                localDb.TMemo.UpdateStickTimeFromServer(item.memo_id, jObject["server_time"].ToString());
            }
            else
            {
                int? type = localDb.TMemoOperationLog.GetPendingOperationType(item.memo_id);
                if (type != null)
                {
                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                    if (type == 0)
                    {
                        localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 0);
                        return;
                    }
                }
                localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 3);
            }
        }

        /// <summary>
        /// Uses the same merge with code 4; on success the server time is stored through the
        /// general UpdateTimeFromServer with the flag false.
        /// </summary>
        public void UnStickMemo(ModelMemo item)
        {
            JObject jObject = apiV5.ApiMemo.UnStickMemo(item);
            if(jObject != null)
            {
                localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                localDb.TMemo.UpdateTimeFromServer(item.memo_id, jObject["server_time"].ToString(),false);
            }
            else
            {
                int? type = localDb.TMemoOperationLog.GetPendingOperationType(item.memo_id);
                if (type != null)
                {
                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                    if (type == 0)
                    {
                        localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 0);
                        return;
                    }
                }
                localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 4);
            }
        }

        /// <summary>
        /// 做完
        /// 更新同步状态和时间
        /// </summary>
        /// <param name="item"></param>
        public void DoneMemo(ModelMemo item)
        {
            // A pending create absorbs a failed done as a create carrying the current item; any
            // other pending entry is replaced by code 6, and on success the time goes through
            // UpdateDoneTimeFromServer.
            JObject jObject = apiV5.ApiMemo.DoneMemo(item);
            if(jObject != null)
            {
                localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                localDb.TMemo.UpdateDoneTimeFromServer(item.memo_id, jObject["server_time"].ToString());
            }
            else
            {
                int? type = localDb.TMemoOperationLog.GetPendingOperationType(item.memo_id);
                if (type != null)
                {
                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                    if (type == 0)
                    {
                        localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 0);
                        return;
                    }
                }
                localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 6);
            }
        }

        /// <summary>
        /// Uses the same merge with code 7: on failure a pending create is kept as a create with
        /// the current item, and any other pending entry becomes a recover.
        /// </summary>
        public void RecoverMemo(ModelMemo item)
        {
            JObject jObject = apiV5.ApiMemo.RecoverMemo(item);
            if(jObject != null)
            {
                localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                localDb.TMemo.UpdateTimeFromServer(item.memo_id, jObject["server_time"].ToString(),false);
            }
            else
            {
                int? type = localDb.TMemoOperationLog.GetPendingOperationType(item.memo_id);
                if (type != null)
                {
                    localDb.TMemoOperationLog.DeletePendingLog(item.memo_id);
                    if (type == 0)
                    {
                        localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 0);
                        return;
                    }
                }
                localDb.TMemoOperationLog.CreateTMemoOperationLog(item, 7);
            }
        }
    }
}
