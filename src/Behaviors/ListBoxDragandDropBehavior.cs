/*
 * Trigger action that makes a ListBox of list items both a drag source toward the scheduler and a
 * drop target for appointments dragged off it. Firing the trigger hooks PreviewMouseMove and Drop;
 * detaching unhooks them. A left-button mouse move packs the ModelList under the pointer as
 * "draggingAppointment" and starts a drag. Dropping an "Appointment" clears that item's dates and
 * reminders, saves it, removes it from the calendar and refreshes the plugin views. The item is
 * then appended to the ListBox, and the target scheduler's Tag is reset to false.
 */
using Microsoft.Xaml.Behaviors;
using Syncfusion.UI.Xaml.Scheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Scheduler;

namespace LorroRix.Behaviors
{
    public class ListBoxDragandDropBehavior : Microsoft.Xaml.Behaviors.TargetedTriggerAction<System.Windows.Controls.ListBox>
    {
        /// <summary>
        /// Handlers are added when the trigger fires, not on attach, so nothing is hooked until it
        /// first fires.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            ListBox listView = this.AssociatedObject as ListBox;
            if (listView != null)
            {
                listView.PreviewMouseMove += OnListViewPreviewMouseMove;
                listView.Drop += OnListViewDrop;
            }
        }
        protected override void OnDetaching()
        {
            ListBox listView = this.AssociatedObject as ListBox;
            if (listView != null)
            {
                listView.PreviewMouseMove -= OnListViewPreviewMouseMove;
                listView.Drop -= OnListViewDrop;
                listView = null;
            }
            base.OnDetaching();
        }
        private void OnListViewDrop(object sender, System.Windows.DragEventArgs e)
        {
            // Taken before the try so the finally can reset its Tag even when the drop is ignored
            // or throws.
            var dropedTarget = TargetObject as SfScheduler;
            try
            {
                //拖入计划时，重置开始时间与结束时间
                var item = e.Data.GetData("Appointment") as ScheduleAppointment;
                // Drops that carry no "Appointment" data end here.
                if (item == null)
                {
                    return;
                }
                var model = item.Data as SchedulerModel;
                var modelList = model.modelList;
                if (modelList == null)
                {
                    return;
                }
                // Clearing every date, time and reminder field turns the scheduled item back into
                // an undated list item, and modify_timeEx is stamped with now.
                modelList.list_all_day = string.Empty;
                modelList.target_date = string.Empty;
                modelList.begin_time = null;
                modelList.list_begin_time = string.Empty;
                modelList.end_time = null;
                modelList.list_end_time = string.Empty;
                modelList.remind_date = string.Empty;
                modelList.remind_time = string.Empty;
                modelList.modify_timeEx = CMethod.GetDateTimeNow();
                // 需要先更新数据库，因为kanban是从数据库重新读的数据
                CState.appData.appListData.ModifyList(modelList);
                CState.windowControl.RemoveWinCalenderData(model);
                CState.windowControl.UpdateWinCalendarTodoList();

                CState.windowControl.RefreshPluginListData();
                CState.windowControl.RefreshPluginScheduleData();

                // ItemsSource is replaced with a new List rather than added to. The current items
                // of type ModelList are copied (any other type is dropped), the dropped item goes
                // last, and clearing before reassigning makes the ListBox read the new list.
                var listBox = this.AssociatedObject as ListBox;
                if (listBox == null)
                {
                    return;
                }

                if (listBox.ItemsSource != null)
                {
                    var collection = listBox.ItemsSource.OfType<ModelList>().ToList();
                    collection.Add(modelList);
                    listBox.ItemsSource = null;
                    listBox.ItemsSource = collection;
                }
                else
                {
                    var collection = new List<ModelList>() { modelList };
                    listBox.ItemsSource = null;
                    listBox.ItemsSource = collection;
                }

                // 滚动到顶部
                Decorator border = VisualTreeHelper.GetChild(listBox, 0) as Decorator;
                if (border != null)
                {
                    ScrollViewer scrollViewer = border.Child as ScrollViewer;
                    if (scrollViewer != null)
                    {
                        scrollViewer.ScrollToVerticalOffset(0);
                    }
                }
                return;
            }
            catch (Exception ex)
            {
                WriteLog.Write("ListBoxDragandDropBehavior.DragLeave", ex);
            }
            finally
            {
                if (dropedTarget != null)
                {
                    dropedTarget.Tag = false;
                }
            }
        }

        private void OnListViewPreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // DoDragDrop blocks until the drag ends, so one held press starts one drag.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    var listView = sender as ListBox;
                    // The Tag becomes true on any press-move, even when no item is under the
                    // pointer.
                    listView.Tag = true;
                    var item = GetDataFromListBox(listView, e.GetPosition(listView)) as ModelList;

                    if (item != null)
                    {
                        DataObject data = new DataObject();
                        // This key is the one the scheduler behavior reads on drop.
                        data.SetData("draggingAppointment", item);
                        DragDrop.DoDragDrop(listView, data, System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("ListBoxDragandDropBehavior.AddScheduler", ex);
            }



        }

        /// <summary>
        /// Walks up the visual tree from the hit element until ItemContainerGenerator maps an
        /// ancestor to its data item; e.g. a TextBlock inside a ListBoxItem yields that item's
        /// ModelList. Returns null when nothing is hit or the walk reaches the ListBox itself.
        /// </summary>
        private static object GetDataFromListBox(ListBox listView, System.Windows.Point point)
        {

            System.Windows.UIElement element = listView.InputHitTest(point) as System.Windows.UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    data = listView.ItemContainerGenerator.ItemFromContainer(element);
                    if (data == DependencyProperty.UnsetValue)
                    {
                        element = VisualTreeHelper.GetParent(element) as UIElement;
                    }
                    if (element == listView)
                    {
                        return null;
                    }
                }
                if (data != DependencyProperty.UnsetValue)
                {
                    return data;
                }
            }
            return null;
        }

    }
}
