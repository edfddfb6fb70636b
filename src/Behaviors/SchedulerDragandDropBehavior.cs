/*
 * Trigger action on an SfScheduler that turns list items dragged from a ListBox into scheduled
 * appointments. AppointmentDropping stores the drop time, and the Drop handler uses the time last
 * stored. On drop it reads the "draggingAppointment" item and picks a duration and all-day flag
 * from the current view. It then writes the new times into the ModelList and saves it, builds a
 * SchedulerModel, and adds it to the scheduler's items. When the appointment editor closes, it
 * fills in a default background and white text where none is set. Detaching unhooks all three
 * handlers.
 */
using Newtonsoft.Json.Linq;
using Syncfusion.UI.Xaml.Scheduler;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Scheduler;

namespace LorroRix.Behaviors
{
    /// <summary>
    /// 日程视图拖动功能控制
    /// </summary>
    public class SchedulerDragandDropBehavior : Microsoft.Xaml.Behaviors.TargetedTriggerAction<SfScheduler>
    {
        LocalDb localDB = new LocalDb();
        private SfScheduler scheduler;
        /// <summary>
        /// Last time reported by AppointmentDropping; Drop snaps it to a quarter hour for time-slot
        /// drops in Day and Week views.
        /// </summary>
        private DateTime droppingTime;
        /// <summary>
        /// Eight-color palette; an item with no color gets a random pick from it when dropped.
        /// </summary>
        List<String> colorCollection = new List<string>()
        {
            "#5363fa",
            "#8351f2",
            "#1E9B84",
            "#0069C4",
            "#D4A533",
            "#D46E54",
            "#7AA61D",
            "#D4589F"
        };

        protected override void Invoke(object parameter)
        {
            // Handlers are attached on firing, and DragDropSettings.AllowNavigate is turned off.
            scheduler = this.AssociatedObject as SfScheduler;
            if (scheduler != null)
            {
                scheduler.AppointmentDropping += OnSchedulerAppointmentDropping;
                scheduler.AppointmentEditorClosing += OnSchedulerAppointmentEditorClosing; ;
                scheduler.Drop += OnSchedulerDrop;

                scheduler.DragDropSettings.AllowNavigate = false;
            }
        }

        private void OnSchedulerAppointmentEditorClosing(object sender, AppointmentEditorClosingEventArgs e)
        {
            try
            {
                // An appointment with no background gets the fixed ARGB color built below.
                if (e.Appointment != null && e.Appointment.AppointmentBackground == null)
                {
                    //申明一个Byte数组并赋予RGB值
                    byte[] work = new byte[] { 255, 2, 121, 255 };
                    //申明一个说明颜色的内容器对象
                    Color worked = new Color();
                    //将R G B的值赋过去
                    worked = Color.FromArgb(work[0], work[1], work[2], work[3]);
                    e.Appointment.AppointmentBackground = new SolidColorBrush(worked);
                }

                // One with no foreground gets white text.
                if (e.Appointment != null && e.Appointment.Foreground == null)
                {
                    e.Appointment.Foreground = new SolidColorBrush(Colors.White);
                }

            }
            catch (Exception ex)
            {
                WriteLog.Write("SchedulerDragandDropBehavior.OnAppointmentLoaded", ex);
            }


        }

        protected override void OnDetaching()
        {
            if (scheduler != null)
            {
                scheduler.AppointmentEditorClosing -= OnSchedulerAppointmentEditorClosing;
                scheduler.AppointmentDropping -= OnSchedulerAppointmentDropping;
                scheduler.Drop -= OnSchedulerDrop;

                scheduler = null;
            }

            base.OnDetaching();
        }

        private void OnSchedulerAppointmentDropping(object sender, AppointmentDroppingEventArgs e)
        {
            droppingTime = e.DropTime;
        }

        private void OnSchedulerDrop(object sender, System.Windows.DragEventArgs e)
        {
            var dropedTarget = TargetObject as System.Windows.Controls.ListBox;
            try
            {
                // Anything other than a ModelList under that key ends the handler, and the finally
                // still resets the ListBox Tag.
                if (!(e.Data.GetData("draggingAppointment") is ModelList item))
                {
                    return;
                }

                // Holds the duration added to the drop time to get the end. It stays zero, not
                // all-day and unsnapped for any view type not listed below.
                var startTime = new TimeSpan(0, 0, 0);
                bool isAllDay = false;
                if (scheduler.ViewType == SchedulerViewType.TimelineDay || scheduler.ViewType == SchedulerViewType.TimelineWeek || scheduler.ViewType == SchedulerViewType.TimelineWorkWeek)
                {
                    // Timeline views use the timeline slot interval as the duration and keep the
                    // drop time as dropped.
                    startTime = scheduler.TimelineViewSettings.TimeInterval;
                    isAllDay = false;
                }
                else if (scheduler.ViewType == SchedulerViewType.Day)
                {
                    isAllDay = false;
                    // Day view snaps the time and gives one hour, e.g. a drop at 9:47 becomes 9:45
                    // to 10:45.
                    droppingTime = changeDateTime(droppingTime);
                    startTime = new TimeSpan(1, 0, 0);
                }
                else if (scheduler.ViewType == SchedulerViewType.Month)
                {
                    // Month view makes the item all-day, with an end 23:59:59 after the drop time.
                    startTime = new TimeSpan(23, 59, 59);
                    isAllDay = true;
                }
                else if (scheduler.ViewType == SchedulerViewType.Week)
                {
                    // In Week view only the all-day panel makes an all-day item; every other
                    // source, Grid or not, gets the Day-view treatment.
                    if (e.OriginalSource is AllDayAppointmentPanel)
                    {
                        isAllDay = true;
                        startTime = new TimeSpan(23, 59, 59);
                    }
                    else if (e.OriginalSource is Grid)
                    {
                        isAllDay = false;
                        droppingTime = changeDateTime(droppingTime);
                        startTime = new TimeSpan(1, 0, 0);
                    }
                    else
                    {
                        isAllDay = false;
                        droppingTime = changeDateTime(droppingTime);
                        startTime = new TimeSpan(1, 0, 0);
                    }
                }

                // For all-day drops the saved item gets the day's bounds, while the new
                // appointment keeps droppingTime as From.
                updateModelList(item, droppingTime, droppingTime.Add(startTime), isAllDay);

                // The converter leaves From and To unset, so they are filled here.
                var chartModel = changeModelListToSchedulerModel(item);
                chartModel.From = droppingTime;
                chartModel.To = chartModel.From.Add(startTime);
                chartModel.IsAllDay = isAllDay;
                chartModel.modelList = item;

                // The appointment is only shown when the scheduler already has an ItemsSource;
                // without one the item is saved but nothing is added.
                var dropedScheduler = this.AssociatedObject as SfScheduler;
                if (dropedScheduler.ItemsSource != null)
                {
                    // When winCanlendar.isHaveData is false, the existing items are replaced by a
                    // list holding only the new appointment.
                    if (CState.windowControl.winCanlendar.isHaveData)
                    {
                        var collection = (List<SchedulerModel>)dropedScheduler.ItemsSource;
                        collection.Add(chartModel);
                        // Clearing then reassigning makes the scheduler reread the same list
                        // instance after the add.
                        dropedScheduler.ItemsSource = null;
                        dropedScheduler.ItemsSource = collection;
                    }
                    else
                    {
                        var collection = new List<SchedulerModel>() { chartModel };
                        dropedScheduler.ItemsSource = null;
                        dropedScheduler.ItemsSource = collection;
                    }
                }

            }
            catch (Exception ex)
            {
                WriteLog.Write("SchedulerDragandDropBehavior.OnDrop", ex);
            }
            finally
            {
                // Resets the target ListBox Tag whether the drop succeeded, was ignored or threw.
                if (dropedTarget != null)
                {
                    dropedTarget.Tag = false;
                }
            }
        }
        /// <summary>
        /// 格式化日期 30 15 0 小于10的显示也没用的设置15
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private DateTime changeDateTime(DateTime dt)
        {
            // Rounds with uneven bands and drops the seconds. Minutes 0–9 go to :00, 10–19 to :15,
            // 20–39 to :30, 40–49 to :45, and 50–59 to the next hour. E.g. 14:25 becomes 14:30,
            // and 23:55 becomes 00:00 of the next day.
            DateTime dateTime = DateTime.MinValue;
            // 分钟数
            var minute = dt.Minute;
            if (minute == 0)
            {
                dateTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
            }
            else if (minute > 0 && minute < 10)
            {
                dateTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
            }
            else if (minute >= 10 && minute < 20)
            {
                dateTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 15, 0);
            }
            else if (minute >= 20 && minute < 40)
            {
                dateTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 30, 0);
            }
            else if (minute >= 40 && minute < 50)
            {
                dateTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 45, 0);
            }
            else if (minute >= 50 && minute < 60)
            {
                dateTime = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0).AddHours(1);
            }
            return dateTime;
        }
        /// <summary>
        /// Writes the new times and clears the reminder, stamps modify and done times with now, and
        /// saves the item. It then refreshes the calendar to-do list and plugin views and deletes
        /// the item's SchedulerCenter job by list_id. All-day text is stored as 00:00 to 23:59,
        /// because the format has no seconds.
        /// </summary>
        private void updateModelList(ModelList item, DateTime startTime, DateTime endTime, bool isAllDay)
        {
            if (isAllDay)
            {
                item.list_all_day = "1";
                item.list_begin_time = new DateTime(startTime.Year, startTime.Month, startTime.Day, 0, 0, 0).ToString("yyyy-MM-dd HH:mm");
                item.list_end_time = new DateTime(startTime.Year, startTime.Month, startTime.Day, 23, 59, 59).ToString("yyyy-MM-dd HH:mm");
            }
            else
            {
                item.list_all_day = "0";
                item.list_begin_time = startTime.ToString("yyyy-MM-dd HH:mm");
                item.list_end_time = endTime.ToString("yyyy-MM-dd HH:mm");
            }
            item.remind_date = string.Empty;
            item.remind_time = string.Empty;
            item.modify_timeEx = CMethod.GetDateTimeNow();
            item.done_timeEx = CMethod.GetDateTimeNow();
            CState.appData.appListData.ModifyList(item);
            CState.windowControl.UpdateWinCalendarTodoList();

            CState.windowControl.RefreshPluginListData();
            CState.windowControl.RefreshPluginScheduleData();

            SchedulerCenter.Instance.DelScheduleJob(item.list_id);
        }
        /// <summary>
        /// 清单日期数据转换模型数据
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private SchedulerModel changeModelListToSchedulerModel(ModelList item)
        {
            // Maps the item to a display model: all-day only when list_all_day is "1", and time
            // zones are left empty.
            var model = new SchedulerModel();
            // 日程名称
            model.EventName = item.content;
            // 是否全天
            model.IsAllDay = !string.IsNullOrEmpty(item.list_all_day) && item.list_all_day == "1";
            //开始时间时区
            model.StartTimeZone = string.Empty;
            //结束时间时区
            model.EndTimeZone = string.Empty;
            // 颜色
            if (string.IsNullOrEmpty(item.list_color))
            {
                // Next(0, 8) gives an index from 0 to 7, one per palette entry, and the pick is
                // written back to the item through ModifyListColor.
                var random = new Random();
                int randomNumber = random.Next(0, 8);
                item.list_color = this.colorCollection[randomNumber];
                model.Color = ColorHelper.GetBrush(item.list_color);
                CState.appData.appListData.ModifyListColor(item);
            }
            else
            {
                model.Color = ColorHelper.GetBrush(item.list_color);
            }
            #region 设置不同面板的默认字体颜色
            // Text color comes from the calendar board's entry in dicBoardSetting when present,
            // otherwise from that board's default setting.
            string boardId = CState.FixBoard[CString.calender];
            var setting = CState.appData.appBoardData.GetDefaultModelBoardSetting(boardId);
            if (CState.appData.dicBoardSetting.ContainsKey(boardId))
            {
                setting = CState.appData.dicBoardSetting[boardId];
            }
            model.ForegroundColor = new System.Windows.Media.SolidColorBrush(setting.FontColor);
            #endregion

            return model;
        }
    }
}
