/*
 * Shows one board's state-0 to-do items, and optionally recently finished ones, as an editable
 * list inside a plugin window, and turns row events into create, edit, done, delete, stick,
 * restore and reorder actions. InitOrRefreshData rebuilds the bound collection listBingObs from
 * the shared CState.appData store. It filters by the board's hide settings and tag rule, and
 * follows the board's saved id order when one exists. Row handlers change a ModelList, pass it to
 * appData.appListData and ask CState.windowControl to refresh list, archive and calendar views;
 * most of them rebuild instead when the row's item is unsaved or no longer in the store. Adding is
 * a two-step flow: AddNewItem appends a placeholder with an empty list_id and sets IsAddStatus,
 * which makes refreshes skip the rebuild, and CreateOrUpdateList saves or drops it when its text
 * box loses focus. Dragging a state-0 row with no later stick time moves it, stores the new
 * list_id order on the board and rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Helper;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;
using static System.Net.Mime.MediaTypeNames;

namespace LorroRix.View.Plugin
{
    /// <summary>
    /// ListWidget.xaml 的交互逻辑
    /// </summary>
    public partial class ListWidget : UserControl
    {
        /// <summary>
        /// Collection bound to listViewToDo as ItemsSource. InitOrRefreshData clears and refills
        /// it, the row handlers add, remove and replace entries in it directly, and a drop reorders
        /// it and saves its list_id order to the board.
        /// </summary>
        public SortableObservableCollection<ModelList> listBingObs = new SortableObservableCollection<ModelList>();
        /// <summary>
        /// Plugin settings read for font, margins and layout; its pluginId also finds the host
        /// WinPlugin when the detail window is placed. It is replaced only when
        /// InitOrRefreshPageSetting gets a non-null argument.
        /// </summary>
        private ModelPlugin modelPlugin = null;

        //分组和排序前状态检测
        private ModelBoardSetting boardSetting = null;
        //添加状态时指向的Board
        string boardId = null;
        /// <summary>
        /// Tag filter of the board, taken from board_filter_rule_TagList.contain_tag during a
        /// refresh and passed to both filter methods; an empty list lets every item through.
        /// </summary>
        List<string> filterTagList = new List<string>();
        //添加状态检测
        bool pageLock = false;
        /// <summary>
        /// True from AddNewItem until the new row is focused, saved or dropped. While it is set,
        /// InitOrRefreshData skips the rebuild so the unsaved placeholder row is not lost, and the
        /// generator status handler uses it to focus that row.
        /// </summary>
        bool IsAddStatus = false;
        /// <summary>
        /// JSON deep copy of the row being edited, taken when its text box gets focus.
        /// CreateOrUpdateList compares the new text with it and puts it back into the list when a
        /// stored row's text is cleared; it is null until a row has been focused.
        /// </summary>
        ModelList EditList = null;
        /// <summary>
        /// The open detail window, or null; ShowWinMainItem closes any earlier one before opening
        /// another, and the window's Closed handler resets this field.
        /// </summary>
        public WinMainItem winMainItem = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="param"></param> 
        /// <param name="boardId"></param>
        public ListWidget(ModelPlugin param, string boardId)
        {
            InitializeComponent();
            modelPlugin = param;
            this.boardId = boardId;
            // Page settings are applied before the data so MainGrid already holds font and margin
            // values when the rows are bound.
            this.InitOrRefreshPageSetting();
            // Uses the boardId just stored; if the board has no entry in listBingObsBoard the list
            // stays empty.
            this.InitOrRefreshData();
            // MainGrid's controls are shown at start; row editing and adding hide them until the
            // edit ends.
            this.MainGrid.IsShowControl = true;
        }

        /// <summary>
        /// Keeps the widget's flag and MainGrid's copy in step; in this class the flag only stops a
        /// double-click from marking a row done.
        /// </summary>
        public void UpdatePageLock(bool pageLock)
        {
            this.pageLock = pageLock;
            MainGrid.pageLock = pageLock;
        }

        /// <summary>
        /// 初始化和刷新主页设置
        /// </summary>
        /// <param name="param"></param>
        public void InitOrRefreshPageSetting(ModelPlugin param = null)
        {
            // A null argument keeps the current plugin settings, so a plain call re-applies them.
            if (param != null)
            {
                modelPlugin = param;
            }
            //背景设置
            MainGrid.mFontSize = modelPlugin.FontSize;
            // SettingEllipseMargin reads modelPlugin.FontSize as well, so it has to run after
            // modelPlugin is replaced above.
            SettingEllipseMargin();
            MainGrid.mFontColor = new SolidColorBrush(modelPlugin.FontColor);
            // Layout 0 uses the wider spacing: 24/16 around the main area and 18 and 72 below the
            // sub areas; any other layout value uses 20/4, 8 and 60.
            if (modelPlugin.Layout == 0)
            {
                MainGrid.mBoardMarginMain = new Thickness(24, 16, 24, 0);
                MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 18);
                MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 72);
            }
            else
            {
                MainGrid.mBoardMarginMain = new Thickness(20, 4, 20, 0);
                MainGrid.mBoardMarginSub = new Thickness(0, 0, 0, 8);
                MainGrid.mBoardMarginSubTwo = new Thickness(0, 0, 0, 60);
            }
        }
        /// <summary>
        /// Picks the top offset of the row ellipse from the font size: 19–20 gives 9, 17–18 gives
        /// 8, 15–16 gives 6 and 14 gives 5. For example size 17 yields Thickness(0, 8, 0, 0); any
        /// other size, such as 13 or 22, leaves mEllipseMargin as it was.
        /// </summary>
        private void SettingEllipseMargin()
        {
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
        /// <summary>
        /// 初始化和刷新备忘录数据
        /// </summary>
        /// <param name="param"></param>
        public void InitOrRefreshData(string param = null)
        {
            // Callers may run on other threads, so the call is re-sent to the UI thread with the
            // same argument and waits there; listBingObs is bound to the list box and has to
            // change on that thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(new Action(() => InitOrRefreshData(param)));
                return;
            }
            // A non-null argument switches the widget to another board before rebuilding.
            if (param != null)
            {
                boardId = param;
            }
            try
            {
                // While a new row is pending the rebuild is skipped entirely, so the placeholder
                // with an empty list_id and its typed text stay in place.
                if (!this.IsAddStatus)
                {
                    // Cleared before the board check, so an unknown boardId leaves an empty list.
                    listBingObs.Clear();
                    if (CState.appData.listBingObsBoard.ContainsKey(boardId))
                    {
                        listBingObs.Clear();
                        // The board setting supplies the HiddenEvents and HiddenCountdowns flags
                        // read below.
                        boardSetting = CState.appData.appBoardData.GetBoardSetting(boardId);
                        // Saved manual order, a list of list_id values written by a drop; when it
                        // is empty the default order is used.
                        var sortList = CState.appData.listBingObsBoard[boardId].list_sort_resultEx;

                        //开始FILL数据
                        this.filterTagList.Clear();
                        // Stays empty when the board has no tag rule, which also leaves the done
                        // section out.
                        List<string> filterListList = new List<string>();
                        if (CState.appData.listBingObsBoard[boardId].board_filter_rule_TagList != null)
                        {
                            this.filterTagList = CState.appData.listBingObsBoard[boardId].board_filter_rule_TagList.contain_tag;
                            filterListList = CState.appData.listBingObsBoard[boardId].board_filter_rule_TagList.contain_list;
                        }

                        //事件
                        var dicTemp1 = new Dictionary<string, ModelList>();
                        // First pass over every stored item: with HiddenEvents at 1 an event is
                        // kept only when it is also a countdown, while non-events are kept. Keys
                        // come from one dictionary, so Add never meets a duplicate.
                        if (boardSetting.HiddenEvents == 1)
                        {
                            foreach (var item in CState.appData.dicModelListAll)
                            {
                                if (item.Value.IsEvent())
                                {
                                    if (item.Value.IsCountDown())
                                    {
                                        dicTemp1.Add(item.Key, item.Value);
                                    }
                                }
                                else
                                {
                                    dicTemp1.Add(item.Key, item.Value);
                                }
                            }
                        }
                        else
                        {
                            foreach (var item in CState.appData.dicModelListAll)
                            {
                                dicTemp1.Add(item.Key, item.Value);
                            }
                        }

                        //倒数日
                        var dicTemp2 = new Dictionary<string, ModelList>();
                        // Second pass: with HiddenCountdowns at 1 every countdown is dropped,
                        // including event countdowns kept above. An item that is both event and
                        // countdown survives when only HiddenEvents is 1 and is removed when both
                        // flags are 1.
                        if (boardSetting.HiddenCountdowns == 1)
                        {
                            foreach (var item in dicTemp1)
                            {
                                if (!item.Value.IsCountDown())
                                {
                                    dicTemp2.Add(item.Key, item.Value);
                                }
                            }
                        }
                        else
                        {
                            foreach (var item in dicTemp1)
                            {
                                dicTemp2.Add(item.Key, item.Value);
                            }
                        }
                        // Default order of state-0 items: stuck ones first by ascending stick
                        // time, then the rest by ascending creation time.
                        SortableObservableCollection<ModelList> listTodo = new SortableObservableCollection<ModelList>();
                        foreach (var item in dicTemp2
                                    .Where(item => item.Value.state == 0 && item.Value.IsStickList)
                                    .OrderBy(item => item.Value.stick_timeEx)
                                    .Select(item => item.Value))
                        {
                            listTodo.Add(item);
                        }
                        foreach (var item in dicTemp2
                                    .Where(item => item.Value.state == 0 && !item.Value.IsStickList)
                                    .OrderBy(item => item.Value.create_timeEx)
                                    .Select(item => item.Value))
                        {
                            listTodo.Add(item);
                        }
                        // Without a saved order only the tag filter is applied to this default
                        // order; with one, the order-aware method places rows by the saved ids.
                        if (sortList.Count == 0)
                        {
                            FilterAndBingListData(filterTagList, listTodo);
                        }
                        else
                        {
                            FilterAndBingListDataBySort(filterTagList, sortList, listTodo);
                        }
                        //归档
                        if (filterListList.Contains("2"))
                        {
                            // Done section: state-1 items whose done time, after
                            // TimeZoneUtils.ConversionTimeZone, is no earlier than one day before
                            // now, oldest done first and then by creation time. At 10:00 this
                            // keeps items done since 10:00 the day before; they pass the same tag
                            // filter and are appended after the open rows.
                            var listDone = new SortableObservableCollection<ModelList>(dicTemp2
                                    .Where(itemData =>itemData.Value.state == 1 &&itemData.Value.done_timeEx.HasValue &&TimeZoneUtils.ConversionTimeZone(itemData.Value.done_timeEx.Value) >=DateTime.Now.AddDays(-1))
                                    .OrderBy(itemData => itemData.Value.done_timeEx.HasValue ?itemData.Value.done_timeEx.Value : CState.dateNullDefault)
                                    .ThenBy(itemData => itemData.Value.create_timeEx)
                                    .Select(itemData => itemData.Value)
                                );
                            FilterAndBingListData(filterTagList, listDone);
                        }
                        // The handler acts only while IsAddStatus is set, to focus a newly added
                        // row once its container exists.
                        listViewToDo.ItemContainerGenerator.StatusChanged += ItemContainerGenerator_StatusChanged;
                        if(Dispatcher.CheckAccess()== true)
                        {
                            // Rebinding and Items.Refresh make the list box redraw rows from the
                            // refilled collection; listTodo is only a staging list and is emptied
                            // once its items were copied.
                            listViewToDo.ItemsSource = listBingObs;
                            listTodo.Clear();
                            listViewToDo.Items.Refresh();
                        }
                        else
                        {
                            Action action = () => {
                                listViewToDo.ItemsSource = listBingObs;
                                listTodo.Clear();
                                listViewToDo.Items.Refresh();
                            };
                            this.Dispatcher.Invoke(action);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while rebuilding is logged and swallowed, leaving listBingObs with
                // whatever was added before the exception.
                WriteLog.Write("ListWidget.InitOrRefreshData", ex);
            }
        }
        /// <summary>
        /// Appends each item of data that passes the tag filter to listBingObs, keeping the input
        /// order. An item passes when there is no filter, when the filter holds CState.allTag, when
        /// it has no tags and the filter holds CState.noTag, or when any of its tags is in the
        /// filter. Example: filter {"a"} with tags {"b","a"} passes at "a"; tags {} with filter
        /// {"a"} fails.
        /// </summary>
        private void FilterAndBingListData(List<string> filterTags, SortableObservableCollection<ModelList> data)
        {
            foreach (var item in data)
            {
                bool isSame = false;
                if (filterTags == null || filterTags.Count == 0)
                {
                    isSame = true;
                }
                else if (filterTags.Contains(CState.allTag))
                {
                    isSame = true;
                }
                else if (item.tag_list == null)
                {
                    // A null tag list counts as untagged and never matches an ordinary tag.
                    isSame = filterTags.Contains(CState.noTag);
                }
                else if (item.tag_list.Count == 0 && filterTags.Contains(CState.noTag))
                {
                    isSame = true;
                }
                else
                {
                    foreach (var tag in item.tag_list)
                    {
                        if (filterTags.Contains(tag))
                        {
                            isSame = true;
                            break;
                        }
                    }
                }
                if (isSame)
                    {
                    listBingObs.Add(item);
                }
            }
        }
        /// <summary>
        /// Builds the list in three passes when the board has a saved order: tag-matching stuck
        /// items in data order, then items named in sortList in that list's order, then
        /// tag-matching items neither stuck nor named. Example: sortList [B, A] and data [A, B, C],
        /// with nothing stuck and no filter, gives B, A, C.
        /// </summary>
        private void FilterAndBingListDataBySort(List<string> filterTags, List<string> sortList, SortableObservableCollection<ModelList> data)
        {
            foreach (var item in data)
            {
                bool isSame = false;
                if (filterTags == null || filterTags.Count == 0)
                {
                    isSame = true;
                }
                else if (filterTags.Contains(CState.allTag))
                {
                    isSame = true;
                }
                else if (item.tag_list == null)
                {
                    isSame = filterTags.Contains(CState.noTag);
                }
                else if (item.tag_list.Count == 0 && filterTags.Contains(CState.noTag))
                {
                    isSame = true;
                }
                else
                {
                    foreach (var tag in item.tag_list)
                    {
                        if (filterTags.Contains(tag))
                        {
                            isSame = true;
                            break;
                        }
                    }
                }
                if (isSame)
                {
                    // The first pass takes only stuck items, which keep their stick-time order
                    // from listTodo and ignore sortList.
                    if (item.IsStickList)
                    {
                        listBingObs.Add(item);
                    }
                }
            }
            // Pairs every item with every saved id and keeps pairs whose id equals the item's
            // list_id and whose stick time is not after CState.dateNull; ordering by the id's
            // index in sortList gives the saved order. Ids with no matching item drop out, and an
            // item appears once per occurrence of its id in sortList.
            var stickMemo = data.SelectMany(item => sortList, (item, item2) => new { item, item2 })
                          .Where(a => a.item2 == a.item.list_id && !(a.item.stick_timeEx.HasValue &&a.item.stick_timeEx.Value > CState.dateNull))
                          .OrderBy(a => sortList.IndexOf(a.item2))
                          .Select(a => a.item).ToList();//数据问题导致无法读取的情况
            // Saved-order items go directly after the stuck items added in the first pass.
            listBingObs.AddRange(stickMemo);

            //item.IsStickList true 和false 重复添加
            foreach (var item in data)
            {
                bool isSame = false;
                if (filterTags == null || filterTags.Count == 0)
                {
                    isSame = true;
                }
                else if (filterTags.Contains(CState.allTag))
                {
                    isSame = true;
                }
                else if (item.tag_list == null)
                {
                    isSame = filterTags.Contains(CState.noTag);
                }
                else if (item.tag_list.Count == 0 && filterTags.Contains(CState.noTag))
                {
                    isSame = true;
                }
                else
                {
                    foreach (var tag in item.tag_list)
                    {
                        if (filterTags.Contains(tag))
                        {
                            isSame = true;
                            break;
                        }
                    }
                }
                if (isSame)
                {
                    // Items that are neither stuck nor in sortList, such as ones created after the
                    // last drop, go last in creation order.
                    if (!item.IsStickList && !sortList.Contains(item.list_id))
                    {
                        listBingObs.Add(item);
                    }
                }
            }
        }
        /// <summary>
        /// 添加后自动进入编辑状态
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Runs on every generator status change but acts only while a new row is pending. It
            // waits until the last container and its "txtToDo" row exist, so a change that fires
            // too early is skipped. Clearing IsAddStatus after focusing makes later changes do
            // nothing.
            if (this.IsAddStatus)
            {
                try
                {
                    // The new row is the last item because AddNewItem appends the placeholder at
                    // the end of listBingObs.
                    ListBoxItem listBoxItem = listViewToDo.ItemContainerGenerator.ContainerFromIndex(listViewToDo.Items.Count - 1) as ListBoxItem;
                    if (listBoxItem != null)
                    {
                        ContentPresenter c = CMethodWin.FindVisualChild<ContentPresenter>(listBoxItem);
                        if (c == null) return;
                        // "txtToDo" names the row's uListTodoItem; its TbContent is the text box.
                        uListTodoItem todoItem = c.ContentTemplate.FindName("txtToDo", c) as uListTodoItem;
                        if (todoItem != null)
                        {
                            todoItem.TbContent.Focus();
                            listViewToDo.ScrollIntoView(listBoxItem);
                            this.IsAddStatus = false;
                            // Controls hidden by AddNewItem come back once the new row has focus.
                            this.MainGrid.IsShowControl = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteLog.Write("ItemChanged", ex);
                }
            }
        }

        #region 列表的操作
        /// <summary>
        /// 备忘栏点击添加新备忘录
        /// </summary>
        private void Content_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the list area starts a new row; Handled stays false so the click keeps
            // routing.
            AddNewItem();
            e.Handled = false;
        }

        /// <summary>
        /// Appends an unsaved placeholder row and selects it; ItemContainerGenerator_StatusChanged
        /// later focuses its text box. The empty list_id marks the row as not yet stored, which
        /// CreateOrUpdateList and the key handler test.
        /// </summary>
        private void AddNewItem()
        {
            // Clearing focus first ends any edit in another row before the new one appears.
            Keyboard.ClearFocus();
            this.IsAddStatus = true;
            // Controls stay hidden until the new row is focused, saved or dropped.
            this.MainGrid.IsShowControl = false;
            var todoModel = new ModelList() { list_id = "", uid = CState.loginShare.myUid, state = 0, tag_list = new List<string>() };
            // New rows take the board's filter tags, so they still pass the tag filter after the
            // next refresh.
            if (CState.appData.listBingObsBoard.ContainsKey(boardId) && CState.appData.listBingObsBoard[boardId].board_filter_rule_TagList != null)
            {
                todoModel.tag_list.AddRange(CState.appData.listBingObsBoard[boardId].board_filter_rule_TagList.contain_tag);
            }
            // allTag and noTag act as filter markers in FilterAndBingListData, not as tags an item
            // carries, so they are stripped from the new item.
            if (todoModel.tag_list.Contains(CState.allTag))
            {
                todoModel.tag_list.Remove(CState.allTag);
            }
            if (todoModel.tag_list.Contains(CState.noTag))
            {
                todoModel.tag_list.Remove(CState.noTag);
            }
            listBingObs.Add(todoModel);
            listViewToDo.SelectedIndex = listBingObs.Count - 1;
            listViewToDo.SelectedIndex = listBingObs.Count - 1;
            listViewToDo.ScrollIntoView(todoModel);
        }

        /// <summary>
        /// KeyDownType 1 ends the edit and asks for a follow-up new row; KeyDownType 2 cancels,
        /// dropping an unsaved row; other values do nothing. e is cast to ListOperationEventArgs.
        /// </summary>
        private void ListItem_ContentKeyDown(object sender, RoutedEventArgs e)
        { 
            ListOperationEventArgs args = e as ListOperationEventArgs;
            if (args.KeyDownType == 1)
            {
                // Read by ListItem_ContentLostFocus, which opens another new row after saving this
                // one.
                this.IsEnterEvent=true;
                // The list box is made focusable just long enough to pull focus off the row's text
                // box, then unselected and made unfocusable again.
                listViewToDo.Focusable = true;
                listViewToDo.Focus();//加焦点结束修改 
                listViewToDo.SelectedIndex = -1;
                listViewToDo.Focusable= false;
            }
            else if (args.KeyDownType == 2)
            {
                this.IsEnterEvent= false;
                uListTodoItem uList = sender as uListTodoItem;
                if (uList != null)
                {
                    ModelList item = uList.DataContext as ModelList;
                    if (item != null)
                    {
                        // An unsaved placeholder is removed; a stored row only loses focus, and
                        // its text is handled on the lost-focus path.
                        if (string.IsNullOrWhiteSpace(item.list_id))
                        {
                            Keyboard.ClearFocus();
                            listBingObs.Remove(item);
                        }
                        else
                        {
                            Keyboard.ClearFocus();
                        }
                    }
                    else
                    {
                        Keyboard.ClearFocus();
                        listBingObs.Remove(item);
                    }
                }
            }
        }
        /// <summary>
        /// Set by KeyDownType 1, cleared by a cancel, after the follow-up row is added, and when an
        /// empty new row is dropped, so no further row is chained.
        /// </summary>
        bool IsEnterEvent = false;
        /// <summary>
        /// Snapshots the focused row's model so CreateOrUpdateList can compare and restore it;
        /// MainGrid controls are hidden during the edit.
        /// </summary>
        private void ListItem_ContentGetFocus(object sender, RoutedEventArgs e)
        {
            uListTodoItem uList = sender as uListTodoItem;
            if(uList!=null)
            {
                // A separate copy is needed because clearing a stored row's text puts EditList
                // back in place of the bound item.
                EditList = StringUtil.DeepCopyJson<ModelList>(uList.DataContext as ModelList);
            }
            this.MainGrid.IsShowControl = false;
        }

        /// <summary>
        /// Saves the edit first and only then, when the edit ended with KeyDownType 1, opens a new
        /// row, so the new placeholder is appended after the saved row.
        /// </summary>
        private void ListItem_ContentLostFocus(object sender, RoutedEventArgs e)
        {
            this.MainGrid.IsShowControl = true;
            ListOperationEventArgs args = e as ListOperationEventArgs;
            uListTodoItem uList = sender as uListTodoItem;
            this.IsAddStatus = false;
            CreateOrUpdateList(uList, args.NewContent);
            if(IsEnterEvent)
            {
                AddNewItem();
                IsEnterEvent = false;
            }
        }
        /// <summary>
        /// Double-clicking a stored row marks it done: state 1, done and modify times set to now,
        /// DoneList, then list, archive and calendar refreshes. A locked page ignores the gesture;
        /// a row that is unsaved or missing from dicModelListAll triggers a rebuild instead.
        /// </summary>
        private void ListItem_DoubleClick(object sender, RoutedEventArgs e)
        {
            if (this.pageLock) return;
            uListTodoItem uList = sender as uListTodoItem;
            if (uList != null)
            {
                ModelList item = uList.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
                    {
                        item.state = 1;
                        item.done_timeEx = item.modify_timeEx = CMethod.GetDateTimeNow();
                        CState.appData.appListData.DoneList(item);
                        CState.windowControl.RefreshPluginListData();
                        CState.windowControl.RefreshPluginArchiveData();
                        CState.windowControl.UpdateWinCalendarTodoList();
                        CState.windowControl.UpdateWinCalenderFilter(false);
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
        /// Deletes a stored row by setting state 2 and calling DeleteList, after a confirmation
        /// dialog when IsDeleteConfirm is on. Unsaved or unknown rows trigger a rebuild.
        /// </summary>
        private void ListItem_BtnDelete(object sender, RoutedEventArgs e)
        {
            uListTodoItem uList = sender as uListTodoItem;
            if (uList != null)
            {
                ModelList item = uList.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    if (CState.appData.appSystemData.IsDeleteConfirm())
                    {
                        var winLogoutDate = new WinMessage();
                        winLogoutDate.ShowMessage(ResourceUtils.GetResource("DeleteTodoTitleTip"), ResourceUtils.GetResource("DeleteCommonMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                        bool? result = winLogoutDate.ShowDialog();
                        // A null or false dialog result leaves the row untouched.
                        if (result.HasValue && result.Value == true)
                        {
                            if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
                            {
                                item.state = 2;
                                item.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.DeleteList(item);
                                CState.windowControl.RefreshPluginListData();
                                CState.windowControl.UpdateWinCalendarTodoList();
                                CState.windowControl.UpdateWinCalenderFilter(false);
                            }
                            else
                            {
                                this.InitOrRefreshData();
                            }
                        }
                    }
                    else
                    {
                        if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
                        {
                            item.state = 2;
                            item.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.DeleteList(item);
                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.UpdateWinCalendarTodoList();
                            CState.windowControl.UpdateWinCalenderFilter(false);
                        }
                        else
                        {
                            this.InitOrRefreshData();
                        }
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
        /// Same completion steps as a double-click, but not blocked by pageLock.
        /// </summary>
        private void ListItem_BtnDone(object sender, RoutedEventArgs e)
        {
            uListTodoItem uList = sender as uListTodoItem;
            if (uList != null)
            {
                ModelList item = uList.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
                    {
                        item.state = 1;
                        item.done_timeEx = item.modify_timeEx = CMethod.GetDateTimeNow();
                        CState.appData.appListData.DoneList(item);
                        CState.windowControl.RefreshPluginListData();
                        CState.windowControl.RefreshPluginArchiveData();
                        CState.windowControl.UpdateWinCalendarTodoList();
                        CState.windowControl.UpdateWinCalenderFilter(false);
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
        /// args.IsStick carries the stick state the row showed; StickList flips it after checking
        /// it still matches the store.
        /// </summary>
        private void ListItem_BtnStick(object sender, RoutedEventArgs e)
        {
            ListOperationEventArgs args = e as ListOperationEventArgs;
            uListTodoItem uList = sender as uListTodoItem;
            if (uList != null)
            {
                ModelList item = uList.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    StickList(item, args.IsStick);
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
        /// Opens the detail window for a stored row, placed below it.
        /// </summary>
        private void ListItem_BtnDetail(object sender, RoutedEventArgs e)
        {
            uListTodoItem uList = sender as uListTodoItem;
            if (uList != null)
            {
                ModelList item = uList.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    this.ShowWinMainItem(item, uList);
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
        /// <summary>
        /// Rows of the done section go back to state 0 through RecoverList.
        /// </summary>
        private void DoneItem_DoubleClick(object sender, RoutedEventArgs e)
        {
            uListArchiveItem uList = sender as uListArchiveItem;
            if (uList != null)
            {
                ModelList item = uList.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    RecoverList(item);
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
        /// The change button of a done row restores it the same way as a double-click.
        /// </summary>
        private void DoneItem_BtnChange(object sender, RoutedEventArgs e)
        {
            uListArchiveItem uList = sender as uListArchiveItem;
            if (uList != null)
            {
                ModelList item = uList.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    RecoverList(item);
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
        /// Deleting from the done section follows the same confirm-then-state-2 steps as
        /// ListItem_BtnDelete.
        /// </summary>
        private void DoneItem_BtnDelete(object sender, RoutedEventArgs e)
        {
            uListArchiveItem uList = sender as uListArchiveItem;
            if (uList != null)
            {
                ModelList item = uList.DataContext as ModelList;
                if (item != null && !string.IsNullOrEmpty(item.list_id))
                {
                    if (CState.appData.appSystemData.IsDeleteConfirm())
                    {
                        var winLogoutDate = new WinMessage();
                        winLogoutDate.ShowMessage(ResourceUtils.GetResource("DeleteTodoTitleTip"), ResourceUtils.GetResource("DeleteCommonMsg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("ButtonDeleteText"));
                        bool? result = winLogoutDate.ShowDialog();
                        if (result.HasValue && result.Value == true)
                        {
                            if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
                            {
                                item.state = 2;
                                item.modify_timeEx = CMethod.GetDateTimeNow();
                                CState.appData.appListData.DeleteList(item);
                                CState.windowControl.RefreshPluginListData();
                                CState.windowControl.UpdateWinCalendarTodoList();
                                CState.windowControl.UpdateWinCalenderFilter(false);
                            }
                            else
                            {
                                this.InitOrRefreshData();
                            }
                        }
                    }
                    else
                    {
                        if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
                        {
                            item.state = 2;
                            item.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.DeleteList(item);
                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.UpdateWinCalendarTodoList();
                            CState.windowControl.UpdateWinCalenderFilter(false);
                        }
                        else
                        {
                            this.InitOrRefreshData();
                        }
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

        #region 小工具公用方法
        /// <summary>
        /// 创建或修改备忘录内容
        /// </summary>
        /// <param name="uList"></param>
        /// <param name="content"></param>
        private void CreateOrUpdateList(uListTodoItem uList, string content)
        {
            if (uList != null)
            {
                ModelList item = uList.DataContext as ModelList;
                if (item != null)
                {
                    if (string.IsNullOrEmpty(item.list_id))
                    {
                        this.IsAddStatus = false;
                        this.MainGrid.IsShowControl = true;
                        if (string.IsNullOrEmpty(content))
                        {
                            //输入回车表示舍弃 忘记输入
                            this.IsEnterEvent = false;
                            // The placeholder is the last entry because AddNewItem appended it
                            // there.
                            listBingObs.RemoveAt(listBingObs.Count - 1);
                            listViewToDo.Focusable = false;
                            return;
                        }
                        item.list_id = CMethod.GetTimestampNewGuid(CString.Todo_Prefix);
                        item.content = content;
                        item.create_timeEx = item.modify_timeEx = CMethod.GetDateTimeNow();
                        item.state = 0;
                        CState.appData.appListData.CreateList(item);
                        CState.windowControl.RefreshPluginListData();
                        CState.windowControl.UpdateWinCalendarTodoList();
                    }
                    else
                    {
                        this.IsAddStatus = false;
                        if (string.IsNullOrEmpty(content))
                        {
                            // Replacing the item at the same index restores the earlier text
                            // without a rebuild; this relies on EditList having been set when the
                            // row got focus.
                            int position = this.listBingObs.IndexOf(item);
                            listBingObs.RemoveAt(position);
                            listBingObs.Insert(position, EditList);
                            return;
                        }
                        // Comparing with the snapshot skips the save and refreshes when focus
                        // leaves a row without a change.
                        if (EditList.content != content)
                        {
                            item.content = content;
                            item.modify_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.ModifyList(item);
                            CState.windowControl.RefreshPluginListData();
                            CState.windowControl.UpdateWinCalendarTodoList();
                            CState.windowControl.UpdateWinCalenderFilter(false);
                        }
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
        /// Toggles stickiness of a state-0 item. The stored copy's IsStickList must equal IsStick;
        /// then a stuck item gets stick_timeEx reset to CState.dateNullDefault and UnStickList, and
        /// an unstuck one gets the current time and StickList. Any other case rebuilds the list.
        /// </summary>
        private void StickList(ModelList item, bool IsStick)
        {
            if (CState.appData.dicModelListAll.ContainsKey(item.list_id))
            {
                if (CState.appData.dicModelListAll[item.list_id].state == 0)
                {
                    if (CState.appData.dicModelListAll[item.list_id].IsStickList == IsStick)
                    {
                        item.modify_timeEx = CMethod.GetDateTimeNow();
                        if (IsStick)
                        {
                            item.stick_timeEx = CState.dateNullDefault;
                            CState.appData.appListData.UnStickList(item);
                        }
                        else
                        {
                            item.stick_timeEx = CMethod.GetDateTimeNow();
                            CState.appData.appListData.StickList(item);
                        }
                        // Only the plugin list is refreshed here, while done and delete also
                        // update the calendar views.
                        CState.windowControl.RefreshPluginListData();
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
        /// Opens a topmost detail window for item, horizontally centred on the host plugin window
        /// and just below the clicked row; errors are logged and followed by a rebuild.
        /// </summary>
        private void ShowWinMainItem(ModelList item, uListTodoItem uList)
        {
            try
            {
                // The earlier detail window is closed first so one at a time is open.
                if (winMainItem != null)
                {
                    winMainItem.Close();
                    this.winMainItem = null;
                }
                winMainItem = new WinMainItem();
                winMainItem.Topmost = true;
                winMainItem.Closed += (o1, e1) =>
                {
                    this.winMainItem = null;
                    Keyboard.ClearFocus();
                };
                //设置坐标
                if (CState.windowControl.dicPlugin.ContainsKey(modelPlugin.pluginId) == false)
                {
                    // Without the host window no position can be computed, and the new detail
                    // window is left unshown.
                    return;
                }
                WinPlugin winPlugin = CState.windowControl.dicPlugin[modelPlugin.pluginId];
                var winLeft = winPlugin.Left; //WPF道理的宽度和屏幕的宽度
                var winTop = winPlugin.Top;
                var winPluginItemLeft = 0.0;
                // A 375-wide window is centred on the plugin window: Width 455 and Left 100 give
                // (455 - 375) * 0.5 + 100 = 140. When Left is 0 or less, x stays 0 and is left to
                // MonitorHelper.ClampToScreen.
                if (winLeft > 0)
                {
                    winPluginItemLeft = ((winPlugin.Width - 375) * 0.5) + winLeft;
                }
                var mousePoint = Mouse.GetPosition(winPlugin);
                var mousePoint2 = Mouse.GetPosition(uList);
                // Pointer Y in the plugin minus pointer Y in the row gives the row's top inside
                // the plugin; adding Top converts it to screen units, plus the row height capped
                // at 24. Example: 200 + 50 - 10 + min(40, 24) = 264, so pluginY is 265 before
                // clamping.
                double PosY = (int)(mousePoint.Y + winTop - mousePoint2.Y + Math.Min(uList.ActualHeight,24));
                double pluginX = winPluginItemLeft;
                double pluginY = PosY + 1;
                // pluginX and pluginY are passed by reference with the 375 width, so the clamp may
                // change them before they are applied.
                MonitorHelper.ClampToScreen(winPlugin, ref pluginX, ref pluginY, 375, 0);
                winMainItem.Left = pluginX;
                winMainItem.Top = pluginY;
                winMainItem.InitData( item, true);
                winMainItem.Show();
                winMainItem.Activate();
            }
            catch (Exception ex)
            {
                WriteLog.Write("ListWidget.ShowWinMainItem", ex);
                this.InitOrRefreshData();
            }
        }
        /// <summary>
        /// Restores a done item to state 0 and clears its done time, then refreshes archive, list
        /// and calendar views. A stored item in another state causes a rebuild; an unknown id only
        /// refreshes the archive, since the request came from a done row.
        /// </summary>
        private void RecoverList(ModelList model)
        {
            if (CState.appData.dicModelListAll.ContainsKey(model.list_id))
            {
                // Works on the stored instance rather than the row's model, so the store's copy is
                // the one changed.
                ModelList item = CState.appData.dicModelListAll[model.list_id];
                if (item.state == 1)
                {
                    item.modify_timeEx = CMethod.GetDateTimeNow();
                    item.done_timeEx = null;
                    item.state = 0;
                    CState.appData.appListData.RecoverList(item);
                    CState.windowControl.RefreshPluginArchiveData();
                    CState.windowControl.RefreshPluginListData();
                    CState.windowControl.UpdateWinCalendarTodoList();
                    CState.windowControl.UpdateWinCalenderFilter(false);
                }
                else
                {
                    this.InitOrRefreshData();
                }
            }
            else
            {
                CState.windowControl.RefreshPluginArchiveData();
            }
        }
        #endregion

        #region 拖拽
        /// <summary>
        /// Row whose border is highlighted as the current drop target; reset when the pointer moves
        /// to another row.
        /// </summary>
        ListBoxItem _lastDragHoverItem = null;//拖放Border
        /// <summary>
        /// Starts a drag only when the left button is held on the ellipse named ListEllipse, a
        /// valid row is selected, and its item is state 0 with no stick time later than
        /// CState.dateNullDefault. The drag carries the ModelList object itself.
        /// </summary>
        private void listViewToDo_MouseMove(object sender, MouseEventArgs e)
        {
            DataObject data;
            ListBox dataGrid = sender as ListBox;
            //先设定异常拖动
            //左键按下，确认Source为Ellipse和Index=-1,开始检查SelectedItem状态，0 和 事件的处于非置顶状态
            //通过状态检测和异常拖动的方法，缩小拖动事件
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Ellipse ellipse = e.OriginalSource as Ellipse;
                if (ellipse != null)
                {
                    if (ellipse.Name == "ListEllipse")
                    {
                        int index = dataGrid.SelectedIndex;
                        // SelectedIndex is -1 when nothing is selected, so both bounds are
                        // checked.
                        if (dataGrid.Items.Count > index && index >= 0)
                        {
                            UIElement element = dataGrid.ItemContainerGenerator.ContainerFromIndex(index) as UIElement;
                            var item = dataGrid.SelectedItem as ModelList;
                            //item本身为空与未确认的情况
                            if (item != null && item.state==0 && !(item.stick_timeEx.HasValue && item.stick_timeEx.Value > CState.dateNullDefault))
                            {
                                //满足所有条件入格
                                try
                                {
                                    data = new DataObject(typeof(ModelList), item);
                                    // DoDragDrop blocks until the drop ends, so it is queued on
                                    // the dispatcher to run after this mouse handler returns;
                                    // exceptions from the drag are swallowed.
                                    this.Dispatcher.BeginInvoke(new Action(() => { 
                                        try
                                        {
                                            DragDrop.DoDragDrop(dataGrid, data, DragDropEffects.Move); ;
                                        }
                                        catch(Exception)
                                        {
                                        }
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
        }

        private void listViewToDo_Drop(object sender, DragEventArgs e)
        {
            try
            {
                // Errors while reordering are logged so they do not escape the drop event.
                DropListBoxEvent<ModelList>(e, listViewToDo, listBingObs);
            }
            catch (Exception ex)
            {
                WriteLog.Write("List Drop", ex);
            }
        } 
        /// <summary>
        /// Finds the row under the pointer, moves the dragged item there, stores the new list_id
        /// order on the board and rebuilds. The order list casts each entry to ModelList, so T is
        /// expected to be ModelList.
        /// </summary>
        private void DropListBoxEvent<T>(DragEventArgs e, ListBox dgDir, ObservableCollection<T> listDir) where T : class
        {
            if (e.Data.GetDataPresent(typeof(T)))
            {
                int dropIndex = -1;
                for (int i = 0; i < dgDir.Items.Count; i++)
                {//判断拖拽到的行
                    ListBoxItem listBoxItem;
                    // Until containers are generated no row can be hit-tested, so the loop finds
                    // no target and the drop is ignored.
                    if (dgDir.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                    {
                        listBoxItem = null;
                    }
                    else
                    {
                        listBoxItem = dgDir.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                    }

                    if (listBoxItem != null)
                    {
                        // Adorners added during DragOver are removed from each row scanned.
                        AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(listBoxItem);
                        if (adornerLayer != null)
                        {
                            Adorner[] adorners = adornerLayer.GetAdorners(listBoxItem);
                            if (adorners != null)
                            {
                                foreach (Adorner adorner in adorners)
                                {
                                    adornerLayer.Remove(adorner);
                                }
                            }
                        }
                        Rect rect = VisualTreeHelper.GetDescendantBounds(listBoxItem);
                        // A row whose bounds contain the pointer wins and ends the scan.
                        if (rect.Contains(e.GetPosition(listBoxItem)))//当鼠标的位置处于拖拽的位置的时候
                        {
                            dropIndex = i;
                            break;
                        }
                        //判断滚动条（因为WPF中有虚拟化技术:在视图界面上看不到的控件不会被真正的加载.这就是在进行位置判断的时候,视图上看到的位置和实际位置存在差异的原因.滚动条没有拖到最上方或最下方） 
                        else if (dropIndex == -1)
                        {
                            // A pointer above the first row gives index 0 and one below the last
                            // row gives the last index; the scan goes on, so a later direct hit
                            // still wins.
                            if (i == 0 && e.GetPosition(listBoxItem).Y < 0)
                            {//鼠标位置超出dg的最上方
                                dropIndex = 0;
                            }
                            else if (i == dgDir.Items.Count - 1 && e.GetPosition(listBoxItem).Y > rect.Height)
                            {//鼠标位置超出dg的最下方
                                dropIndex = dgDir.Items.Count - 1;
                            }
                        }
                    }
                }
                if (dropIndex > -1)
                {
                    //得到拖拽的数据 
                    T data = e.Data.GetData(typeof(T)) as T;//拖拽的控件 
                    // IndexOf finds the dragged object in the bound collection; Move shifts the
                    // rows between. Dragging index 3 onto index 1 moves old rows 1 and 2 to
                    // indexes 2 and 3.
                    int indexcp = listDir.IndexOf(data);//读取拖拽的元素
                    if (data != null && indexcp != dropIndex)
                    {
                        listDir.Move(indexcp, dropIndex);
                    }
                    // The whole shown order, done rows included when present, becomes
                    // list_sort_resultEx; ModifyBoard saves it and the rebuild then takes the
                    // FilterAndBingListDataBySort path.
                    var listResult = listDir.Select(item => (item as ModelList).list_id).ToList();
                    CState.appData.listBingObsBoard[boardId].list_sort_resultEx = listResult;
                    CState.appData.listBingObsBoard[boardId].modify_timeEx = CMethod.GetDateTimeNow();
                    CState.appData.appBoardData.ModifyBoard(CState.appData.listBingObsBoard[boardId]);
                    dgDir.SelectedItem=null;
                    InitOrRefreshData();
                }
            }
        }

        /// <summary>
        /// Gives drag feedback: a DragTitleAdorner with the dragged item's content at the pointer
        /// on the selected row, and a white 1-unit border on the unselected row under the pointer.
        /// Exceptions are swallowed and the finally block marks the event handled.
        /// </summary>
        private void listViewToDo_DragOver(object sender, DragEventArgs e)
        {
            try
            {
                ListBox dg = sender as ListBox; 
                if (dg.SelectedIndex < 0)
                    return;
                // The selected row is the dragged one, since MouseMove drags SelectedItem.
                ListBoxItem item = dg.ItemContainerGenerator.ContainerFromIndex(dg.SelectedIndex) as ListBoxItem;//获取拖动时的行项目
         
                ModelList dragItem = dg.SelectedItem as ModelList;

                #region 添加自定义的饰物
                //为ListBoxItem添加Adorner:必须设置ListBoxItem背景颜色，否则无法显示
                AdornerLayer adornerLayer_listBoxItem = AdornerLayer.GetAdornerLayer(item);
                if (adornerLayer_listBoxItem != null)
                {
                    //清除之前的水印
                    Adorner[] adorners = adornerLayer_listBoxItem.GetAdorners(item);
                    //为每一个拖拽的行项目添加一个装饰 
                    if (adorners != null)
                    {
                        // Earlier adorners are removed first so each row has one title adorner.
                        foreach (Adorner adorner in adorners)
                        {
                            adornerLayer_listBoxItem.Remove(adorner);
                        }
                    }
                    DragTitleAdorner titleAdorner = new DragTitleAdorner(item, e.GetPosition(item), dragItem.content);
                    adornerLayer_listBoxItem.Add(titleAdorner);
                }
               #endregion 
                // Walks up the visual tree from the hit element to the nearest unselected
                // ListBoxItem; the dragged row is never a target, and hovering it leaves
                // currentItem null.
                DependencyObject source = e.OriginalSource as DependencyObject;
                // 直接向上遍历查找第一个可选中的ListBoxItem
                ListBoxItem currentItem = null;
                while (source != null)
                {
                    if (source is ListBoxItem listBoxItem && !listBoxItem.IsSelected)
                    {
                        currentItem = listBoxItem;
                        break;
                    }
                    source = VisualTreeHelper.GetParent(source);
                }

                //更新边框高亮 
                if (_lastDragHoverItem != null && _lastDragHoverItem != currentItem)
                {
                    // Clears the border of the previous target when the pointer has moved off it.
                    var cnt = SearchVisualTree<uListTodoItem>(_lastDragHoverItem);
                    if (cnt != null)
                    {
                        cnt.BorderBrush = Brushes.Transparent;
                        cnt.BorderThickness = new Thickness(0);
                    }
                    _lastDragHoverItem = null;
                }

                if (currentItem != null)
                {
                    // The new target is remembered only when it holds a uListTodoItem whose border
                    // can be set.
                    var cnt = SearchVisualTree<uListTodoItem>(currentItem);
                    if (cnt != null)
                    {
                        cnt.BorderBrush = Brushes.White;
                        cnt.BorderThickness = new Thickness(1);
                        _lastDragHoverItem = currentItem;
                    }
                }
            }
            catch
            {
                // 容错处理，避免拖拽过程中抛出异常
            }
            finally
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// 可视化树中查找子元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tarElem"></param>
        /// <returns></returns>
        private T SearchVisualTree<T>(DependencyObject tarElem)where T:DependencyObject 
        {
            // Depth-first search for the first descendant of type T, checking each child before
            // its subtree; tarElem itself is not tested. Returns null when tarElem is null or no
            // match exists.
            if (tarElem!=null)
            {
                int count =VisualTreeHelper.GetChildrenCount(tarElem);
                if (count==0)
                {
                    return null;
                }
                else
                {
                    for (int i = 0; i < count; i++)
                    {
                        DependencyObject depObj =VisualTreeHelper.GetChild(tarElem, i);
                        if (depObj!=null&& depObj is T)
                        {
                            return (T)depObj;
                        }
                        else
                        {
                            var recursion = SearchVisualTree<T>(depObj);
                            if (recursion!=null)
                            {
                                return recursion;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Resets the border on every generated row when the pointer leaves the list; while
        /// containers are not generated nothing is reset.
        /// </summary>
        private void listViewToDo_DragLeave(object sender, DragEventArgs e)
        {
            ListBox dg = sender as ListBox; 
            for (int i = 0; i < dg.Items.Count; i++)
            {  
                ListBoxItem listBoxItem;
                if (dg.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                {
                    listBoxItem = null;
                }
                else
                {
                    listBoxItem = dg.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                } 
                if (listBoxItem != null)
                {
                    var cnt = SearchVisualTree<uListTodoItem>(listBoxItem);
                    if (cnt!=null)
                    { 
                        cnt.BorderBrush = Brushes.Transparent;
                        cnt.BorderThickness = new Thickness(0);
                    }
                }
            }
            e.Handled = true;
        }
        #endregion
    }
}
