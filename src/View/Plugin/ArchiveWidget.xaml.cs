using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Model;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Plugin
{
    /// <summary>
    /// ArchiveWidget.xaml 的交互逻辑
    /// </summary>
    public partial class ArchiveWidget : UserControl
    {
        /// <summary>
        /// Display settings for this widget, read by InitOrRefreshPageSetting and replaced when
        /// that method is given a new model.
        /// </summary>
        private ModelPlugin modelPlugin;

        /// <summary>
        /// Local copy of the lock flag; UpdatePageLock writes it together with MainGrid's own copy.
        /// </summary>
        private bool pageLock = false;

        /// <summary>
        /// Becomes true once filter arguments have been applied through InitOrRefreshData. While it
        /// is true, an empty tagList is left empty instead of being rebuilt, so the filter then
        /// hides every item.
        /// </summary>
        private bool IsFilter = false;

        private bool IsTodoFilter = true;

        /// <summary>
        /// When false, archived notes are not added to the list at all.
        /// </summary>
        private bool IsNoteFilter = true;

        /// <summary>
        /// Allow-list of tags. An item is shown only if one of its tags is in this list, or if it
        /// has no tags and CState.noTag is in the list. By default it holds CState.noTag plus every
        /// known tag key, so nothing is hidden.
        /// </summary>
        private List<string> tagList = new List<string>();

        /// <summary>
        /// Collection bound to listViewDone. It is cleared and refilled on each refresh rather than
        /// replaced, so the same instance stays bound.
        /// </summary>
        private SortableObservableCollection<ModelArchive> listBingArchive = new SortableObservableCollection<ModelArchive>();

        public ArchiveWidget(ModelPlugin param)
        {
            InitializeComponent();

            modelPlugin = param;
            // Starts unfiltered with every tag allowed, then applies the look, then fills the list
            // from the shared data.
            IsFilter = false;
            InitTagList();
            InitOrRefreshPageSetting();
            InitOrRefreshData();
        }

        public void UpdatePageLock(bool pageLock)
        {
            this.pageLock = pageLock;
            // MainGrid keeps its own lock flag, so both copies are updated together.
            MainGrid.pageLock = pageLock;
        }

        public void InitTagList()
        {
            // Clearing first keeps repeated calls from adding the same tags twice.
            tagList.Clear();
            // The no-tag marker is included so that items without any tag also pass CalcViewList
            // and CalcViewMemo.
            tagList.Add(CState.noTag);

            foreach (var kv in CState.appData.listBingObsTag)
            {
                tagList.Add(kv.Key);
            }
        }

        public void InitOrRefreshPageSetting(ModelPlugin param = null)
        {
            // With no argument the stored model is reused, so this method also simply re-applies
            // the current settings.
            if (param != null)
            {
                this.modelPlugin = param;
            }
            MainGrid.mFontSize = modelPlugin.FontSize;
            // The ellipse offset depends on the same FontSize that was just applied to MainGrid.
            SettingEllipseMargin();
            MainGrid.mFontColor = new SolidColorBrush(modelPlugin.FontColor);
            // Layout 0 gets wider outer margins and larger row gaps; any other value gets the
            // compact set. For example, the top margin is 16 versus 4, and the sub-row gap is 18
            // versus 8.
            if (modelPlugin.Layout == 0)
            {
                MainGrid.mBoardMarginMain = new Thickness(24, 16, 24, 0);
                MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 18);
                MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 24);
            }
            else
            {
                MainGrid.mBoardMarginMain = new Thickness(20, 4, 20, 0);
                MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 8);
                MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 20);
            }
        }

        private void SettingEllipseMargin()
        {
            // Maps the font size to the ellipse marker's top offset: 19–20 give 9, 17–18 give 8,
            // 15–16 give 6, and 14 gives 5. A size outside 14–20 leaves the margin as it was. For
            // example, 12 keeps whatever offset the previous size set.
            switch (modelPlugin.FontSize)
            {
                case 20:
                case 19:
                    MainGrid.mEllipseMargin = new Thickness(0, 9, 0, 0);
                    break;
                case 18:
                case 17:
                    MainGrid.mEllipseMargin = new Thickness(0, 8, 0, 0);
                    break;
                case 16:
                case 15:
                    MainGrid.mEllipseMargin = new Thickness(0, 6, 0, 0);
                    break;
                case 14:
                    MainGrid.mEllipseMargin = new Thickness(0, 5, 0, 0);
                    break;
                default:
                    break;
            }
        }

        public void RefreshLanguage()
        {
            // Works on the items already bound instead of rebuilding the list, so only their
            // formatted time text changes. Before the first bind, ItemsSource is not this type and
            // nothing happens.
            SortableObservableCollection<ModelArchive> source = listViewDone.ItemsSource as SortableObservableCollection<ModelArchive>;
            if (source != null)
            {
                foreach (ModelArchive item in source)
                {
                    item.RefreshTimeStr();
                }
            }
        }

        public void InitOrRefreshData(ArchiveFilterEventArgs args = null)
        {
            // A call from another thread is re-run synchronously on the UI thread, because the
            // bound collection and the list control belong to that thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => InitOrRefreshData(args)));
                return;
            }
            // Filter arguments are stored in the fields, so later refreshes made without arguments
            // keep using them.
            if (args != null)
            {
                this.IsTodoFilter = args.IsTodoFilter;
                this.IsNoteFilter = args.IsNoteFilter;
                // The list object from the arguments becomes the allow-list itself; it is
                // assigned, not copied.
                this.tagList = args.NoContainTagList;
                this.IsFilter = true;
            }
            else if (!IsFilter && tagList.Count == 0)
            {
                // Without an applied filter, an empty allow-list would hide every item, so it is
                // rebuilt to allow all tags.
                InitTagList();
            }

            // 数据清空
            listBingArchive.Clear();

            // 填充todo数据
            if (IsTodoFilter)
            {
                foreach (var item in CState.appData.appListData.listBingObsDoneNew)
                {
                    if (CalcViewList(item))
                    {
                        listBingArchive.Add(ChangeListToArchive(item));
                    }
                }
            }

            // 填充note数据
            if (IsNoteFilter)
            {
                foreach (var item in CState.appData.appMemoData.listBingObsArchiveNew)
                {
                    if (CalcViewMemo(item))
                    {
                        listBingArchive.Add(ChangeMemoToArchive(item));
                    }
                }
            }

            // 排序
            if (IsTodoFilter && IsNoteFilter)
            {
                // The list is sorted newest first only when both kinds are mixed; a single kind
                // keeps its source order. Reading done_timeEx.Value cannot fail here, because
                // CalcViewList and CalcViewMemo admit only items that have a done time.
                listBingArchive.SortDescending(k => k.done_timeEx.Value);
            }

            // 刷新时间显示
            RefreshTimeVisible();

            // 列表刷新
            if (this.Dispatcher.CheckAccess())
            {
                // Refresh is called as well as reassigning ItemsSource, so rows re-read values
                // such as isTimeVisible that were set directly on the items.
                listViewDone.ItemsSource = listBingArchive;
                listViewDone.Items.Refresh();
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    listViewDone.ItemsSource = listBingArchive;
                    listViewDone.Items.Refresh();
                });
            }
        }

        private void RefreshTimeVisible()
        {
            try
            {
                // Holds the day of the last row that showed its date, or MinValue until such a row
                // is found.
                DateTime dt = DateTime.MinValue;
                for (int i = 0; i < listBingArchive.Count; i++)
                {
                    if (listBingArchive[i].done_timeEx.HasValue)
                    {
                        // The first row, if it has a done time, shows its date and starts the
                        // first day group.
                        if (i == 0)
                        {
                            listBingArchive[i].isTimeVisible = true;
                            dt = listBingArchive[i].done_timeEx.Value;
                        }
                        else
                        {
                            // Only the calendar day is compared, so a row shows its date only when
                            // its day differs from the last shown date. For example, 5 Mar 18:00,
                            // 5 Mar 09:00 and 4 Mar 20:00 give visible, hidden, visible. Rows of
                            // one day merge only when they are adjacent.
                            if (dt.Year == listBingArchive[i].done_timeEx.Value.Year && dt.Month == listBingArchive[i].done_timeEx.Value.Month && dt.Day == listBingArchive[i].done_timeEx.Value.Day)
                            {
                                listBingArchive[i].isTimeVisible = false;
                            }
                            else
                            {
                                listBingArchive[i].isTimeVisible = true;
                                dt = listBingArchive[i].done_timeEx.Value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }

        private ModelArchive ChangeListToArchive(ModelList item)
        {
            string archive_id = item.list_id;
            string content = item.content;
            DateTime? done_timeEx = item.done_timeEx;

            ModelArchive archive = new ModelArchive();
            archive.is_list = true;
            archive.is_memo = false;
            archive.archive_id = archive_id;
            archive.content = content;
            archive.done_timeEx = done_timeEx;
            archive.isTimeVisible = item.isTimeVisible;
            archive.modelList = item;
            return archive;
        }

        /// <summary>
        /// Note counterpart of ChangeListToArchive, which also carries memo_name. archive_id holds
        /// memo_id, the key into listBingObsMemo.
        /// </summary>
        private ModelArchive ChangeMemoToArchive(ModelMemo item)
        {
            string archive_id = item.memo_id;
            string content = item.content;
            DateTime? done_timeEx = item.done_timeEx;
            string memo_name = item.memo_name;

            ModelArchive archive = new ModelArchive();
            archive.is_list = false;
            archive.is_memo = true;
            archive.archive_id = archive_id;
            archive.memo_name = memo_name;
            archive.content = content;
            archive.done_timeEx = done_timeEx;
            archive.isTimeVisible = item.isTimeVisible;
            archive.modelMemo = item;
            return archive;
        }

        private bool CalcViewList(ModelList item)
        {
            bool isView = false;
            if (item.done_timeEx.HasValue)
            {
                // 标签状态检查
                if (item.done_timeEx.HasValue)
                {
                    if (tagList == null || tagList.Count == 0)
                    {
                        // 标签筛选状态不对时不显示，包括无标签笔记也一起筛选出来
                        isView = false;
                    }
                    else
                    {
                        // 笔记无标签且筛选中有无标签项是
                        if (tagList.Contains(CState.noTag) && (item.tag_list == null || item.tag_list.Count == 0))
                        {
                            isView = true;
                        }
                        else if (item.tag_list != null)
                        {
                            foreach (var tag in item.tag_list)
                            {
                                if (tagList.Contains(tag))
                                {
                                    isView = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return isView;
        }

        /// <summary>
        /// Applies the same rule as CalcViewList to notes, so both kinds are filtered in the same
        /// way.
        /// </summary>
        private bool CalcViewMemo(ModelMemo item)
        {
            bool isView = false;
            if (item.done_timeEx.HasValue)
            {
                // 标签状态检查
                if (item.done_timeEx.HasValue)
                {
                    if (tagList == null || tagList.Count == 0)
                    {
                        // 标签筛选状态不对时不显示，包括无标签笔记也一起筛选出来
                        isView = false;
                    }
                    else
                    {
                        // 笔记无标签且筛选中有无标签项是
                        if (tagList.Contains(CState.noTag) && (item.tag_list == null || item.tag_list.Count == 0))
                        {
                            isView = true;
                        }
                        else if (item.tag_list != null)
                        {
                            foreach (var tag in item.tag_list)
                            {
                                if (tagList.Contains(tag))
                                {
                                    isView = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return isView;
        }

        private void DoneItem_DoubleClick(object sender, RoutedEventArgs e)
        {
            if (sender is uListDoneItem)
            {
                var item = sender as uListDoneItem;
                if (item != null)
                {
                    var model = item.DataContext as ModelArchive;
                    if (model != null && !string.IsNullOrEmpty(model.archive_id))
                    {
                        RecoverList(model);
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                else
                {
                    InitOrRefreshData();
                }
            }
        }

        private void DoneItem_BtnChange(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is uMemoDoneItem)
                {
                    var item = sender as uMemoDoneItem;
                    if (item != null)
                    {
                        var model = item.DataContext as ModelArchive;
                        if (model != null && !string.IsNullOrEmpty(model.archive_id))
                        {
                            RecoverMemo(model);
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                else if (sender is uListDoneItem)
                {
                    var item = sender as uListDoneItem;
                    if (item != null)
                    {
                        var model = item.DataContext as ModelArchive;
                        if (model != null && !string.IsNullOrEmpty(model.archive_id))
                        {
                            RecoverList(model);
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                LorroRix.Module.WriteLog.Write("Archive Recover", ex);
            }
        }

        /// <summary>
        /// Delete-button handler that dispatches by row type in the same way as DoneItem_BtnChange.
        /// Any exception is logged.
        /// </summary>
        private void DoneItem_BtnDelete(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is uMemoDoneItem)
                {
                    var item = sender as uMemoDoneItem;
                    if (item != null)
                    {
                        var model = item.DataContext as ModelArchive;
                        if (model != null && !string.IsNullOrEmpty(model.archive_id))
                        {
                            DeleteMemo(model);
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                else if (sender is uListDoneItem)
                {
                    var item = sender as uListDoneItem;
                    if (item != null)
                    {
                        var model = item.DataContext as ModelArchive;
                        if (model != null && !string.IsNullOrEmpty(model.archive_id))
                        {
                            DeleteList(model);
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
            }
            catch (Exception ex)
            {
                LorroRix.Module.WriteLog.Write("Archive Delete", ex);
            }
        }

        private void RecoverList(ModelArchive model)
        {
            try
            {
                // The item is looked up again by id in the shared dictionary, not read from the
                // row.
                if (CState.appData.dicModelListAll.ContainsKey(model.archive_id))
                {
                    var o = CState.appData.dicModelListAll[model.archive_id];
                    // Only state 1 is restored, and it becomes state 0. Clearing done_timeEx also
                    // keeps the item out of CalcViewList on the next refresh. Any other state
                    // means the row no longer matches the data, so the list is rebuilt from
                    // current data.
                    if (o.state == 1)
                    {
                        o.modify_timeEx = CMethod.GetDateTimeNow();
                        o.done_timeEx = null;
                        o.state = 0;
                        CState.appData.appListData.RecoverList(o);

                        // 刷新归档列表
                        CState.windowControl.RefreshPluginArchiveData();
                        // 刷新todo列表
                        CState.windowControl.RefreshPluginListData();
                        // 刷新日程日历是否存在当前todo待办
                        CState.windowControl.UpdateWinCalendarTodoList();
                        // 刷新筛选器数量
                        CState.windowControl.UpdateWinCalenderFilter(false);

                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                else
                {
                    // An id that is no longer known is handled by asking the window controller to
                    // refresh the archive view.
                    CState.windowControl.RefreshPluginArchiveData();
                }
            }
            catch
            {
                // Any failure falls back to rebuilding this list from the current data.
                InitOrRefreshData();
            }
        }

        private void RecoverMemo(ModelArchive model)
        {
            try
            {
                if (CState.appData.listBingObsMemo.ContainsKey(model.archive_id))
                {
                    var o = CState.appData.listBingObsMemo[model.archive_id];
                    if (o.state == 3)
                    {
                        o.modify_timeEx = CMethod.GetDateTimeNow();
                        o.done_timeEx = null;
                        o.state = 1;
                        CState.appData.appMemoData.RecoverMemo(o);

                        // 刷新归档列表
                        CState.windowControl.RefreshPluginArchiveData();
                        // 刷新笔记列表
                        CState.windowControl.RefreshPluginMemoData();
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                else
                {
                    CState.windowControl.RefreshPluginArchiveData();
                }
            }
            catch
            {
                InitOrRefreshData();
            }
        }

        private void DeleteList(ModelArchive model)
        {
            // When delete confirmation is enabled, the item is deleted only if the dialog returns
            // true. Cancelling or closing the dialog leaves the item unchanged.
            if (CState.appData.appSystemData.IsDeleteConfirm())
            {
                WinMessage msgWin = new WinMessage();
                msgWin.ShowMessage(ResourceUtils.GetResource("DeleteTodoTitleTip"), ResourceUtils.GetResource("DeleteCommonMsg"),
                    ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                var b = msgWin.ShowDialog();
                if (b.HasValue && b.Value)
                {
                    if (CState.appData.dicModelListAll.ContainsKey(model.archive_id))
                    {
                        var o = CState.appData.dicModelListAll[model.archive_id];
                        if (o != null && o.state == 1)
                        {
                            o.state = 2;
                            o.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.DeleteList(o);
                            CState.windowControl.RefreshPluginArchiveData();
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        CState.windowControl.RefreshPluginArchiveData();
                    }
                }
            }
            else
            {
                // Without confirmation, the same lookup and state change run immediately.
                if (CState.appData.dicModelListAll.ContainsKey(model.archive_id))

                {
                    var o = CState.appData.dicModelListAll[model.archive_id];
                    if (o != null && o.state == 1)
                    {
                        o.state = 2;
                        o.modify_timeEx = CMethod.GetDateTimeNow();
                        CState.appData.appListData.DeleteList(o);
                        CState.windowControl.RefreshPluginArchiveData();
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                else
                {
                    CState.windowControl.RefreshPluginArchiveData();
                }
            }
        }

        private void DeleteMemo(ModelArchive model)
        {
            // Same flow as DeleteList but for notes, using the note-specific title resource in the
            // confirmation dialog.
            if (CState.appData.appSystemData.IsDeleteConfirm())
            {
                WinMessage msgWin = new WinMessage();
                msgWin.ShowMessage(ResourceUtils.GetResource("DeleteNoteTip"), ResourceUtils.GetResource("DeleteCommonMsg"),
                    ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                var b = msgWin.ShowDialog();
                if (b.HasValue && b.Value)
                {
                    if (CState.appData.listBingObsMemo.ContainsKey(model.archive_id))
                    {
                        var o = CState.appData.listBingObsMemo[model.archive_id];
                        // A note must be in state 3 to be deleted, and it is moved to state 2.
                        if (o != null && o.state == 3)
                        {
                            o.state = 2;
                            o.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appMemoData.DeleteMemo(o);
                            CState.windowControl.RefreshPluginArchiveData();
                        }
                        else
                        {
                            InitOrRefreshData();
                        }
                    }
                    else
                    {
                        CState.windowControl.RefreshPluginArchiveData();
                    }
                }
            }
            else
            {
                if (CState.appData.listBingObsMemo.ContainsKey(model.archive_id))

                {
                    var o = CState.appData.listBingObsMemo[model.archive_id];
                    if (o != null && o.state == 3)
                    {
                        o.state = 2;
                        o.modify_timeEx = CMethod.GetDateTimeNow();
                        CState.appData.appMemoData.DeleteMemo(o);
                        CState.windowControl.RefreshPluginArchiveData();
                    }
                    else
                    {
                        InitOrRefreshData();
                    }
                }
                else
                {
                    CState.windowControl.RefreshPluginArchiveData();
                }
            }
        }
    }
}
