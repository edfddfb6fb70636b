/*
 * Keeps tags in step between the server API, the local database and the in-memory dictionary
 * CState.appData.listBingObsTag, and queues changes that fail to reach the server in a tag
 * operation log. CreateTag, UpdateTag and DeleteTag try the server first and on failure write or
 * rewrite a pending entry, using 0 for create, 1 for update and 2 for delete. SyncTagData applies
 * server tags except those with pending entries, then replays the pending entries and drops each
 * one the server accepts. SyncAllTagData is a full pull that writes live tags and reloads memory.
 * UI refreshes run through the WPF dispatcher.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO.Packaging;
using System.Linq;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using static LorroRix.Common.CEnum;

namespace LorroRix.Async
{
    public class AsyncTag
    {
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDb = new LocalDb();

        /// <summary>
        /// Full pull of all tags into the local database, then memory is rebuilt from that
        /// database. A null list returns before any write, and any exception is swallowed, so a
        /// failure part way leaves only the rows written so far.
        /// </summary>
        public void SyncAllTagData()
        {
            try
            {
                apiV5.ApiTag.GetAllTag(out Dictionary<string, ModelTag> list);
                if (list == null)
                {
                    return;
                }
                // State 2 is treated as destroyed; those tags are never written on a full pull.
                int state_destory = 2;
                foreach (var item in list)
                {
                    if (item.Value.state != state_destory)
                    {
                        localDb.TTag.CreateTag(item.Value);
                    }
                }
                CState.appData.appTagData.LoadLocalData(CState.appData.listBingObsTag);
                // Invoke blocks until the memo and archive views have been refreshed on the WPF UI
                // thread.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    CState.windowControl.RefreshWinView(WinViewType.WinTag);
                    CState.windowControl.RefreshPluginMemoData();
                    // 标签归档列表刷新
                    CState.windowControl.RefreshPluginArchiveData();
                });
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Two-phase sync: apply the server list, then push queued local operations. Phase two
        /// still runs when the server list is null, and an exception ends the pass silently with
        /// the remaining log entries kept.
        /// </summary>
        public void SyncTagData()
        {
            try
            {
                // Tags with an unsent local operation are skipped when applying the server list,
                // so a pending local change is not overwritten before it is pushed.
                localDb.TTagOperationLog.GetNotSuccessIdList(out var listNotSuccessId);
                apiV5.ApiTag.GetAllTag(out Dictionary<string, ModelTag> list);
                if (list != null)
                {
                    int state_destory = 2;
                    foreach (var item in list)
                    {
                        if (!listNotSuccessId.Contains(item.Key))
                        {
                            if (CState.appData.listBingObsTag.ContainsKey(item.Key))
                            {
                                // A tag in memory is removed from the database and memory when the
                                // server marks it destroyed and memory does not already hold it as
                                // destroyed.
                                if (item.Value.state == state_destory)
                                {
                                    if (CState.appData.listBingObsTag[item.Key].state != state_destory)
                                    {
                                        localDb.TTag.DeleteTag(item.Value, false);
                                        CState.appData.listBingObsTag.Remove(item.Key);
                                    }
                                }
                                else
                                {
                                    // Any other state rewrites the tag only when modify_timeEx
                                    // differs.
                                    if (CState.appData.listBingObsTag[item.Key].modify_timeEx != item.Value.modify_timeEx)
                                    {
                                        localDb.TTag.ModifyTag(item.Value);
                                        CState.appData.listBingObsTag[item.Key] = item.Value;
                                    }
                                }
                            }
                            else
                            {
                                // Present in the database but not in memory: the row takes the
                                // server copy whatever its state; only a live tag joins memory.
                                if (localDb.TTag.IsExistData(item.Key))
                                {
                                    localDb.TTag.ModifyTag(item.Value);
                                    if (item.Value.state != state_destory)
                                    {
                                        CState.appData.listBingObsTag.Add(item.Key, item.Value);
                                    }
                                }
                                else
                                {
                                    if (item.Value.state != state_destory)
                                    {
                                        localDb.TTag.CreateTag(item.Value);
                                        if (!CState.appData.listBingObsPlan.ContainsKey(item.Key))
                                        {
                                            CState.appData.listBingObsTag.Add(item.Key, item.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        CState.windowControl.RefreshWinView(WinViewType.WinTag);
                        CState.windowControl.RefreshPluginMemoData();
                    });
                }

                // Replays each unsent tag operation. Success deletes its log entry and stores
                // server_time; failure keeps it for the next call.
                localDb.TTagOperationLog.GetNotSuccessList(out List<ModelTagLog> listNotSuccess);
                if (listNotSuccess.Count > 0)
                {
                    foreach (ModelTagLog item in listNotSuccess)
                    {
                        bool isExistsLocalData = localDb.TTag.GetTagById(item.tag_id, out ModelTag itemLocal);
                        switch (item.operation)
                        {
                            case 0:
                                // The local row is preferred as payload so the newest fields are
                                // sent; the log entry is the fallback.
                                ModelTag itemCreate = isExistsLocalData ? itemLocal : item;
                                JObject jsonInsert = apiV5.ApiTag.CreateTag(itemCreate);
                                if (jsonInsert != null)
                                {
                                    localDb.TTagOperationLog.DeletePendingLog(item.tag_id);
                                    localDb.TTag.UpdateTimeFromServer(item.tag_id, jsonInsert["server_time"].ToString(), true);
                                }
                                break;
                            case 1:
                                // Without a local row a queued update is not sent and its entry
                                // stays.
                                if (isExistsLocalData)
                                {
                                    JObject jsonUpdate = apiV5.ApiTag.UpdateTag(itemLocal);
                                    if (jsonUpdate != null)
                                    {
                                        localDb.TTagOperationLog.DeletePendingLog(item.tag_id);
                                        localDb.TTag.UpdateTimeFromServer(item.tag_id, jsonUpdate["server_time"].ToString(), false);
                                    }
                                }
                                break;
                            case 2:
                                ModelTag itemDelete = isExistsLocalData ? itemLocal : item;
                                JObject jsonDelete = apiV5.ApiTag.DeleteTag(itemDelete);
                                if (jsonDelete != null)
                                {
                                    localDb.TTagOperationLog.DeletePendingLog(item.tag_id);
                                    localDb.TTag.UpdateTimeFromServer(item.tag_id, jsonDelete["server_time"].ToString(), false);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Creates the tag on the server, passing true to UpdateTimeFromServer as the create paths
        /// do. On a null response a create (0) is queued.
        /// </summary>
        public void CreateTag(ModelTag item)
        {
            JObject json = apiV5.ApiTag.CreateTag(item);
            if (json != null)
            {
                localDb.TTagOperationLog.DeletePendingLog(item.tag_id);
                localDb.TTag.UpdateTimeFromServer(item.tag_id, json["server_time"].ToString(), true);
            }
            else
            {
                localDb.TTagOperationLog.CreateTTagOperationLog(item, 0, 0);
            }
        }

        public void UpdateTag(ModelTag item)
        {
            JObject json = apiV5.ApiTag.UpdateTag(item);
            if (json != null)
            {
                localDb.TTagOperationLog.DeletePendingLog(item.tag_id);
                localDb.TTag.UpdateTimeFromServer(item.tag_id, json["server_time"].ToString(), false);
            }
            else
            {
                // A pending create stays a create carrying the newer tag, because the server has
                // never seen it; any other pending entry becomes an update (1).
                int? operationType = localDb.TTagOperationLog.GetPendingOperationType(item.tag_id);
                if (operationType != null)
                {
                    localDb.TTagOperationLog.DeletePendingLog(item.tag_id);
                    if (operationType == 0)
                    {
                        localDb.TTagOperationLog.CreateTTagOperationLog(item, 0, 0);
                        return;
                    }
                }
                localDb.TTagOperationLog.CreateTTagOperationLog(item, 1, 0);
            }
        }

        public void DeleteTag(ModelTag item)
        {
            JObject json = apiV5.ApiTag.DeleteTag(item);
            if (json != null)
            {
                localDb.TTagOperationLog.DeletePendingLog(item.tag_id);
                localDb.TTag.UpdateTimeFromServer(item.tag_id, json["server_time"].ToString(), false);
            }
            else
            {
                // If the tag was only ever queued for creation, removing that entry cancels it
                // with no server call. Otherwise any pending entry is replaced by a delete (2).
                int? operationType = localDb.TTagOperationLog.GetPendingOperationType(item.tag_id);
                if (operationType == 0)
                {
                    localDb.TTagOperationLog.DeletePendingLog(item.tag_id);
                    return;
                }
                if (operationType != null)
                {
                    localDb.TTagOperationLog.DeletePendingLog(item.tag_id);
                }
                localDb.TTagOperationLog.CreateTTagOperationLog(item, 2, 0);
            }
        }
    }
}
