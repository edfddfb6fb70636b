/*
 * Shows repeating to-do plans taken from the shared application data in CState. On load it
 * rebuilds a local collection ordered by creation time, binds it to the list view, and starts a
 * background tag and plan sync unless the sync worker is busy. Clicks on the add button, the list
 * grid or empty list space open the repeat setting window for a new plan. The edit and delete
 * handlers find the clicked plan by walking up the visual tree to its ListBoxItem. Deleting marks
 * the plan, removes it from the bound collection, persists the deletion and refreshes the calendar
 * and plugin views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// RepeatTodoListView.xaml 的交互逻辑
    /// </summary>
    public partial class RepeatTodoListView : BaseControl
    {

        //绑定对象 
        private SortableObservableCollection<ModelPlan> listBingObsPlan = new SortableObservableCollection<ModelPlan>();

        /// <summary>
        /// Sets the localized title and the add-button brush; the help grid is shown with its brush
        /// only when CState.sysArea is true, otherwise it is collapsed and takes no layout space.
        /// </summary>
        public RepeatTodoListView()
        {
            InitializeComponent();
            TbRepeatTodo.Text = ResourceUtils.GetResource("RepeatTodo");
            AddGrid.Background = GlobalGdiResources.GetBrush("NAddWhite");

            if (CState.sysArea)
            {
                GridHelp.Visibility = Visibility.Visible;
                GridHelp.Background = GlobalGdiResources.GetBrush("help");
            }
            else
            {
                GridHelp.Visibility = Visibility.Collapsed;
            }
        }

        #region 控制器窗体事件

        //窗体加载事件
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //刷新重复任务
            this.InitRepeatTodo();

            try
            {
                // The sync is skipped while the server sync worker is busy; the empty catch covers
                // only this check and the Task.Run call, not exceptions thrown inside the
                // background task.
                if (!CState.syncServerData.backWork.IsBusy)
                {
                    Task.Run(() =>
                    {
                        // Tags are synced before plans within the same background task.
                        CState.asyncApp.asyncTag.SyncTagData();
                        CState.asyncApp.asyncPlan.SyncPlanData();
                    });
                }
            }
            catch { }
        }
        //窗体卸载事件
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Bindings, brushes and the item source are released and both handlers are detached
            // when the control leaves the tree.
            BindingOperations.ClearAllBindings(this);
            ReleaseResources();
            this.Loaded -= Window_Loaded;
            this.Unloaded -= Window_Unloaded;
            GC.SuppressFinalize(this);
        }

        /// <summary>  
        /// 释放UI相关资源  
        /// </summary>  
        private void ReleaseResources()
        {
            this.AddGrid.Background = null;
            this.GridHelp.Background = null;
            // Setting ItemsSource to null detaches the bound collection from the list view.
            this.listViewRepeat.ItemsSource = null;
        }
        #endregion

        /// <summary>
        /// Rebuilds the bound collection from the values of CState.appData.listBingObsPlan ordered
        /// by create_timeEx, so each call yields a new local collection rather than the shared one.
        /// Every item gets ListIndex 2 and the first gets 1: with three plans the indexes become 1,
        /// 2, 2. Each plan is also passed to GetPlanIsCreated.
        /// </summary>
        public void InitRepeatTodo()
        {
            //获取数据集
            this.listBingObsPlan = new SortableObservableCollection<ModelPlan>(CState.appData.listBingObsPlan.OrderBy(item => item.Value.create_timeEx).Select(item => item.Value));

            foreach (var planData in this.listBingObsPlan)
            {
                planData.ListIndex = 2;

                CState.appData.appPlanData.GetPlanIsCreated(planData);
            }
            // Guards the empty case, where index 0 would throw.
            if (this.listBingObsPlan.Count > 0)
            {
                this.listBingObsPlan[0].ListIndex = 1;
            }

            //绑定数据
            if (this.Dispatcher.CheckAccess())
            {
                this.listViewRepeat.ItemsSource = null;
                this.listViewRepeat.ItemsSource = listBingObsPlan;
            }
            else
            {
                // When called from a thread other than the UI thread, the same rebinding is
                // marshalled synchronously through the Dispatcher, since the list view may only be
                // touched on its own thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    this.listViewRepeat.ItemsSource = null;
                    this.listViewRepeat.ItemsSource = listBingObsPlan;
                }));
            }
        }

        private void Help_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the help page through the shell so the default browser handles it.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.notes-help.example/repeat-todo-guide/") { UseShellExecute = true });
        }

        /// <summary>
        /// The add button, the list grid and empty list space all lead to the same choice between
        /// adding and showing member benefits.
        /// </summary>
        private void AddRepeat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsVipLimit())
            {
                AddNewItem();
            }
            else
            {
                CState.windowControl.ShowMemberBenefits();
            }
        }

        private void GridRepeatList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsVipLimit())
            {
                AddNewItem();
            }
            else
            {
                CState.windowControl.ShowMemberBenefits();
            }
        }

        private void listViewRepeat_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press whose original source is the ScrollViewer itself, meaning empty space
            // outside any item, counts as an add request; marking it handled keeps the press from
            // going further.
            if (e.OriginalSource.GetType() == typeof(ScrollViewer))
            {
                if (IsVipLimit())
                {
                    AddNewItem();
                }
                else
                {
                    CState.windowControl.ShowMemberBenefits();
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// An empty plan id opens the repeat setting window for a new plan.
        /// </summary>
        private void AddNewItem()
        {
            //插入数据
            CState.windowControl.ShowRepeatSetting("");
        }
        /// <summary>
        /// 是否为vip
        /// </summary>
        /// <returns></returns>
        private bool IsVipLimit()
        {
            return true;
        }
        private void TxtRepeatTodo_EditEvent(object sender, RoutedEventArgs e)
        {

            //重复任务，一期开放免会员使用
            if (!IsVipLimit())
            {
                CState.windowControl.ShowMemberBenefits();
            }

            ListBoxItem listBoxItem = null;
            try
            {
                // Walks from the clicked element up to the root; each ancestor ListBoxItem holding
                // a ModelPlan is acted on, so the plan comes from the item's Content rather than
                // from the list's selection.
                DependencyObject obj = sender as DependencyObject;
                while (obj != null)
                {
                    listBoxItem = obj as ListBoxItem;
                    if (listBoxItem != null)
                    {
                        if (listBoxItem.Content is ModelPlan plan)
                        {
                            //if the condition is empty, ask before opening the new repeat editing window
                            if (string.IsNullOrEmpty(plan.plan_condition))
                            {
                                WinMessage winMessage = new WinMessage();
                                winMessage.ShowMessage(ResourceUtils.GetResource("RepeatTodoUpgradeTip"),
                                ResourceUtils.GetResource("RepeatTodoUpgradeMsg"), ResourceUtils.GetResource("ButtonAbandonText"),
                                ResourceUtils.GetResource("ButtonEditText"));
                                bool? result1 = winMessage.ShowDialog();
                                if (result1.HasValue)
                                {
                                    if (result1.Value)
                                    {
                                        CState.windowControl.ShowRepeatSetting(plan.plan_id);
                                    }
                                }
                            }
                            else
                            {
                                CState.windowControl.ShowRepeatSetting(plan.plan_id);
                            }
                        }
                    }
                    obj = VisualTreeHelper.GetParent(obj);
                }
            }
            catch (Exception ex)
            {
                // Failures while walking the tree or opening windows are logged and not rethrown.
                WriteLog.Write("btnOperateHandle", ex);
            }
        }

        private void TxtRepeatTodo_DelEventEx(object sender, RoutedEventArgs e)
        {
            // When delete confirmation is enabled, the removal runs only after the dialog returns
            // true; otherwise the same removal runs at once.
            if (CState.appData.appSystemData.IsDeleteConfirm())
            {
                WinMessage winMessage = new WinMessage();
                winMessage.ShowMessage(ResourceUtils.GetResource("DeleteRepeatTodoTip"),
                ResourceUtils.GetResource("DeleteRepeatTodoMsg"), ResourceUtils.GetResource("ButtonCancelText"),
                ResourceUtils.GetResource("ButtonDeleteText"));
                bool? result1 = winMessage.ShowDialog();
                if (result1.HasValue)
                {
                    if (result1.Value)
                    {
                        ListBoxItem listBoxItem = null;
                        try
                        {
                            DependencyObject obj = sender as DependencyObject;
                            while (obj != null)
                            {
                                listBoxItem = obj as ListBoxItem;
                                if (listBoxItem != null)
                                {
                                    if (listBoxItem.Content is ModelPlan plan)
                                    {
                                        // The plan gets state 2 and a fresh modify time before
                                        // DeletePlan. Removing it from the bound collection
                                        // updates the list view right away, and the calendar
                                        // filter and plugin schedule are refreshed afterwards.
                                        plan.state = 2;
                                        plan.modify_timeEx = CMethod.GetDateTimeNow();
                                        listBingObsPlan.Remove(plan);
                                        CState.appData.appPlanData.DeletePlan(plan);
                                        CState.windowControl.UpdateWinCalenderFilter(false);
                                        CState.windowControl.RefreshPluginScheduleData();
                                    }
                                }
                                obj = VisualTreeHelper.GetParent(obj);
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteLog.Write("btnOperateHandle", ex);
                        }
                    }
                }
            }
            else
            {
                ListBoxItem listBoxItem = null;
                try
                {
                    DependencyObject obj = sender as DependencyObject;
                    while (obj != null)
                    {
                        listBoxItem = obj as ListBoxItem;
                        if (listBoxItem != null)
                        {
                            if (listBoxItem.Content is ModelPlan plan)
                            {
                                // Same removal steps as the confirmed branch, without the dialog.
                                plan.state = 2;
                                plan.modify_timeEx = CMethod.GetDateTimeNow();
                                listBingObsPlan.Remove(plan);
                                CState.appData.appPlanData.DeletePlan(plan);
                                CState.windowControl.UpdateWinCalenderFilter(false);
                                CState.windowControl.RefreshPluginScheduleData();
                            }
                        }
                        obj = VisualTreeHelper.GetParent(obj);
                    }
                }
                catch (Exception ex)
                {
                    WriteLog.Write("btnOperateHandle", ex);
                }
            }

        }
    }
}
