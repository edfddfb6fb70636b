/*
 * Shows one board's memos in a list box, where they can be added inline, edited, deleted,
 * archived, restored, pinned and reordered by dragging. InitOrRefreshData reads the shared
 * CState.appData stores and orders state 1 memos with pinned ones first. It filters them by the
 * board's tag rule, applies the board's saved sort list if it has one, and appends recently
 * archived memos when the board asks for them. The result lands in memoBingObs, which is
 * listViewMemo's ItemsSource. Row events change the bound ModelMemo, call the matching appMemoData
 * operation and ask CState.windowControl to refresh, while the add and edit flags hold off
 * rebuilds until a lost-focus event commits the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Plugin
{
    /// <summary>
    /// MemoWidget.xaml 的交互逻辑
    /// </summary>
    public partial class MemoWidget : UserControl
    {
        /// <summary>
        /// Remembers the row that DragOver last outlined, so the outline can be taken off when the
        /// pointer moves to another row or off the rows.
        /// </summary>
        private System.Windows.Controls.ListBoxItem _lastDragHoverItem = null;
        #region 绑定数据
        /// <summary>
        /// memo数据集绑定
        /// </summary>
        public SortableObservableCollection<ModelMemo> memoBingObs = new SortableObservableCollection<ModelMemo>();
        #endregion

        private ModelPlugin modelPlugin;
        private ModelBoardSetting boardSetting;
        private string boardId;
        private bool pageLock;
        /// <summary>
        /// Number of archived rows at the tail of memoBingObs. New placeholder rows are inserted in
        /// front of this tail, and the index arithmetic in AddNewMemoItem and CreateNewMemo depends
        /// on it matching the real tail length.
        /// </summary>
        private int ArchiveItemCount;
        /// <summary>
        /// The board's contain_tag list from the last refresh. CreateNewMemo and UpdateMemo reuse
        /// it to decide whether a saved memo stays visible, without a full rebuild.
        /// </summary>
        private List<string> filterTagList = new List<string>();

        /// <summary>
        /// While either status flag is set, InitOrRefreshData returns early, so outside refreshes
        /// cannot wipe the unsaved placeholder row or a memo that is being edited.
        /// </summary>
        private bool IsAddStatus;
        private bool IsEditStatus;
        /// <summary>
        /// Deep copy of the memo taken when editing starts. UpdateMemo puts it back if the user
        /// clears both title and content.
        /// </summary>
        private ModelMemo EditMemo;
        private bool IsMoving;
        /// <summary>
        /// Set by MemoItem_ContentKeyDown. After the commit in MemoItem_LostKeyboardFocus it starts
        /// another new memo; CreateNewMemo and UpdateMemo clear it when the text is blank, so blank
        /// rows do not chain.
        /// </summary>
        private bool IsEnterEvent;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="param"></param>
        /// <param name="boardId"></param>
        public MemoWidget(ModelPlugin param, string boardId)
        {
            // InitializeComponent must run first because both init methods write to MainGrid and
            // listViewMemo.
            InitializeComponent();

            // boardId has to be stored before the init calls, since InitOrRefreshData looks up the
            // board's note, setting and memos by this id.
            this.modelPlugin = param;
            this.boardId = boardId;
            this.InitOrRefreshPageSetting();
            this.InitOrRefreshData();
            // AddNewMemoItem and MemoItem_MemoEditStatus set this to false while a row is being
            // added or edited; the commit and cancel paths set it back to true.
            MainGrid.IsShowControl = true;
        }

        #region 页面显示

        /// <summary>
        /// 更新页面锁定
        /// </summary>
        /// <param name="pageLock"></param>
        public void UpdatePageLock(bool pageLock)
        {
            // Keeps the lock locally and passes the same value to MainGrid.
            this.pageLock = pageLock;
            MainGrid.pageLock = pageLock;
        }

        /// <summary>
        /// 都设置进来
        /// </summary>
        public void InitOrRefreshPageSetting(ModelPlugin param = null)
        {
            // Called with no argument, it reapplies the plugin settings it already holds, so it
            // can be used for a plain refresh.
            if (param != null)
            {
                modelPlugin = param;
            }

            this.MainGrid.boardId = boardId;
            this.MainGrid.mFontSize = modelPlugin.FontSize;
            // Runs after mFontSize is set, because the dot's top margin is picked from the same
            // FontSize.
            SettingEllipseMargin();
            this.MainGrid.mFontColor = new SolidColorBrush(modelPlugin.FontColor);

            // Layout 0 gets wider outer padding and larger bottom margins than any other layout
            // value; for example, the main margin is 24,16,24,0 against 20,4,20,0.
            if (modelPlugin.Layout == 0)
            {
                this.MainGrid.mBoardMarginMain = new Thickness(24, 16, 24, 0);
                this.MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 18);
                this.MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 80);
            }
            else
            {
                this.MainGrid.mBoardMarginMain = new Thickness(20, 4, 20, 0);
                this.MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 8);
                this.MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 68);
            }
        }

        /// <summary>
        /// 设置Ellipse margin
        /// </summary>
        private void SettingEllipseMargin()
        {
            // Maps font size to the dot's top offset in steps; for example, FontSize 17 gives a
            // top margin of 8. A size outside 14–20 leaves the previous mEllipseMargin unchanged.
            switch (modelPlugin.FontSize)
            {
                case 19:
                case 20:
                    MainGrid.mEllipseMargin = new Thickness(0, 9, 0, 0);
                    break;
                case 17:
                case 18:
                    MainGrid.mEllipseMargin = new Thickness(0, 8, 0, 0);
                    break;
                case 15:
                case 16:
                    MainGrid.mEllipseMargin = new Thickness(0, 6, 0, 0);
                    break;
                case 14:
                    MainGrid.mEllipseMargin = new Thickness(0, 5, 0, 0);
                    break;
            }
        }

        /// <summary>
        /// 刷新界面数据
        /// </summary>
        public void InitOrRefreshData(string param = null)
        {
            // Callers can come from other threads, so the call is re-run synchronously on the UI
            // thread before memoBingObs, which is bound to the list, is touched.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => InitOrRefreshData(param)));
                return;
            }
            if (param != null)
            {
                // A non-null argument switches the widget to another board before the rebuild.
                boardId = param;
            }

            try
            {
                // While a placeholder or an edit is in progress, the rebuild is skipped so the
                // unsaved row stays on screen; the commit or cancel path calls this again later.
                if (IsAddStatus || IsEditStatus)
                    return;

                // An unknown board leaves the current rows as they are, because the return comes
                // before Clear.
                if (!CState.appData.listBingObsNote.ContainsKey(boardId))
                    return;

                // The list is rebuilt from scratch each time. Rows are added back in the order
                // pinned, then active, then archived, and ArchiveItemCount is reset so it counts
                // only this pass.
                memoBingObs.Clear();

                this.ArchiveItemCount = 0;

                //获取看板配置
                this.boardSetting = CState.appData.appBoardData.GetBoardSetting(boardId);

                //页面显示
                //显示memo标签
                this.MainGrid.mHiddenTag = this.boardSetting.HiddenMemoTag;

                // Saved manual order of memo ids for this board, written by DropListBoxEvent. When
                // it is empty, the list falls back to creation order.
                List<string> list_sort_result = CState.appData.listBingObsNote[boardId].list_sort_resultEx;

                //筛选
                filterTagList.Clear();
                List<string> filterList = new List<string>();
                // Without a filter rule, both lists stay empty, so every memo passes the tag test
                // and no archived rows are added.
                if (CState.appData.listBingObsNote[boardId].board_filter_rule_TagList != null)
                {
                    filterTagList = CState.appData.listBingObsNote[boardId].board_filter_rule_TagList.contain_tag;
                    filterList = CState.appData.listBingObsNote[boardId].board_filter_rule_TagList.contain_list;
                }

                // Collects state 1 memos from the global store: pinned ones ordered by stick time
                // first, then unpinned ones ordered by creation time. Memos of any board are
                // gathered; only the tag filter narrows them.
                SortableObservableCollection<ModelMemo> listAllMemo = new SortableObservableCollection<ModelMemo>();

                //优先加载置顶物料
                foreach (var item in CState.appData.listBingObsMemo.Where(itemData => itemData.Value.state == 1
                    && itemData.Value.IsStick == true).OrderBy(itemData => itemData.Value.stick_timeEx).Select(itemData => itemData.Value))
                {
                    listAllMemo.Add(item);
                }

                //非置顶物料
                foreach (var item in CState.appData.listBingObsMemo.Where(itemData => itemData.Value.state == 1
                    && itemData.Value.IsStick == false).OrderBy(itemData => itemData.Value.create_timeEx).Select(itemData => itemData.Value))
                {
                    listAllMemo.Add(item);
                }

                // With no saved order, the combined list is added as it is after tag filtering.
                // Otherwise the three-pass sort-list method decides the positions.
                if (list_sort_result.Count == 0)
                {
                    //按创建时间进行排序
                    FilterAndBingMemoData(filterTagList, listAllMemo);
                }
                else
                {
                    FilterAndBingMemoDataBySort(filterTagList, list_sort_result, listAllMemo);
                }

                //归档
                if (filterList.Contains("2"))
                {
                    // The contain_list entry "2" turns on archived rows. Only state 3 memos whose
                    // done time, after time-zone conversion, is within the last 24 hours are
                    // added, ordered by done time and then creation time. For example, a memo done
                    // 5 hours ago is shown, while one done 30 hours ago is not.
                    var archive_data = new SortableObservableCollection<ModelMemo>(CState.appData.listBingObsMemo.Where(itemData =>
                    itemData.Value.state == 3 && itemData.Value.done_timeEx != null &&
                    TimeZoneUtils.ConversionTimeZone(itemData.Value.done_timeEx.Value) >= DateTime.Now.AddDays(-1))
                    .OrderBy(itemData => itemData.Value.done_timeEx == null ? CState.dateNullDefault : itemData.Value.done_timeEx.Value)
                    .ThenBy(itemData => itemData.Value.create_timeEx).Select(itemData => itemData.Value));

                    // The return value is the number of archived rows actually added after tag
                    // filtering, so the tail length stays correct even when the filter drops some
                    // archived memos.
                    ArchiveItemCount = FilterAndBingMemoData(filterTagList, archive_data);
                }

                if (this.Dispatcher.CheckAccess())
                {
                    // Rebinding and calling Items.Refresh make the list redraw rows whose bound
                    // models changed in place.
                    this.listViewMemo.ItemsSource = this.memoBingObs;
                    listAllMemo.Clear();
                    this.listViewMemo.Items.Refresh();
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        this.listViewMemo.ItemsSource = this.memoBingObs;
                        listAllMemo.Clear();
                        this.listViewMemo.Items.Refresh();
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure during the rebuild is logged and swallowed, which can leave
                // memoBingObs partly filled.
                WriteLog.Write("MemoWidget.InitOrRefreshData", ex);
            }
        }

        /// <summary>
        /// 筛选及添加memo
        /// </summary>
        /// <param name="filterTags"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private int FilterAndBingMemoData(List<string> filterTags, SortableObservableCollection<ModelMemo> data)
        {
            // Appends every memo in data that passes the tag rule to memoBingObs, keeps its order,
            // and returns how many were appended.
            int count = 0;

            foreach (var item in data)
            {
                bool IsValid = false;
                // The checks run in order. An empty or null filter, or one containing
                // CState.allTag, admits everything. CState.noTag admits memos whose tag list is
                // null or empty. Otherwise the memo needs at least one tag that is in the filter.
                if (filterTags == null || filterTags.Count == 0)
                {
                    IsValid = true;
                }
                else if (filterTags.Contains(CState.allTag))
                {
                    IsValid = true;
                }
                else if (item.tag_list == null && filterTags.Contains(CState.noTag))
                {
                    IsValid = true;
                }
                else if (item.tag_list != null && item.tag_list.Count == 0 && filterTags.Contains(CState.noTag))
                {
                    IsValid = true;
                }
                else if (item.tag_list != null)
                {
                    // For example, with filter {a, b} and memo tags {c, b}, the match on b admits
                    // the memo. A memo with an empty tag list is rejected when noTag is not in the
                    // filter, because this loop has nothing to check.
                    foreach (var itag in item.tag_list)
                    {
                        if (filterTags.Contains(itag))
                        {
                            IsValid = true;
                            break;
                        }
                    }
                }

                if (IsValid)
                {
                    memoBingObs.Add(item);
                    count += 1;
                }
            }

            return count;
        }

        /// <summary>
        /// 筛选及添加memo（先添加置顶物料，再按排序表添加，最后添加不在排序表中的物料）
        /// </summary>
        /// <param name="filterTags"></param>
        /// <param name="sortList"></param>
        /// <param name="data"></param>
        private void FilterAndBingMemoDataBySort(List<string> filterTags, List<string> sortList, SortableObservableCollection<ModelMemo> data)
        {
            // First pass: pinned memos that pass the tag rule, in the order data already holds,
            // which is by stick time.
            foreach (var item in data)
            {
                bool IsValid = false;
                if (filterTags == null || filterTags.Count == 0)
                {
                    IsValid = true;
                }
                else if (filterTags.Contains(CState.allTag))
                {
                    IsValid = true;
                }
                else if (item.tag_list == null && filterTags.Contains(CState.noTag))
                {
                    IsValid = true;
                }
                else if (item.tag_list != null && item.tag_list.Count == 0 && filterTags.Contains(CState.noTag))
                {
                    IsValid = true;
                }
                else if (item.tag_list != null)
                {
                    foreach (var itag in item.tag_list)
                    {
                        if (filterTags.Contains(itag))
                        {
                            IsValid = true;
                            break;
                        }
                    }
                }

                // The pinned test here uses IsStick, while the second pass uses stick_timeEx; the
                // two passes do not share one pinned check.
                if (IsValid && item.IsStick)
                {
                    memoBingObs.Add(item);
                }
            }

            //加载存在排序表中的物料
            //1.通过排序表中筛选出物料，并根据排序表的下标
            var query = data
                .SelectMany(item => sortList, (item, item2) => new { item, item2 })
                .Where(a => a.item2 == a.item.memo_id && (a.item.stick_timeEx == null || a.item.stick_timeEx.Value <= CState.dateNull)
                    && IsShowInCurrentList(filterTags, a.item))
                .OrderBy(a => sortList.IndexOf(a.item2)) // 使用 sortList.IndexOf() 排序
                .Select(a => a.item);

            // Second pass: the query pairs each memo with each sort-list id, keeps the pairs where
            // they match for memos without a stick time that pass the filter, and orders them by
            // position in the list. For example, sortList [m3, m1] with unpinned m1, m2, m3 gives
            // m3, m1 here. An id listed twice yields two pairs and so two rows.
            memoBingObs.AddRange(query.ToList());//追加到末尾

            //加载未置顶的物料
            foreach (var item in data)
            {
                bool IsValid = false;
                if (filterTags == null || filterTags.Count == 0)
                {
                    IsValid = true;
                }
                else if (filterTags.Contains(CState.allTag))
                {
                    IsValid = true;
                }
                else if (item.tag_list == null && filterTags.Contains(CState.noTag))
                {
                    IsValid = true;
                }
                else if (item.tag_list != null && item.tag_list.Count == 0 && filterTags.Contains(CState.noTag))
                {
                    IsValid = true;
                }
                else if (item.tag_list != null)
                {
                    foreach (var itag in item.tag_list)
                    {
                        if (filterTags.Contains(itag))
                        {
                            IsValid = true;
                            break;
                        }
                    }
                }

                // Third pass: unpinned, filtered memos whose ids are missing from the sort list
                // are appended in data order; in the example above, this adds m2 after m3 and m1.
                if (IsValid && !item.IsStick && !sortList.Contains(item.memo_id))
                {
                    memoBingObs.Add(item);
                }
            }
        }
        #endregion

        #region 页面事件
        /// <summary>
        /// 创建memo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Content_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the empty content area starts a new memo. The event is marked handled so it
            // does not also reach parent handlers.
            AddNewMemoItem();
            e.Handled = true;
        }

        /// <summary>
        /// 递归查找指定的控件
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tarElem"></param>
        /// <returns></returns>
        private T SearchVisualTree<T>(DependencyObject tarElem) where T : DependencyObject
        {
            // Depth-first, pre-order search that returns the first descendant of type T, or null.
            // A leaf or a null element ends its branch with null, and the search then moves on to
            // the next sibling.
            if (tarElem != null)
            {
                int chldCnt = VisualTreeHelper.GetChildrenCount(tarElem);
                if (chldCnt == 0)
                {
                    return null;
                }

                for (int i = 0; i < chldCnt; i++)
                {
                    DependencyObject tmpElem = VisualTreeHelper.GetChild(tarElem, i);
                    if (tmpElem != null && tmpElem is T)
                    {
                        return (T)tmpElem;
                    }
                    else
                    {
                        T elemResult = this.SearchVisualTree<T>(tmpElem);
                        if (elemResult != null)
                        {
                            return elemResult;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 创建物料
        /// </summary>
        private void AddNewMemoItem()
        {
            // Clearing focus first makes any memo that still holds focus get its lost-focus
            // handling before the new row is added.
            Keyboard.ClearFocus();
            // An empty memo_id marks the row as an unsaved placeholder; CreateNewMemo gives it a
            // real id only if the user typed something.
            ModelMemo model = new ModelMemo
            {
                memo_id = "",
                memo_name = "",
                memo_type = 1,
                state = 1,
                content = "",
                tag_list = GetNewItemTagList(),
                is_new_memo = true,
                board_id = boardId
            };

            // With no archived tail, the placeholder goes to the very end. Otherwise it is
            // inserted just before the archived rows.
            if (this.ArchiveItemCount == 0)
            {
                IsAddStatus = true;
                MainGrid.IsShowControl = false;
                memoBingObs.Add(model);
                GetListBoxScrollViewer(listViewMemo)?.ScrollToEnd();
            }
            else
            {
                IsAddStatus = true;
                MainGrid.IsShowControl = false;
                // For example, with 5 active and 2 archived rows, Count is 7, so the placeholder
                // lands at index 5, between the active and archived rows.
                memoBingObs.Insert(memoBingObs.Count - ArchiveItemCount, model);

                if (listViewMemo.Items.Count > 0)
                {
                    // After the insert, Items.Count is 8 in that example, so geo is 6, the first
                    // archived row just below the placeholder. That row is selected and scrolled
                    // into view.
                    int geo = this.listViewMemo.Items.Count - ArchiveItemCount;
                    listViewMemo.SelectedIndex = geo;
                    listViewMemo.ScrollIntoView(this.listViewMemo.Items[geo]);
                }
            }
        }

        /// <summary>
        /// 获取 ListBox 中的 ScrollViewer
        /// </summary>
        /// <param name="listBox"></param>
        /// <returns></returns>
        private ScrollViewer GetListBoxScrollViewer(ListBox listBox)
        {
            // The lookup expects the ListBox template root to be a Border whose first child is the
            // ScrollViewer. If the template has not produced children yet, it returns null and
            // ScrollToEnd is skipped by the null-conditional call.
            if (VisualTreeHelper.GetChildrenCount(listBox) > 0)
            {
                var border = VisualTreeHelper.GetChild(listBox, 0) as Border;
                return VisualTreeHelper.GetChild(border, 0) as ScrollViewer;
            }
            return null;
        }

        /// <summary>
        /// 获取新物料的标签集合
        /// </summary>
        /// <returns></returns>
        private List<string> GetNewItemTagList()
        {
            // New memos take the board's filter tags, so they stay visible under the filter that
            // is active.
            if (!CState.appData.listBingObsNote.ContainsKey(boardId))
            {
                return new List<string>();
            }

            var AttributeTagList = CState.appData.listBingObsNote[boardId].board_filter_rule_TagList.contain_tag;
            if (AttributeTagList == null || AttributeTagList.Count == 0)
            {
                return new List<string>();
            }

            // The allTag and noTag markers are filter modes, not real tags, so a new memo gets no
            // tags when the filter holds either one.
            if (AttributeTagList.Contains(CState.allTag))
            {
                return new List<string>();
            }
            if (AttributeTagList.Contains(CState.noTag))
            {
                return new List<string>();
            }

            // The list returned is the board's own contain_tag instance.
            return AttributeTagList;
        }

        #endregion

        #region memo子页面事件
        private void MemoItem_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels an add by clearing IsAddStatus so the rebuild is no longer blocked;
            // the rebuild then drops the unsaved placeholder. IsEditStatus is left set, so during
            // an edit the refresh still returns early.
            if (e.Key == Key.Escape)
            {
                this.IsAddStatus = false;
                MainGrid.IsShowControl = true;
                this.InitOrRefreshData();
            }

            // Left unhandled, so the key keeps routing to other handlers.
            e.Handled = false;
        }

        private void MemoItem_MemoEditStatus(object sender, RoutedEventArgs e)
        {
            this.IsEditStatus = true;
            MainGrid.IsShowControl = false;

            uMemoItem uMemo = sender as uMemoItem;
            if (uMemo != null)
            {
                // The JSON round-trip produces a separate object, so typing into the bound model
                // does not change the snapshot UpdateMemo may need to put back.
                EditMemo = StringUtil.DeepCopyJson<ModelMemo>(uMemo.DataContext as ModelMemo);
            }
        }

        /// <summary>
        /// 删除memo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemoItem_BtnDelete(object sender, RoutedEventArgs e)
        {
            uMemoItem main = sender as uMemoItem;
            if (main != null)
            {
                ModelMemo model = main.DataContext as ModelMemo;
                if (model != null)
                {
                    //判断是否弹出二次确认窗口
                    if (CState.appData.appSystemData.IsDeleteConfirm())
                    {
                        // When delete confirmation is on, the memo is removed only if the dialog
                        // returns true; cancelling or closing it leaves the memo and the list
                        // untouched.
                        WinMessage win = new WinMessage();
                        win.ShowMessage(ResourceUtils.GetResource("DeleteNoteTip"), ResourceUtils.GetResource("DeleteCommonMsg"),
                        ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                        var ret_result = win.ShowDialog();
                        if (ret_result.HasValue && ret_result.Value)
                        {
                            // Only memos present in the global store are deleted. A placeholder
                            // with no saved id, or a stale row, causes a rebuild instead.
                            if (CState.appData.listBingObsMemo.ContainsKey(model.memo_id))
                            {
                                // The memo is marked state 2 with a fresh modify time before
                                // DeleteMemo is called, and the window controller is then asked to
                                // refresh memo views rather than this list being edited directly.
                                model.state = 2;
                                model.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appMemoData.DeleteMemo(model);
                                //刷新归档页面
                                CState.windowControl.RefreshPluginMemoData();
                            }
                            else
                            {
                                // A memo missing from the store triggers a rebuild from the store.
                                this.InitOrRefreshData();
                            }
                        }
                    }
                    else
                    {
                        // Same delete path as above, without the confirmation dialog.
                        if (CState.appData.listBingObsMemo.ContainsKey(model.memo_id))
                        {
                            model.state = 2;
                            model.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appMemoData.DeleteMemo(model);
                            //刷新归档页面
                            CState.windowControl.RefreshPluginMemoData();
                        }
                        else
                        {
                            this.InitOrRefreshData();
                        }
                    }
                }
                else
                {
                    // If the row has no ModelMemo, or the sender is not a memo row, the list is
                    // rebuilt instead.
                    this.InitOrRefreshData();
                }
            }
            else
            {
                this.InitOrRefreshData();
            }
        }

        /// <summary>
        /// 归档memo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemoItem_BtnDone(object sender, RoutedEventArgs e)
        {
            uMemoItem main = sender as uMemoItem;
            if (main != null)
            {
                ModelMemo model = main.DataContext as ModelMemo;
                if (model != null)
                {
                    if (CState.appData.listBingObsMemo.ContainsKey(model.memo_id))
                    {
                        // Marks the memo state 3 and gives it one timestamp for both modify and
                        // done times. The done time is what the 24-hour archive window in
                        // InitOrRefreshData checks.
                        model.state = 3;
                        model.modify_timeEx = model.done_timeEx = CMethod.GetDateTimeNow();
                        CState.appData.appMemoData.DoneMemo(model);

                        //刷新物料列表
                        CState.windowControl.RefreshPluginMemoData();
                        // Both the memo view and the archive view are refreshed, because the memo
                        // moves from one to the other.
                        CState.windowControl.RefreshPluginArchiveData();
                    }
                    else
                    {
                        this.InitOrRefreshData();
                    }
                }
                else
                {
                    this.InitOrRefreshData();
                }
            }
            else
            {
                this.InitOrRefreshData();
            }
        }

        /// <summary>
        /// 置顶memo
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemoItem_BtnStick(object sender, RoutedEventArgs e)
        {
            // The pin request's target flag comes from the event arguments, not from the model.
            ListOperationEventArgs ax = e as ListOperationEventArgs;

            uMemoItem main = sender as uMemoItem;

            if (main != null)
            {
                ModelMemo model = main.DataContext as ModelMemo;
                // A placeholder with an empty id cannot be pinned and only causes a rebuild.
                if (model != null && !string.IsNullOrEmpty(model.memo_id))
                {
                    this.StickMemo(model, ax.IsStick);
                }
                else
                {
                    this.InitOrRefreshData();
                }
            }
            else
            {
                this.InitOrRefreshData();
            }
        }

        /// <summary>
        /// memo内容按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemoItem_ContentKeyDown(object sender, RoutedEventArgs e)
        {
            ListOperationEventArgs ax = e as ListOperationEventArgs;
            // KeyDownType 1 makes the list box take focus for a moment, so the memo loses keyboard
            // focus and its lost-focus handler commits it. IsEnterEvent then chains a new memo.
            if (ax.KeyDownType == 1)
            {
                IsEnterEvent = true;
                // Focusable is turned on only long enough for Focus to succeed and is then turned
                // off again; clearing the selection keeps no row highlighted.
                listViewMemo.Focusable = true;
                listViewMemo.Focus();
                listViewMemo.SelectedIndex = -1;
                listViewMemo.Focusable = false;
            }
        }

        /// <summary>
        /// memo控件失去焦点事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MemoItem_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            uMemoItem main = sender as uMemoItem;

            // Commits happen only when the row reports IsLeaveMemo. The add and edit flags decide
            // whether the row is created or updated, and each flag is cleared after its commit.
            if (main != null && main.IsLeaveMemo)
            {
                if (IsAddStatus)
                {
                    CreateNewMemo(main);
                    MainGrid.IsShowControl = true;
                    IsAddStatus = false;
                }
                else if (IsEditStatus)
                {
                    UpdateMemo(main);
                    MainGrid.IsShowControl = true;
                    IsEditStatus = false;
                }

                // This runs after the flags are cleared, so AddNewMemoItem can set IsAddStatus
                // again for the next row.
                if (IsEnterEvent)
                {
                    //创建或修改后如果是回车事件则接着创建新物料
                    AddNewMemoItem();
                    IsEnterEvent = false;
                }
            }
        }

        private void MemoArchiveItem_BtnDelete(object sender, RoutedEventArgs e)
        {
            uMemoArchiveItem main = sender as uMemoArchiveItem;
            if (main != null)
            {
                ModelMemo model = main.DataContext as ModelMemo;
                if (model != null)
                {
                    //判断是否弹出二次确认窗口
                    if (CState.appData.appSystemData.IsDeleteConfirm())
                    {
                        WinMessage win = new WinMessage();
                        win.ShowMessage(ResourceUtils.GetResource("DeleteNoteTip"), ResourceUtils.GetResource("DeleteCommonMsg"),
                        ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                        var ret_result = win.ShowDialog();
                        if (ret_result.HasValue && ret_result.Value)
                        {
                            if (CState.appData.listBingObsMemo.ContainsKey(model.memo_id))
                            {
                                // Deleting from the archived tail follows the same path as
                                // deleting an active memo, including the state 2 mark and the
                                // refresh request.
                                model.state = 2;
                                model.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appMemoData.DeleteMemo(model);
                                //刷新memo列表
                                CState.windowControl.RefreshPluginMemoData();
                            }
                            else
                            {
                                this.InitOrRefreshData();
                            }
                        }
                    }
                    else
                    {
                        if (CState.appData.listBingObsMemo.ContainsKey(model.memo_id))
                        {
                            model.state = 2;
                            model.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appMemoData.DeleteMemo(model);
                            //刷新memo列表
                            CState.windowControl.RefreshPluginMemoData();
                        }
                        else
                        {
                            this.InitOrRefreshData();
                        }
                    }
                }
                else
                {
                    // If the row has no ModelMemo, or the sender is not an archive row, the list
                    // is rebuilt instead.
                    this.InitOrRefreshData();
                }
            }
            else
            {
                this.InitOrRefreshData();
            }
        }

        private void MemoArchiveItem_BtnDone(object sender, RoutedEventArgs e)
        {
            uMemoArchiveItem main = sender as uMemoArchiveItem;
            if (main != null)
            {
                ModelMemo model = main.DataContext as ModelMemo;
                if (model != null)
                {
                    if (CState.appData.listBingObsMemo.ContainsKey(model.memo_id))
                    {
                        // Restoring sets the memo back to state 1 and clears done_timeEx, so it
                        // drops out of the archive query and shows up again among active memos.
                        model.state = 1;
                        model.modify_timeEx = CMethod.GetDateTimeNow();
                        model.done_timeEx = null;
                        CState.appData.appMemoData.RecoverMemo(model);

                        //刷新物料列表
                        CState.windowControl.RefreshPluginMemoData();
                        // Both views are refreshed so the memo leaves the archive list and
                        // reappears in the memo list.
                        CState.windowControl.RefreshPluginArchiveData();
                    }
                    else
                    {
                        this.InitOrRefreshData();
                    }
                }
                else
                {
                    this.InitOrRefreshData();
                }
            }
            else
            {
                this.InitOrRefreshData();
            }
        }
        #endregion

        #region 私有函数
        /// <summary>
        /// 创建物料
        /// </summary>
        /// <param name="uMemo"></param>
        private void CreateNewMemo(uMemoItem uMemo)
        {
            if (uMemo != null)
            {
                // If both title and content are blank, nothing is saved; the placeholder is
                // removed and the list scrolls back to the top.
                if (string.IsNullOrEmpty(uMemo.TxtMemoTitle.Text.Trim()) && string.IsNullOrEmpty(uMemo.TxtMemoContent.Text.Trim()))
                {
                    this.IsEnterEvent = false;
                    if (this.ArchiveItemCount == 0)
                    {
                        // The row is removed only if it is still unsaved, which is checked by its
                        // empty id, so a saved last row is not taken out.
                        if (string.IsNullOrEmpty(memoBingObs[memoBingObs.Count - 1].memo_id))
                        {
                            memoBingObs.RemoveAt(memoBingObs.Count - 1);
                        }

                        if (this.listViewMemo.Items.Count > 0)
                        {
                            listViewMemo.SelectedIndex = 0;
                            listViewMemo.ScrollIntoView(this.listViewMemo.Items[0]);
                        }
                    }
                    else
                    {
                        // The placeholder sits just before the archived tail. For example, with
                        // Count 8 and ArchiveItemCount 2, geo is 5.
                        int geo = memoBingObs.Count - ArchiveItemCount - 1;
                        if (string.IsNullOrEmpty(memoBingObs[geo].memo_id))
                        {
                            memoBingObs.RemoveAt(geo);
                        }

                        if (this.listViewMemo.Items.Count > 0)
                        {
                            listViewMemo.SelectedIndex = 0;
                            listViewMemo.ScrollIntoView(this.listViewMemo.Items[0]);
                        }
                    }
                }
                else
                {
                    ModelMemo model = uMemo.DataContext as ModelMemo;
                    if (model != null)
                    {
                        // Tags, title and content are copied from the row's controls into the
                        // bound model, with title and content trimmed.
                        model.tag_list = uMemo.chooseTags;
                        model.memo_name = uMemo.TxtMemoTitle.Text.Trim();
                        model.content = uMemo.TxtMemoContent.Text.Trim();

                        if (string.IsNullOrEmpty(model.memo_id))
                        {
                            // A new memo gets a prefixed id from CMethod.GetTimestampNewGuid and
                            // matching create and modify times. Only then is it passed to
                            // CreateMemo.
                            model.memo_id = CMethod.GetTimestampNewGuid(CString.Note_Prefix);
                            model.state = 1;
                            model.modify_timeEx = model.create_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appMemoData.CreateMemo(model);

                            // The placeholder row is removed and the saved model is put back in
                            // the same slot only if it passes the current tag filter. Otherwise it
                            // disappears from this view.
                            if (this.ArchiveItemCount == 0)
                            {
                                memoBingObs.RemoveAt(memoBingObs.Count - 1);
                                if (IsShowInCurrentList(filterTagList, model))
                                {
                                    memoBingObs.Add(model);
                                }
                            }
                            else
                            {
                                int geo = memoBingObs.Count - ArchiveItemCount - 1;
                                memoBingObs.RemoveAt(geo);
                                if (IsShowInCurrentList(filterTagList, model))
                                {
                                    memoBingObs.Insert(geo, model);
                                }
                            }

                            // Other memo views are refreshed so the new memo appears there too.
                            CState.windowControl.RefreshPluginMemoData();
                        }
                    }
                }
            }
            else
            {
                this.InitOrRefreshData();
            }
        }

        /// <summary>
        /// 修改物料
        /// </summary>
        /// <param name="uMemo"></param>
        private void UpdateMemo(uMemoItem uMemo)
        {
            if (uMemo != null)
            {
                ModelMemo model = uMemo.DataContext as ModelMemo;
                // The row's position is found by instance, so the updated or restored model goes
                // back into the same slot.
                int geo = memoBingObs.IndexOf(model);
                if (string.IsNullOrEmpty(uMemo.TxtMemoTitle.Text.Trim()) && string.IsNullOrEmpty(uMemo.TxtMemoContent.Text.Trim()))
                {
                    this.IsEnterEvent = false;
                    // If both title and content were cleared, the row is replaced by the snapshot
                    // taken when editing began, and nothing is saved.
                    memoBingObs.RemoveAt(geo);
                    memoBingObs.Insert(geo, EditMemo);
                }
                else
                {
                    if (model != null)
                    {
                        model.tag_list = uMemo.chooseTags;
                        model.memo_name = uMemo.TxtMemoTitle.Text.Trim();
                        model.content = uMemo.TxtMemoContent.Text.Trim();
                        model.modify_timeEx = CMethod.GetDateTimeNow();
                        // The edit is saved through ModifyMemo with a new modify time. It is saved
                        // even if the memo no longer matches the filter and is hidden here.
                        CState.appData.appMemoData.ModifyMemo(model);

                        // Removing and reinserting at the same index makes the list redraw the
                        // row; the model is left out if it no longer passes the tag filter.
                        memoBingObs.RemoveAt(geo);
                        if (IsShowInCurrentList(filterTagList, model))
                        {
                            memoBingObs.Insert(geo, model);
                        }

                        CState.windowControl.RefreshPluginMemoData();
                    }
                }
            }
            else
            {
                this.InitOrRefreshData();
            }
        }

        /// <summary>
        /// 判断memo是否应该显示在当前列表中
        /// </summary>
        /// <param name="filterTags"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        private bool IsShowInCurrentList(List<string> filterTags, ModelMemo model)
        {
            bool IsValid = false;
            // Applies the same tag rule as the filtering passes to a single memo, so rows created
            // or edited in place follow the same visibility rule as a full rebuild.
            if (filterTags == null || filterTags.Count == 0)
            {
                IsValid = true;
            }
            else if (filterTags.Contains(CState.allTag))
            {
                IsValid = true;
            }
            else if (model.tag_list == null && filterTags.Contains(CState.noTag))
            {
                IsValid = true;
            }
            else if (model.tag_list != null && model.tag_list.Count == 0 && filterTags.Contains(CState.noTag))
            {
                IsValid = true;
            }
            else if (model.tag_list != null)
            {
                foreach (var itag in model.tag_list)
                {
                    if (filterTags.Contains(itag))
                    {
                        IsValid = true;
                        break;
                    }
                }
            }

            return IsValid;
        }

        /// <summary>
        /// 是否置顶
        /// </summary>
        /// <param name="item"></param>
        /// <param name="IsStick"></param>
        private void StickMemo(ModelMemo item, bool IsStick)
        {
            // Pinning acts only on a known state 1 memo whose stored IsStick equals the flag from
            // the event; in every other case the list is rebuilt.
            if (CState.appData.listBingObsMemo.ContainsKey(item.memo_id))
            {
                if (CState.appData.listBingObsMemo[item.memo_id].state == 1)
                {
                    if (CState.appData.listBingObsMemo[item.memo_id].IsStick == IsStick)
                    {
                        item.modify_timeEx = CMethod.GetDateTimeNow();

                        // A true flag unpins the memo by resetting its stick time to
                        // CState.dateNullDefault and calling UnStickMemo. A false flag pins it
                        // with the current time through StickMemo.
                        if (IsStick)
                        {
                            item.stick_timeEx = CState.dateNullDefault;
                            CState.appData.appMemoData.UnStickMemo(item);
                        }
                        else
                        {
                            item.stick_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appMemoData.StickMemo(item);
                        }
                        // The list is not changed here; the window controller's refresh is relied
                        // on to move the row to its new place.
                        CState.windowControl.RefreshPluginMemoData();
                    }
                    else
                    {
                        this.InitOrRefreshData();
                    }
                }
                else
                {
                    this.InitOrRefreshData();
                }
            }
            else
            {
                this.InitOrRefreshData();
            }
        }
        #endregion

        #region memo物料排序
        private void listViewMemo_MouseMove(object sender, MouseEventArgs e)
        {
            ListBox dataGrid = sender as ListBox;

            // Dragging starts only when the left button is held over the Ellipse named
            // EllipsePoint, the row's drag handle, and it uses the selected row, so the row must
            // already be selected.
            if (e.LeftButton == MouseButtonState.Pressed && e.OriginalSource is Ellipse)
            {
                Ellipse block = e.OriginalSource as Ellipse;
                if (block != null && block.Name == "EllipsePoint")
                {
                    IsMoving = true;
                    var index = dataGrid.SelectedIndex;
                    if (dataGrid.Items.Count > index && index >= 0)
                    {
                        //获取拖动元素
                        var entity = dataGrid.ItemContainerGenerator.ContainerFromIndex(index);

                        var model = dataGrid.SelectedItem as ModelMemo;
                        // Only state 1 memos without a stick time can be dragged, which keeps
                        // pinned rows fixed at the top.
                        if (model != null && model.state == 1 &&
                            (model.stick_timeEx == null || model.stick_timeEx.Value <= CState.dateNullDefault))
                        {
                            try
                            {
                                //创建拖拽数据
                                var data = new DataObject(typeof(ModelMemo), model);
                                //开启拖动准备进行拖动操作
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        // DoDragDrop is deferred with BeginInvoke so this
                                        // mouse-move handler returns first. Any error during the
                                        // drag is swallowed.
                                        DragDrop.DoDragDrop(dataGrid, data, DragDropEffects.Move);
                                    }
                                    catch (Exception) { }
                                }));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }
            }
        }

        private void listViewMemo_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Errors from the drop, such as a failed Move, are logged and the list is left as
                // it was.
                DropListBoxEvent<ModelMemo>(e, listViewMemo, memoBingObs);
            }
            catch (Exception ex)
            {
                WriteLog.Write("Memo Drop", ex);
            }
        }

        private void DropListBoxEvent<T>(DragEventArgs e, ListBox dgDir, SortableObservableCollection<T> listDir) where T : class
        {
            // A drop that does not carry a ModelMemo is ignored.
            if (e.Data.GetDataPresent(typeof(T)))
            {
                //1、得到降落的行的index
                int nIndex = -1;
                for (int i = 0; i < dgDir.Items.Count; i++)
                {
                    ListBoxItem one = null;
                    // If item containers have not been generated, no row is checked, nIndex stays
                    // -1 and the drop does nothing.
                    if (dgDir.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        one = null;
                    }
                    else
                    {
                        one = dgDir.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    }

                    if (one != null)
                    {
                        // Adorners on each row checked are removed, so the floating drag title
                        // drawn in DragOver does not stay behind.
                        var layer = AdornerLayer.GetAdornerLayer(one);
                        // remove all previous Adorners first 
                        if (layer != null)
                        {
                            var adorners = layer.GetAdorners(one);
                            if (adorners != null)
                            {
                                foreach (var ad in adorners)
                                    layer.Remove(ad);
                            }
                        }

                        // The drop point is tested against each row's bounds in that row's own
                        // coordinates, and the first row that contains it becomes the target.
                        Rect r = VisualTreeHelper.GetDescendantBounds(one);
                        var c = e.GetPosition(one);
                        if (r.Contains(c))
                        {
                            nIndex = i;
                            break;
                        }
                        else
                        {
                            // A point above the first row, with a negative Y, maps to index 0. A
                            // point below the last row maps to the last index. For example, a Y of
                            // -5 on row 0 gives a target index of 0.
                            if (nIndex == -1)
                            {
                                if (i == 0 && c.Y < 0)
                                {
                                    nIndex = 0;
                                }
                                else if (i == dgDir.Items.Count - 1 && c.Y > r.Height)
                                {
                                    nIndex = dgDir.Items.Count - 1;
                                }
                            }
                        }
                    }
                }

                //如果得到行的index索引值大于-1.将当前拖动的数据插入到指定index的位置
                if (nIndex > -1)
                {
                    // The dragged model is found in the list by IndexOf and moved only if its
                    // index differs from the target.
                    T droptype = e.Data.GetData(typeof(T)) as T;
                    int intStart = listDir.IndexOf(droptype);
                    if (droptype != null && intStart != nIndex)
                    {
                        listDir.Move(intStart, nIndex);
                    }

                    // The whole visible order, pinned and archived rows included, is saved as the
                    // board's sort list, which assumes every item is a ModelMemo. The board's
                    // modify time is updated and the board is saved before the list is rebuilt
                    // from that order.
                    List<string> itemid_sort = listDir.Select(item => (item as ModelMemo).memo_id).ToList();
                    CState.appData.listBingObsNote[boardId].list_sort_resultEx = itemid_sort;
                    CState.appData.listBingObsNote[boardId].modify_timeEx = CMethod.GetDateTimeNow();
                    CState.appData.appNoteData.ModifyBoard(CState.appData.listBingObsNote[boardId]);

                    dgDir.SelectedItem = null;
                    // Clearing the selection first stops the old row from staying selected after
                    // the rebuild.
                    this.InitOrRefreshData();
                }
            }
        }

        private void listViewMemo_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                var listView = sender as ListBox;
                // Without a selected row there is no dragged item to draw, so DragOver does
                // nothing apart from marking the event handled.
                if (listView.SelectedIndex < 0)
                {
                    return;
                }

                ListBoxItem lbi = listView.ItemContainerGenerator.ContainerFromIndex(listView.SelectedIndex) as ListBoxItem;
                ModelMemo selectedItem = listView.SelectedItem as ModelMemo;
                var layer = AdornerLayer.GetAdornerLayer(lbi);

                if (layer != null)
                {
                    var adorners = layer.GetAdorners(lbi);
                    // remove all previous Adorners first 
                    if (adorners != null)
                    {
                        foreach (var ad in adorners)
                            layer.Remove(ad);
                    }

                    // Earlier adorners on the dragged row are removed first, so exactly one title
                    // adorner follows the cursor, placed at the pointer's position in that row.
                    var adorner = new DragTitleAdorner(lbi, e.GetPosition(lbi), selectedItem.memo_name);
                    layer.Add(adorner);
                }

                DependencyObject current = e.OriginalSource as DependencyObject;
                ListBoxItem hoverItem = null;

                // Walks up the visual tree from the element under the pointer to the nearest
                // unselected ListBoxItem, which skips the row being dragged.
                while (current != null)
                {
                    if (current is ListBoxItem lbi2 && !lbi2.IsSelected)
                    {
                        hoverItem = lbi2;
                        break;
                    }
                    current = VisualTreeHelper.GetParent(current);
                }

                // 处理悬停高亮
                if (_lastDragHoverItem != null && _lastDragHoverItem != hoverItem)
                {
                    // When the hovered row changes, the outline is removed from the previous row's
                    // memo control.
                    var oldHighlight = SearchVisualTree<uMemoItem>(_lastDragHoverItem);
                    if (oldHighlight != null)
                    {
                        oldHighlight.BorderBrush = Brushes.Transparent;
                        oldHighlight.BorderThickness = new Thickness(0);
                    }
                    _lastDragHoverItem = null;
                }

                if (hoverItem != null)
                {
                    // The hovered row's memo control gets a 1-pixel white border, and the row is
                    // remembered so the border can be removed later.
                    var newHighlight = SearchVisualTree<uMemoItem>(hoverItem);
                    if (newHighlight != null)
                    {
                        newHighlight.BorderBrush = Brushes.White;
                        newHighlight.BorderThickness = new Thickness(1);
                        _lastDragHoverItem = hoverItem;
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("MemoWidget.InitOrRefreshData", ex);
            }
            finally
            {
                // The event is marked handled even when an error occurs.
                e.Handled = true;
            }
        }

        private void listViewMemo_DragLeave(object sender, DragEventArgs e)
        {
            var listView = sender as ListBox;
            // On leaving the list, the outline is removed from every generated row's memo control,
            // since the pointer may leave from any row.
            for (int i = 0; i < listView.Items.Count; i++)
            {
                ListBoxItem one = null;

                if (listView.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                {
                    one = null;
                }
                else
                {
                    one = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                }

                if (one != null)
                {
                    var oldHighlight = SearchVisualTree<uMemoItem>(one);
                    if (oldHighlight != null)
                    {
                        oldHighlight.BorderBrush = Brushes.Transparent;
                        oldHighlight.BorderThickness = new Thickness(0);
                    }
                }
            }
            e.Handled = true;
        }
        #endregion
    }
}
