/*
 * Keeps the board sort order in step across the server, the local database and the shared copy in
 * CState.appData.mBoardSort, then refreshes the board view on the UI thread. The full sync stores
 * the server order as it is. The incremental sync adopts the server order only while no local sort
 * change is still unsent, then resends every unsent change from the operation log. UpdateBoardSort
 * sends one local change and logs it with its outcome. Both sync methods catch and discard every
 * exception.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Async
{
    public class AsyncBoardSord
    {
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDb = new LocalDb();

        public void SyncAllBoardSortData()
        {
            try
            {
                 
                // Only a null sort stops the full sync, before any write or refresh.
                this.apiV5.ApiBoard.QueryBoardSort(out ModelBoardSort server_sort);
               
                if (server_sort == null) {
                    return;
                }
              
                    this.localDb.TBoardSort.CreateBoardSort(server_sort);
               

                // Reads the stored row back into the shared copy that the incremental sync later
                // compares modify times against.
                this.localDb.TBoardSort.GetBoardSort(out CState.appData.mBoardSort);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    CState.windowControl.RefreshWinView((int)CEnum.Menu.myboardview);
                });
            }
            catch
            {

            }
        }

        public void SyncBoardSortData()
        {
            try
            {
                // A failed query ends the sync with no push of pending changes and no refresh.
                bool isSuccess = this.apiV5.ApiBoard.QueryBoardSort(out ModelBoardSort server_sort);
                if (!isSuccess)
                {
                    return;
                }

                // While any logged change is unsent, the local order is kept, so server data
                // cannot overwrite a change that is about to be pushed below.
                if (!this.localDb.TBoardSortOperationLog.HasNotSuccessRecord())
                {
                    if (server_sort != null)
                    {
                        if (CState.appData.mBoardSort != null)
                        {
                            // Plain inequality means any difference replaces the local order,
                            // whichever side is newer.
                            if (CState.appData.mBoardSort.modify_time != server_sort.modify_time)
                            {
                                this.localDb.TBoardSort.UpdateBoardSort(server_sort);
                                this.localDb.TBoardSort.GetBoardSort(out CState.appData.mBoardSort);
                            }
                        }
                        else
                        {
                            this.localDb.TBoardSort.UpdateBoardSort(server_sort);
                            this.localDb.TBoardSort.GetBoardSort(out CState.appData.mBoardSort);
                        }
                    }
                    else
                    {
                        // A successful query with no sort on the server clears the user's stored
                        // order and the shared copy.
                        this.localDb.TBoardSort.ClearBoardSort(CState.loginShare.myUid);
                        CState.appData.mBoardSort = null;
                    }
                }

                // Each unsent entry is retried in the order returned. A null response leaves the
                // entry for the next sync. An accepted entry is marked complete and the stored
                // time is taken from the response.
                this.localDb.TBoardSortOperationLog.GetNotSuccessList(out List<ModelBoardSortLog> list);
                if (list.Count > 0)
                {
                    foreach (ModelBoardSortLog l in list)
                    {
                        JObject response = this.apiV5.ApiBoard.UpdateBoardSort(l);
                        if (response != null)
                        {
                            this.localDb.TBoardSortOperationLog.CompleteTBoardSortOperationLog(l.id);
                            // A response without server_time throws here, and the outer catch ends
                            // the sync and skips the refresh.
                            this.localDb.TBoardSort.UpdateTimeFromServer(response["server_time"].ToString(), false);
                        }
                    }
                }

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    CState.windowControl.RefreshWinView((int)CEnum.Menu.myboardview);
                });
            }
            catch
            {

            }
        }

        /// <summary>
        /// This method has no try/catch, so call failures reach the caller. The last log argument
        /// records the outcome: 1 after a non-null response, 0 otherwise.
        /// </summary>
        public void UpdateBoardSort(ModelBoardSort item)
        {
            JObject response = this.apiV5.ApiBoard.UpdateBoardSort(item);
            if (response != null)
            {
                this.localDb.TBoardSortOperationLog.CreateTBoardSortOperationLog(item, 1, 1);
                this.localDb.TBoardSort.UpdateTimeFromServer(response["server_time"].ToString(), false);
            }
            else
            {
                this.localDb.TBoardSortOperationLog.CreateTBoardSortOperationLog(item, 1, 0);
            }
        }
    }
}
