/*
 * Refreshes event data after asking the server to sync, either for all events or for one open
 * type. The full pass fetches every event, wipes the local event table and re-inserts the fetched
 * items. While doing so it carries over each item's event_color from the old in-memory list,
 * matched by list_id. The per-type pass only inserts the fetched items. Both passes reload
 * CState.appData.listBingObsEvents from the store and then refresh the calendar filter and plugin
 * schedule on the UI thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;

namespace LorroRix.Async
{
    /// <summary>
    /// 大事件数据同步
    /// </summary>
    public class AsyncEvents
    {
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDb = new LocalDb();
        public AsyncEvents() { }






        /// <summary>
        /// 同步大事件
        /// </summary>
        public void SyncAllEventsData()
        {
            // Nothing changes locally when the server sync call returns false.
            try
            {
                //同步服务器数据
                if (apiV5.ApiEvents.SyncAllEvent())
                {
                    //获取
                    apiV5.ApiEvents.GetAllEvents(out List<ModelEvents> apiData);
                    // A null or empty fetch returns before DeleteAllEvents, so existing local
                    // events are kept rather than wiped.
                    if (apiData == null || apiData.Count == 0) return;

                    //保存本地颜色数据
                    List<ModelEvents> localEvents = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ModelEvents>>(Newtonsoft.Json.JsonConvert.SerializeObject(CState.appData.listBingObsEvents));


                    //清空本地数据
                    localDb.TEvents.DeleteAllEvents();

                    //插入本地数据库
                    foreach (var item in apiData)
                    {
                        //保留旧本地数据中的颜色
                        var localEvent = localEvents.FirstOrDefault(t => t.list_id == item.list_id);
                        // Colours come from a JSON round-trip copy of the in-memory list taken
                        // before the wipe, so a locally chosen colour survives. An item with a new
                        // list_id keeps the colour the server sent.
                        if (localEvent != null) item.event_color = localEvent.event_color;
                        localDb.TEvents.CreateEvents(item);
                    }
                    localEvents.Clear();
                    localEvents = null;

                    //将本地数据载入内存
                    CState.appData.appEventsData.LoadLocalData(CState.appData.listBingObsEvents);

                    //更新界面UI
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // These refreshes run on the UI thread, after memory has been reloaded.
                        CState.windowControl.UpdateWinCalenderFilter(false);
                        CState.windowControl.RefreshPluginScheduleData();
                    });
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 同步指定类型的大事件
        /// </summary>
        /// <param name="openType">vip,normal</param>
        public void SyncEventsByType(string openType)
        {
            try
            {
                //同步服务器数据
                if (apiV5.ApiEvents.SyncTypeEvent(openType))
                {
                    //获取
                    List<ModelEvents> apiData = apiV5.ApiEvents.GetEventsByType(openType);
                    // An empty result for this type leaves the local data untouched.
                    if (apiData == null || apiData.Count == 0) return;

                    //插入本地数据库
                    foreach (var item in apiData)
                    {
                        // Items are only inserted here. Events of this type that the server no
                        // longer returns are not removed by this pass.
                        localDb.TEvents.CreateEvents(item);
                    }

                    //将本地数据载入内存
                    CState.appData.appEventsData.LoadLocalData(CState.appData.listBingObsEvents);

                    //更新界面UI
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CState.windowControl.UpdateWinCalenderFilter(false);
                        CState.windowControl.RefreshPluginScheduleData();
                    });
                }
            }
            catch
            {
            }
        }

    }
}
