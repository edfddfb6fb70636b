/*
 * Keeps boards in step between the server API, the local database and the in-memory dictionary
 * CState.appData.listBingObsBoard, and queues changes that fail to reach the server in a board
 * operation log. CreateBoard, UpdateBoard and DeleteBoard try the server first and on failure
 * write or rewrite a pending log entry, using 0 for create, 1 for update and 2 for delete.
 * SyncBoardData applies server boards except those with pending entries, then replays the pending
 * entries and drops each one the server accepts. SyncAllBoardData is a full pull that writes live
 * boards and reloads memory from the database. Every pull then refreshes the UI on the WPF
 * dispatcher.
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
    public class AsyncBoard
    {
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDb = new LocalDb();

        /// <summary>
        /// Full pull: writes every board the server returns into the local database, then rebuilds
        /// the in-memory dictionary from that database. A null list ends the call before anything
        /// is written, and any exception is swallowed, so a failure part way leaves only the rows
        /// written so far.
        /// </summary>
        public void SyncAllBoardData()
        {
            try
            {
                apiV5.ApiBoard.GetAllBoard(out Dictionary<string, ModelBoard> list);
                if (list == null)
                {
                    return;
                }
                // State 2 is the value this file treats as destroyed; such boards are never
                // written on a full pull.
                int state_destory = 2;
                foreach (var item in list)
                {
                    if (item.Value.state != state_destory)
                    {
                        localDb.TBoard.CreateBoard(item.Value);
                    }
                }
                CState.appData.appBoardData.LoadLocalData(CState.appData.listBingObsBoard);
                // Invoke runs the view refresh on the WPF UI thread and blocks this call until it
                // has finished.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    CState.windowControl.RefreshWinView(WinViewType.WinBoard);
                    CState.windowControl.RefreshPluginTodoList();
                });
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Two-phase sync. Phase one applies the server list to the database and memory; phase two
        /// pushes queued local operations. Phase two runs even when the server list is null. An
        /// exception anywhere abandons the rest of the pass silently, and unsent log entries stay
        /// for the next call.
        /// </summary>
        public void SyncBoardData()
        {
            try
            {
                // Ids with a pending local operation are read before the pull so their server
                // copies are skipped below; otherwise an unsent local edit could be overwritten
                // before phase two sends it.
                localDb.TBoardOperationLog.GetNotSuccessIdList(out var listNotSuccessId);
                apiV5.ApiBoard.GetAllBoard(out Dictionary<string, ModelBoard> list);
                if (list != null)
                {
                    int state_destory = 2;
                    foreach (var item in list)
                    {
                        if (!listNotSuccessId.Contains(item.Key))
                        {
                            if (CState.appData.listBingObsBoard.ContainsKey(item.Key))
                            {
                                // For a board already in memory, a server state of 2 removes it
                                // from the database and memory unless memory already holds it as
                                // destroyed.
                                if (item.Value.state == state_destory)
                                {
                                    if (CState.appData.listBingObsBoard[item.Key].state != state_destory)
                                    {
                                        localDb.TBoard.DeleteBoard(item.Value, false);
                                        CState.appData.listBingObsBoard.Remove(item.Key);
                                    }
                                }
                                else
                                {
                                    // Only a changed modify_timeEx triggers a write, so an
                                    // unchanged board costs no database work.
                                    if (CState.appData.listBingObsBoard[item.Key].modify_timeEx != item.Value.modify_timeEx)
                                    {
                                        localDb.TBoard.ModifyBoard(item.Value);
                                        CState.appData.listBingObsBoard[item.Key] = item.Value;
                                    }
                                }
                            }
                            else
                            {
                                // Known to the database but not to memory: the row takes the
                                // server copy whatever its state, and only a live board is added
                                // to memory.
                                if (localDb.TBoard.IsExistData(item.Key))
                                {
                                    localDb.TBoard.ModifyBoard(item.Value);
                                    if (item.Value.state != state_destory)
                                    {
                                        CState.appData.listBingObsBoard.Add(item.Key, item.Value);
                                    }
                                }
                                else
                                {
                                    // Unknown everywhere: a destroyed server board is ignored, a
                                    // live one is created and added to memory.
                                    if (item.Value.state != state_destory)
                                    {
                                        localDb.TBoard.CreateBoard(item.Value);
                                        if (!CState.appData.listBingObsBoard.ContainsKey(item.Key))
                                        {
                                            CState.appData.listBingObsBoard.Add(item.Key, item.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        CState.windowControl.RefreshWinView(WinViewType.WinBoard);
                        CState.windowControl.RefreshPluginTodoList();
                    });
                }

                // Phase two replays each unsent operation. Success removes its log entry and
                // stores the returned server_time; failure leaves the entry for the next call.
                localDb.TBoardOperationLog.GetNotSuccessList(out List<ModelBoardLog> listNotSuccess);
                if (listNotSuccess.Count > 0)
                {
                    foreach (ModelBoardLog item in listNotSuccess)
                    {
                        bool isExistsLocalData = localDb.TBoard.GetBoardById(item.board_id, out ModelBoard itemLocal);
                        switch (item.operation)
                        {
                            case 0:

                                // The current local row is sent when it exists, so the server gets
                                // the latest fields; otherwise the log entry itself is the
                                // payload.
                                ModelBoard itemCreate = isExistsLocalData ? itemLocal : item;
                                JObject jsonInsert = apiV5.ApiBoard.CreateBoard(itemCreate);
                                if (jsonInsert != null)
                                {
                                    localDb.TBoardOperationLog.DeletePendingLog(item.board_id);
                                    localDb.TBoard.UpdateTimeFromServer(item.board_id, jsonInsert["server_time"].ToString(), true);
                                }
                                break;
                            case 1:
                                // An update with no local row is not sent, and its log entry stays
                                // in place.
                                if (isExistsLocalData)
                                {
                                    JObject jsonUpdate = apiV5.ApiBoard.UpdateBoard(itemLocal);
                                    if (jsonUpdate != null)
                                    {
                                        localDb.TBoardOperationLog.DeletePendingLog(item.board_id);
                                        localDb.TBoard.UpdateTimeFromServer(item.board_id, jsonUpdate["server_time"].ToString(), false);
                                    }
                                }
                                break;
                            case 2:
                                ModelBoard itemDelete = isExistsLocalData ? itemLocal : item;
                                JObject jsonDelete = apiV5.ApiBoard.DeleteBoard(itemDelete);
                                if (jsonDelete != null)
                                {
                                    localDb.TBoardOperationLog.DeletePendingLog(item.board_id);
                                    localDb.TBoard.UpdateTimeFromServer(item.board_id, jsonDelete["server_time"].ToString(), false);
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
        /// Sends a new board; true is passed to UpdateTimeFromServer only on create paths. When the
        /// server call returns null, a create (0) is queued for SyncBoardData to retry.
        /// </summary>
        public void CreateBoard(ModelBoard item)
        {
            JObject json = apiV5.ApiBoard.CreateBoard(item);
            if (json != null)
            {
                localDb.TBoardOperationLog.DeletePendingLog(item.board_id);
                localDb.TBoard.UpdateTimeFromServer(item.board_id, json["server_time"].ToString(), true);
            }
            else
            {
                localDb.TBoardOperationLog.CreateTBoardOperationLog(item, 0, 0);
            }
        }

        public void UpdateBoard(ModelBoard item)
        {
            JObject json = apiV5.ApiBoard.UpdateBoard(item);
            if (json != null)
            {
                localDb.TBoardOperationLog.DeletePendingLog(item.board_id);
                localDb.TBoard.UpdateTimeFromServer(item.board_id, json["server_time"].ToString(), false);
            }
            else
            {
                // Folds a failed update into any pending entry. Example: a create failed offline
                // and left entry 0; a later offline edit replaces it with a new create carrying
                // the edited board, since the server has never had it. Any other pending type is
                // replaced by an update (1).
                int? operationType = localDb.TBoardOperationLog.GetPendingOperationType(item.board_id);
                if (operationType != null)
                {
                    localDb.TBoardOperationLog.DeletePendingLog(item.board_id);
                    if (operationType == 0)
                    {
                        localDb.TBoardOperationLog.CreateTBoardOperationLog(item, 0, 0);
                        return;
                    }
                }
                localDb.TBoardOperationLog.CreateTBoardOperationLog(item, 1, 0);
            }
        }

        public void DeleteBoard(ModelBoard item)
        {
            JObject json = apiV5.ApiBoard.DeleteBoard(item);
            if (json != null)
            {
                localDb.TBoardOperationLog.DeletePendingLog(item.board_id);
                localDb.TBoard.UpdateTimeFromServer(item.board_id, json["server_time"].ToString(), false);
            }
            else
            {
                // A pending create means the server never received the board, so dropping that
                // entry is enough and no delete is queued. Otherwise any pending entry is replaced
                // by a delete (2).
                int? operationType = localDb.TBoardOperationLog.GetPendingOperationType(item.board_id);
                if (operationType == 0)
                {
                    localDb.TBoardOperationLog.DeletePendingLog(item.board_id);
                    return;
                }
                if (operationType != null)
                {
                    localDb.TBoardOperationLog.DeletePendingLog(item.board_id);
                }
                localDb.TBoardOperationLog.CreateTBoardOperationLog(item, 2, 0);
            }
        }
    }
}
