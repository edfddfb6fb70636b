/*
 * Fetches the holiday list from the server, stores it locally and keeps CState.appData.holidayList
 * in memory. The full pass inserts every fetched item and then reloads the list from the store. It
 * reloads even when the download throws, so memory still reflects the store. The update pass adds
 * only items whose date is not yet in memory, writing each one to both the store and the list.
 */
using System.Linq;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Async
{
    /// <summary>
    /// 法定节假日数据同步
    /// </summary>
    public class AsyncHoliday
    {
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDb = new LocalDb();
        public AsyncHoliday() { }
        /// <summary>
        /// 全部
        /// </summary>
        public void SyncAllData()
        {
            try
            {
                //列表
                var apiData = apiV5.ApiOther.GetHolidayList();
                // A null or empty fetch skips the inserts, but the in-memory list is still
                // reloaded from the store.
                if (apiData != null && apiData.Count > 0)
                {
                    //插入本地数据库
                    foreach (var item in apiData)
                    {
                        localDb.THoliday.CreateHoliday(item);
                    }
                }
                //将本地数据载入内存
                localDb.THoliday.GetAllHoliday(out CState.appData.holidayList);
            }
            catch (System.Exception ex)
            {
                // After logging the error, the local copy is loaded so holidays remain available
                // offline.
                Module.WriteLog.Write("AsyncHoliday.SyncAllData", ex);
                //下载失败时仍将本地数据载入内存
                localDb.THoliday.GetAllHoliday(out CState.appData.holidayList);
            }
        }

        /// <summary>
        /// 只更新
        /// </summary>
        public void SyncData()
        {
            try
            {
                //列表
                var apiData = apiV5.ApiOther.GetHolidayList();
                if (apiData != null && apiData.Count > 0)
                {
                    //插入本地数据库
                    foreach (var item in apiData)
                    {
                        //插入本地数据库
                        var holiday = CState.appData.holidayList.FirstOrDefault(t => t.date == item.date);
                        // date is the only key here, so an item whose date is already held is
                        // skipped even if its other fields differ.
                        if (holiday == null)
                        {
                            localDb.THoliday.CreateHoliday(item);
                            CState.appData.holidayList.Add(item);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
