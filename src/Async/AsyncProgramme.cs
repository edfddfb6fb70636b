/*
 * Mirrors calendar events (ModelSchedule) from the third-party programme API into the local
 * database and the in-memory list CState.appData.listBingObsProgramme, matching events by
 * event_id. SyncAllProgrammeData replaces everything, SyncProgrammeData merges, and
 * SyncProgrammeDataByCalendar adds one calendar's events. Each ends by refreshing calendar
 * filters, settings and plugin schedule views on the WPF UI thread.
 */
using Ical.Net.DataTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using static LorroRix.Common.CEnum;

namespace LorroRix.Async
{
    public class AsyncProgramme
    {
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDb = new LocalDb();

        /// <summary>
        /// Full replace: memory and the table are emptied, the server events inserted, and memory
        /// reloaded from the database. A null or empty server list returns first, so local events
        /// are kept rather than wiped.
        /// </summary>
        public void SyncAllProgrammeData()
        {
            try
            {
                apiV5.ApiThirdProgramme.GetAllCalendarProgramme(out List<ModelSchedule> list);
                if (list == null || list.Count == 0)
                {
                    return;
                }
                CState.appData.listBingObsProgramme.Clear();
                localDb.TProgramme.DeleteAllProgramme();
                foreach (ModelSchedule item in list)
                {
                    localDb.TProgramme.CreateProgramme(item);
                }
                CState.appData.appThirdProgrammeData.LoadLocalData(CState.appData.listBingObsProgramme);

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    CState.windowControl.UpdateWinCalenderFilter(false);
                    CState.windowControl.UpdateCanlendarSetting();
                    CState.windowControl.RefreshPluginScheduleData();
                    CState.windowControl.UpdateProgrammeSetting();
                });
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Merge keyed on event_id. Example: memory holds A and B, the server returns B and C; A is
        /// deleted, B is rewritten keeping its local colour, C is added. An empty server list
        /// returns early, so nothing is deleted.
        /// </summary>
        public void SyncProgrammeData()
        {
            try
            {
                apiV5.ApiThirdProgramme.GetAllCalendarProgramme(out List<ModelSchedule> list);
                if (list == null || list.Count == 0)
                {
                    return;
                }

                // ToList iterates a copy because removing from a List while enumerating it throws
                // InvalidOperationException.
                foreach (ModelSchedule item in CState.appData.listBingObsProgramme.ToList())
                {
                    if (list.FirstOrDefault(t => t.event_id == item.event_id) == null)
                    {
                        CState.appData.listBingObsProgramme.Remove(item);
                        localDb.TProgramme.DeleteProgramme(item);
                    }
                }
                foreach (ModelSchedule item in list)
                {
                    // Server events with no event_id are skipped, since every match here depends
                    // on it.
                    if (!string.IsNullOrEmpty(item.event_id))
                    {
                        var oldItem = CState.appData.listBingObsProgramme.FirstOrDefault(t => t.event_id == item.event_id);
                        if (oldItem != null)
                        {
                            // event_color is carried over from the local copy so the server data
                            // does not reset it.
                            item.event_color = oldItem.event_color;
                            localDb.TProgramme.ModifyProgramme(item);
                            var index = CState.appData.listBingObsProgramme.FindIndex(t => t.event_id == item.event_id);
                            if (index != -1)
                            {
                                CState.appData.listBingObsProgramme[index] = item;
                            }
                        }
                        else
                        {
                            localDb.TProgramme.CreateProgramme(item);
                            CState.appData.listBingObsProgramme.Add(item);
                        }
                    }
                }

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    CState.windowControl.UpdateWinCalenderFilter(false);
                    CState.windowControl.UpdateCanlendarSetting();
                    CState.windowControl.RefreshPluginScheduleData();
                    CState.windowControl.UpdateProgrammeSetting();
                });
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Inserts each event returned for one calendar into the database and appends it to memory.
        /// A null or empty result leaves everything unchanged and skips the refresh.
        /// </summary>
        public void SyncProgrammeDataByCalendar(string calendarId)
        {
            try
            {
                var list = apiV5.ApiThirdProgramme.GetCalendarProgrammeById(calendarId);
                if (list == null || list.Count == 0)
                {
                    return;
                }
                foreach (ModelSchedule item in list)
                {
                    localDb.TProgramme.CreateProgramme(item);
                    CState.appData.listBingObsProgramme.Add(item);
                }

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    CState.windowControl.UpdateWinCalenderFilter(false);
                    CState.windowControl.UpdateCanlendarSetting();
                    CState.windowControl.RefreshPluginScheduleData();
                    CState.windowControl.UpdateProgrammeSetting();
                });
            }
            catch (Exception ex)
            {

            }
        }
    }
}
