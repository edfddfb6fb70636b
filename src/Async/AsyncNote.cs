/*
 * Keeps notes, identified by board_id, in step between the server, the local database and
 * CState.appData.listBingObsNote. The create, update and delete calls go to the server first. On
 * success they clear the pending log entry and store server_time; on failure they queue an
 * operation log entry (0, 1 or 2) merged with any entry already pending. SyncNoteData merges the
 * server list while skipping ids with pending entries, refreshes the notice view and note list on
 * the UI thread, then replays the pending entries; SyncAllNoteData downloads the non-deleted notes
 * and reloads the map. Exceptions in the two sync methods are caught and dropped without logging.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;

namespace LorroRix.Async
{
    public class AsyncNote
    {
        /// <summary>
        /// Created per instance together with localDb; every method reaches the server through
        /// apiV5 and the database through localDb.
        /// </summary>
        ApiV5 apiV5 = new ApiV5();
        LocalDb localDb = new LocalDb();
        /// <summary>
        /// 同步全部普通便签数据
        /// </summary>
        public void SyncAllNoteData()
        {
            // Any exception ends the method with nothing logged.
            try
            {
                Dictionary<string, ModelNote> boardItem;
                apiV5.ApiNote.GetAllNote(out boardItem);
                // A null server result leaves the database and the views untouched.
                if (boardItem == null) return;
                int stateDelete = 2;
                foreach (var item in boardItem)
                {
                    // Notes in state 2 are not written to the database, so a full download never
                    // stores deleted notes.
                    if (item.Value.state != stateDelete)
                    {
                        localDb.TNote.CreateNote(item.Value);
                    }
                }
                // The map is reloaded from the database before the views refresh, so they show the
                // downloaded notes.
                CState.appData.appNoteData.LoadLocalData(CState.appData.listBingObsNote);
                // The refresh needs a running WPF Application; by this point the data has already
                // been stored and reloaded.
                Application.Current.Dispatcher.Invoke(() => {
                    CState.windowControl.RefreshWinView((int)PluginView.Notice);
                    CState.windowControl.RefreshPluginNoteList();
                });
            }
            catch
            {

            }
        }

        public void SyncNoteData()
        {
            try
            {
                //获取未成功操作UUID
                List<string> idList;
                // Ids with unsent operations are collected before the pull so their server copies
                // are skipped and cannot overwrite local changes still waiting to be sent.
                localDb.TNoteOperationLog.GetNotSuccessIdList(out idList);
                Dictionary<string, ModelNote> items;
                apiV5.ApiNote.GetAllNote(out items);
                if (items != null)
                {
                    int stateDelete = 2;
                    foreach (var item in items)
                    {
                        if (!idList.Contains(item.Key))
                        {
                            if (CState.appData.listBingObsNote.ContainsKey(item.Key))
                            {
                                // A server deletion removes the note locally only when the map
                                // copy is not already in state 2.
                                if (item.Value.state == stateDelete)
                                {
                                    if (CState.appData.listBingObsNote[item.Key].state != stateDelete)
                                    {
                                        localDb.TNote.DeleteNote(item.Value, false);
                                        CState.appData.listBingObsNote.Remove(item.Key);
                                    }
                                }
                                else
                                {
                                    // Any change in modify_timeEx, in either direction, makes the
                                    // server copy replace the database row and the map entry.
                                    if (CState.appData.listBingObsNote[item.Key].modify_timeEx != item.Value.modify_timeEx)
                                    {
                                        localDb.TNote.ModifyNote(item.Value);
                                        CState.appData.listBingObsNote[item.Key] = item.Value;
                                    }
                                }
                            }
                            else
                            {
                                // The note has a database row but is not in the map: the row takes
                                // the server copy, and the note joins the map only when it is not
                                // deleted.
                                if (localDb.TNote.IsExistData(item.Key))
                                {
                                    localDb.TNote.ModifyNote(item.Value);
                                    if (item.Value.state != stateDelete)
                                    {
                                        CState.appData.listBingObsNote.Add(item.Key, item.Value);
                                    }
                                }
                                else
                                {
                                    // Notes unknown locally are created only when they are not
                                    // deleted; deleted ones are ignored.
                                    if (item.Value.state != stateDelete)
                                    {
                                        localDb.TNote.CreateNote(item.Value);
                                        if (!CState.appData.listBingObsNote.ContainsKey(item.Key))
                                        {
                                            CState.appData.listBingObsNote.Add(item.Key, item.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Runs only when the server list was fetched; a null list goes straight to
                    // replaying pending entries.
                    Application.Current.Dispatcher.Invoke(() => {
                        CState.windowControl.RefreshWinView((int)PluginView.Notice);
                        CState.windowControl.RefreshPluginNoteList();
                    });
                }
                //操作同步
                List<ModelNoteLog> operationList;
                localDb.TNoteOperationLog.GetNotSuccessList(out operationList);
                if (operationList.Count > 0)
                {
                    foreach (ModelNoteLog item in operationList)
                    {
                        //获取当前本地便签数据
                        ModelNote dbItem;
                        // The current database row is preferred over the snapshot in the log, so
                        // the latest local content is sent; without a row, the log entry itself is
                        // the payload.
                        bool isExist = localDb.TNote.GetNoteById(item.board_id, out dbItem);
                        // Only codes 0, 1 and 2 are replayed here; an entry with any other code
                        // stays in the log.
                        switch (item.operation) //操作类型
                        {
                            //新增
                            case 0:
                                ModelNote createItem = isExist ? dbItem : item;
                                JObject createResult = apiV5.ApiNote.CreateNote(createItem);
                                if (createResult != null)
                                {
                                    localDb.TNoteOperationLog.DeletePendingLog(item.board_id);
                                    localDb.TNote.UpdateTimeFromServer(item.board_id, createResult["server_time"].ToString(), true);
                                }
                                break;
                            //更新
                            case 1:
                                // An update without a local row is not sent and stays queued for
                                // the next sync.
                                if (isExist)
                                {
                                    JObject updateResult = apiV5.ApiNote.UpdateNote(dbItem);
                                    if (updateResult != null)
                                    {
                                        localDb.TNoteOperationLog.DeletePendingLog(item.board_id);
                                        localDb.TNote.UpdateTimeFromServer(item.board_id, updateResult["server_time"].ToString(), false);
                                    }
                                }
                                break;
                            //删除
                            case 2:
                                ModelNote deleteItem = isExist ? dbItem : item;
                                JObject deleteResult = apiV5.ApiNote.DeleteNote(deleteItem);
                                if (deleteResult != null)
                                {
                                    localDb.TNoteOperationLog.DeletePendingLog(item.board_id);
                                    localDb.TNote.UpdateTimeFromServer(item.board_id, deleteResult["server_time"].ToString(), false);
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
        public void CreateBoard(ModelNote item)
        {
            JObject jObject = apiV5.ApiNote.CreateNote(item);
            if (jObject != null)
            {
                localDb.TNoteOperationLog.DeletePendingLog(item.board_id);
                localDb.TNote.UpdateTimeFromServer(item.board_id, jObject["server_time"].ToString(), true);
            }
            else
            {
                localDb.TNoteOperationLog.CreateTNoteOperationLog(item, 0);
            }
        }

        /// <summary>
        /// On failure, a pending create (0) is rewritten as a create with the edited item, so the
        /// later replay sends one create with the latest content. Any other pending entry is
        /// replaced by an update (1). Example: a failed create and then a failed edit leave code 0
        /// carrying the edited content.
        /// </summary>
        public void UpdateBoard(ModelNote item)
        {
            JObject jObject = apiV5.ApiNote.UpdateNote(item);
            if (jObject != null)
            {
                localDb.TNoteOperationLog.DeletePendingLog(item.board_id);
                localDb.TNote.UpdateTimeFromServer(item.board_id, jObject["server_time"].ToString(), false);
            }
            else
            {
                // GetPendingOperationType returns null when nothing is pending, and the edit is
                // then queued as code 1.
                int? type = localDb.TNoteOperationLog.GetPendingOperationType(item.board_id);
                if (type != null)
                {
                    localDb.TNoteOperationLog.DeletePendingLog(item.board_id);
                    if (type == 0)
                    {
                        localDb.TNoteOperationLog.CreateTNoteOperationLog(item, 0);
                        return;
                    }
                }
                localDb.TNoteOperationLog.CreateTNoteOperationLog(item, 1);
            }
        }

        /// <summary>
        /// On failure, a note still pending creation is removed from the log with nothing queued,
        /// because the server never received it. Otherwise any pending entry is replaced by a
        /// delete (2). Example: a pending update followed by a failed delete leaves code 2.
        /// </summary>
        public void DeleteBoard(ModelNote item)
        {
            JObject jObject = apiV5.ApiNote.DeleteNote(item);
            if (jObject != null)
            {
                localDb.TNoteOperationLog.DeletePendingLog(item.board_id);
                localDb.TNote.UpdateTimeFromServer(item.board_id, jObject["server_time"].ToString(), false);
            }
            else
            {
                int? type = localDb.TNoteOperationLog.GetPendingOperationType(item.board_id);
                if (type == 0)
                {
                    localDb.TNoteOperationLog.DeletePendingLog(item.board_id);
                }
                else
                {
                    if (type != null)
                    {
                        localDb.TNoteOperationLog.DeletePendingLog(item.board_id);
                    }
                    localDb.TNoteOperationLog.CreateTNoteOperationLog(item, 2);
                }
            }
        }
    }
}
