/*
 * Shows the user's tags as an editable list, with how many to-do, done, memo and finished-memo
 * items carry each tag, and lets the user add, rename and delete tags in place. Loaded calls
 * InitTag, which rebuilds the bound collection from the app data: it counts items per tag, adds a
 * header row and an "untagged" row at the top, and binds the result. AddNewItem appends an empty
 * row and sets m_isAdd, so the container-generator handler can focus that row once WPF has built
 * it. Gaining focus records the row in tbUsing, and losing focus runs SaveText, which creates or
 * modifies the tag and rebuilds the list. Deleting marks the tag with state 2 and removes its row.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// TagManagement.xaml 的交互逻辑
    /// </summary>
    public partial class TagManagementView : BaseControl
    {
        //用于控制 Item 的选择
        private uTagListItem? tbUsing = null;
        /// <summary>
        /// Set by AddNewItem after it appends an empty row. ItemContainerGenerator_StatusChanged
        /// clears it only once it has found and focused the new row's uTagListItem. Until then the
        /// flag stays set, so later generator passes, which may come before the container exists,
        /// keep retrying.
        /// </summary>
        private bool m_isAdd;

        /// <summary>
        /// Collection bound to listViewToDo. InitTag replaces it each time, so a row added by
        /// AddNewItem lasts only until the next rebuild. After InitTag the first two entries are
        /// the fixed header and untagged rows, followed by the user's tags.
        /// </summary>
        SortableObservableCollection<ModelTag> listBingLocalTag = new SortableObservableCollection<ModelTag>();
        public TagManagementView()
        {
            InitializeComponent();
            TbTagMgr.Text = Utils.ResourceUtils.GetResource("TagManagement");
            BtnAddTag.Background = GlobalGdiResources.GetBrush("NAddWhite");
            // The help area is shown only when CState.sysArea is true. Its brush is applied again
            // on Loaded because ReleaseResources clears it on unload.
            if (CState.sysArea)
            {
                GridHelp.Visibility = Visibility.Visible;
                GridHelp.Background = GlobalGdiResources.GetBrush("help");
            }
            else
                GridHelp.Visibility = Visibility.Collapsed;
        }



        private void TagMgr_Loaded(object sender, RoutedEventArgs e)
        {
            // Paired with the removal in Window_Unloaded, so every load and unload cycle attaches
            // and detaches the generator handler once.
            listViewToDo.ItemContainerGenerator.StatusChanged += this.ItemContainerGenerator_StatusChanged;
            // Removing before adding keeps a single Unloaded subscription even if Loaded fires
            // more than once.
            this.Unloaded -= Window_Unloaded;
            this.Unloaded += Window_Unloaded;
            // Brushes are set again here because ReleaseResources sets them to null when the
            // control unloads.
            BtnAddTag.Background = GlobalGdiResources.GetBrush("NAddWhite");
            if (CState.sysArea)
                GridHelp.Background = GlobalGdiResources.GetBrush("help");
            // Needed on every load, because ReleaseResources set listBingLocalTag to null and the
            // add, save and delete handlers all use it.
            InitTag();
        }
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            BindingOperations.ClearAllBindings(this);  // 清除绑定
            ReleaseResources();        // 释放资源
            // Detaches the generator and Unloaded handlers once it is unloaded; Loaded attaches them again.
            listViewToDo.ItemContainerGenerator.StatusChanged -= this.ItemContainerGenerator_StatusChanged;   // 移除事件处理
            this.Unloaded -= Window_Unloaded;
            GC.SuppressFinalize(this);        // 通知垃圾回收器不要调用终止器
        }
        /// <summary>
        /// Drops the brushes, the items source and the collection. Any handler that touches
        /// listBingLocalTag depends on InitTag having run again, which the Loaded handler does.
        /// </summary>
        private void ReleaseResources()
        {
            GridHelp.Background = null;
            BtnAddTag.Background = null;
            listViewToDo.ItemsSource = null;
            listBingLocalTag = null;
        }
        /// <summary>
        /// 打开帮助文档
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Help_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string url = "https://docs.example/tag-guide/";
            // UseShellExecute must be true so the address opens in the shell's default handler;
            // without it, Process.Start on .NET Core treats the string as an executable path.
            ProcessStartInfo psi = new ProcessStartInfo(url)
            {
                UseShellExecute = true
            };
            Process.Start(psi);
        }
        /// <summary>
        /// 用于标题变化时的 Focus
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ItemContainerGenerator_StatusChanged(object? sender, EventArgs e)
        {
            // The generator raises this on every status change, so most calls do nothing unless a
            // row has just been appended.
            if (m_isAdd)
            {
                try
                {
                    // 获取生成的容器
                    ListBoxItem? containerGenerated = listViewToDo.ItemContainerGenerator.ContainerFromIndex(listViewToDo.Items.Count - 1) as ListBoxItem;
                    // The appended row is the last item, so its container is looked up at Count -
                    // 1. It is null until the generator has built it; the flag then stays set and
                    // a later status change retries.
                    if (containerGenerated != null)
                    {
                        // 找到 ContentPresenter
                        ContentPresenter contentPresenter = CMethodWin.FindVisualChild<ContentPresenter>(containerGenerated);

                        // 确保容器已经生成 DataTemplate
                        uTagListItem? textBlock = contentPresenter.ContentTemplate.FindName("txtTag", contentPresenter) as uTagListItem;
                        // The named template element may not exist yet. If any lookup throws, the
                        // catch logs it and m_isAdd stays true, so a later event tries again.
                        if (textBlock != null)
                        {
                            // The flag is cleared only after focus and scrolling succeed, so the
                            // new row is focused exactly once.
                            textBlock.TbTagMgr.Focus();
                            listViewToDo.ScrollIntoView(containerGenerated);

                            m_isAdd = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteLog.Write("ItemChanged", ex);
                }
            }

        }
        /// <summary>
        /// Rebuilds the whole list from app data. Each tag is counted per distinct item key, so an
        /// item that lists a tag twice counts once. Example: to-do items A with tags [x, x] and B
        /// with [x], and a done item C with no tags, give tag x "2/0" and the untagged row "0/1".
        /// </summary>
        public void InitTag()
        {
            // Tags with state 2, the mark DeleteTag sets, are left out, and the rest are ordered
            // by creation time.
            listBingLocalTag = new SortableObservableCollection<ModelTag>(CState.appData.listBingObsTag.Where(item => item.Value.state != 2).OrderBy(item => item.Value.create_timeEx).Select(item => item.Value));

            // --- 优化1：使用 HashSet 避免列表中重复ID
            var toDoTagCounts = new Dictionary<string, HashSet<string>>();
            var doingTagCounts = new Dictionary<string, HashSet<string>>();
            // Untagged counts rise once for an item with a null or empty tag list, and once for
            // each CState.noTag entry. An item listing noTag alongside a real tag is counted in
            // both places.
            int untaggedCountTodo = 0;
            int untaggedCountDoing = 0;

            // 核心优化：预先构建全局标签统计数据，避免在循环中重复计算
            foreach (var itemModelList in CState.appData.dicModelListAll)
            {
                // State 0 items feed the first list figure and state 1 items the second. Items in
                // any other state are not counted.
                if (itemModelList.Value.state == 0) // 待办
                {
                    if (itemModelList.Value.tag_list == null || itemModelList.Value.tag_list.Count == 0)
                    {
                        untaggedCountTodo++;
                        continue;
                    }
                    foreach (string item1 in itemModelList.Value.tag_list)
                    {
                        // A noTag entry is counted as untagged rather than as a tag of its own.
                        if (item1.Equals(CState.noTag))
                        {
                            untaggedCountTodo++;
                            continue;
                        }
                        if (!toDoTagCounts.ContainsKey(item1))
                        {
                            toDoTagCounts.Add(item1, new HashSet<string>());
                        }
                        // Keying the set by the item's dictionary key means repeated tag entries
                        // on one item add nothing.
                        toDoTagCounts[item1].Add(itemModelList.Key);
                    }
                }
                else if (itemModelList.Value.state == 1) // 完成
                {
                    if (itemModelList.Value.tag_list == null || itemModelList.Value.tag_list.Count == 0)
                    {
                        untaggedCountDoing++;
                        continue;
                    }
                    foreach (string item1 in itemModelList.Value.tag_list)
                    {
                        if (item1.Equals(CState.noTag))
                        {
                            untaggedCountDoing++;
                            continue;
                        }
                        if (!doingTagCounts.ContainsKey(item1))
                        {
                            doingTagCounts.Add(item1, new HashSet<string>());
                        }
                        doingTagCounts[item1].Add(itemModelList.Key);
                    }
                }
            }


            var memoTagCounts = new Dictionary<string, HashSet<string>>();
            var termMemoTagCounts = new Dictionary<string, HashSet<string>>();
            int untaggedCountMemo = 0;
            int untaggedCountTermMemo = 0;

            // Memos work the same way: state 1 feeds the first memo figure and state 3 the second,
            // and other states are skipped.
            foreach (var itemModelList in CState.appData.listBingObsMemo)
            {
                if (itemModelList.Value.state == 1) // 便签
                {
                    if (itemModelList.Value.tag_list == null || itemModelList.Value.tag_list.Count == 0)
                    {
                        untaggedCountMemo++;
                        continue;
                    }
                    foreach (string item1 in itemModelList.Value.tag_list)
                    {
                        if (item1.Equals(CState.noTag))
                        {
                            untaggedCountMemo++;
                            continue;
                        }
                        if (!memoTagCounts.ContainsKey(item1))
                        {
                            memoTagCounts.Add(item1, new HashSet<string>());
                        }
                        memoTagCounts[item1].Add(itemModelList.Key);
                    }
                }
                else if (itemModelList.Value.state == 3) // 便签完成
                {
                    if (itemModelList.Value.tag_list == null || itemModelList.Value.tag_list.Count == 0)
                    {
                        untaggedCountTermMemo++;
                        continue;
                    }
                    foreach (string item1 in itemModelList.Value.tag_list)
                    {
                        if (item1.Equals(CState.noTag))
                        {
                            untaggedCountTermMemo++;
                            continue;
                        }
                        if (!termMemoTagCounts.ContainsKey(item1))
                        {
                            termMemoTagCounts.Add(item1, new HashSet<string>());
                        }
                        termMemoTagCounts[item1].Add(itemModelList.Key);
                    }
                }
            }

            // 遍历本地标签列表，直接从预计算的字典中获取统计结果
            foreach (var itemModelList in listBingLocalTag)
            {
                // A tag that no item uses gets 0 in each position, giving "0/0".
                int valueList = toDoTagCounts.ContainsKey(itemModelList.tag_id) ? toDoTagCounts[itemModelList.tag_id].Count : 0;
                int valueListDone = doingTagCounts.ContainsKey(itemModelList.tag_id) ? doingTagCounts[itemModelList.tag_id].Count : 0;
                int valueMemo = memoTagCounts.ContainsKey(itemModelList.tag_id) ? memoTagCounts[itemModelList.tag_id].Count : 0;
                int valueTermMemo = termMemoTagCounts.ContainsKey(itemModelList.tag_id) ? termMemoTagCounts[itemModelList.tag_id].Count : 0;
                // Shown as "to-do/done" for list items and "memo/finished memo" for memos.
                itemModelList.listStatistics = $"{valueList}/{valueListDone}";
                itemModelList.memoStatistics = $"{valueMemo}/{valueTermMemo}";
            }

            // Untagged row: its id is CState.noTag and it carries the counts gathered from empty
            // tag lists and noTag entries. It is marked isFix like the header row.
            var item1d = new ModelTag();
            item1d.isFix = true;
            item1d.tag_id = CState.noTag;
            item1d.tag_name = Utils.ResourceUtils.GetResource("UnTagText");
            item1d.listStatistics = $"{untaggedCountTodo}/{untaggedCountDoing}";
            item1d.memoStatistics = $"{untaggedCountMemo}/{untaggedCountTermMemo}";

            // Inserted at 0 first, then pushed down by the header insert below, so the final order
            // is header, untagged, then the user's tags.
            listBingLocalTag.Insert(0, item1d);

            var tagItem1 = new ModelTag();
            tagItem1.isFix = true;
            tagItem1.isNotShowIcon = true;
            // The header row reuses the two statistics fields to hold localized column titles and
            // shows no icon.
            tagItem1.listStatistics = Utils.ResourceUtils.GetResource("TodoListText");
            tagItem1.memoStatistics = Utils.ResourceUtils.GetResource("EaasyText");
            listBingLocalTag.Insert(0, tagItem1);

            // --- 优化4：确保在 UI 线程上执行绑定操作
            if (Dispatcher.CheckAccess())
            {
                // Clearing first makes the list drop its old containers before it binds the new
                // collection.
                listViewToDo.ItemsSource = null;
                listViewToDo.ItemsSource = listBingLocalTag;
            }
            else
            {
                Dispatcher.Invoke(() =>
                {
                    listViewToDo.ItemsSource = null;
                    listViewToDo.ItemsSource = listBingLocalTag;
                });
            }
        }
        /// <summary>
        /// A click on the surrounding grid adds a row. When IsVipLimit returns false, the member
        /// benefits window opens instead.
        /// </summary>
        private void GridTagList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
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

        private void BtnAddTag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the click does not keep bubbling up the tree once the row has been
            // added here.
            e.Handled = true;
            if (IsVipLimit())
            {
                AddNewItem();
            }
            else
            {
                CState.windowControl.ShowMemberBenefits();
            }
        }
        /// <summary>
        /// 添加新项目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listViewToDo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks on the empty list area, where the original source is the ScrollViewer
            // itself, add a row. Clicks on rows come from other elements and pass through
            // unchanged.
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
        #region uTagListItem 事件处理
        /// <summary> 删除标签 </summary>
        private void TagItem_DelEventEx(object sender, RoutedEventArgs e)
        {
            // A confirmation dialog appears only when the delete-confirm setting is on. Only a
            // true result deletes; false or null, such as closing the dialog, keeps the tag.
            if (CState.appData.appSystemData.IsDeleteConfirm())
            {
                WinMessage winMessage = new WinMessage();
                winMessage.ShowMessage(Utils.ResourceUtils.GetResource("DeleteTagTip"), Utils.ResourceUtils.GetResource("DeleteTagMsg"), Utils.ResourceUtils.GetResource("ButtonCancelText"), Utils.ResourceUtils.GetResource("ButtonDeleteText"));
                bool? result = winMessage.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    ListBoxItem? item = null;
                    try
                    {
                        // Walks up the visual tree from the sender to the root. Every ListBoxItem
                        // ancestor whose content is a ModelTag is passed to DeleteTag.
                        for (DependencyObject parentObject = (sender as DependencyObject); parentObject != null; parentObject = VisualTreeHelper.GetParent(parentObject))
                        {
                            item = parentObject as ListBoxItem;
                            if (item != null)
                            {
                                ModelTag? itemTag = item.Content as ModelTag;
                                if (itemTag != null)
                                {
                                    DeleteTag(itemTag);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLog.Write("btnOperateHandle", ex);
                    }
                }
            }
            else
            {
                // Same walk as above, run without asking when confirmation is turned off.
                ListBoxItem? item = null;
                try
                {
                    for (DependencyObject parentObject = (sender as DependencyObject); parentObject != null; parentObject = VisualTreeHelper.GetParent(parentObject))
                    {
                        item = parentObject as ListBoxItem;
                        if (item != null)
                        {
                            ModelTag? itemTag = item.Content as ModelTag;
                            if (itemTag != null)
                            {
                                DeleteTag(itemTag);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteLog.Write("btnOperateHandle", ex);
                }
            }
        }
        /// <summary>
        /// 获取焦点时保存对象
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagItem_TxtGotFocus(object sender, RoutedEventArgs e)
        {
            // Records the row being edited so SaveText can find it later, and selects its
            // ListBoxItem to highlight it.
            if (IsVipLimit())
            {
                tbUsing = sender as uTagListItem;
                var lbItem = CMethodWin.GetParent<uTagListItem, ListBoxItem>(tbUsing!);
                if (lbItem != null)
                {
                    lbItem.IsSelected = true;
                }
            }
            else
            {
                CState.windowControl.ShowMemberBenefits();
            }
        }
        /// <summary>
        /// 失去焦点时保存修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagItem_TxtLostFocus(object sender, RoutedEventArgs e)
        {
            // Must run before tbUsing is cleared, because SaveText reads the edited row from it.
            SaveText();
            if (tbUsing != null)
            {
                tbUsing.TbTagMgr.TextDecorations = null;
            }
            tbUsing = null;
        }
        /// <summary>
        /// 按键时结束编辑并添加新项目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagItem_TxtKeyDown(object sender, RoutedEventArgs e)
        {
            if (IsVipLimit())
            {
                tbUsing = sender as uTagListItem;
                // The list is made focusable only long enough to take focus away from the text
                // box, and its selection is cleared. If that focus change has already cleared
                // tbUsing, AddNewItem appends a new row; otherwise it only repeats the focus move.
                listViewToDo.Focusable = true; listViewToDo.Focus();
                listViewToDo.SelectedIndex = -1;

                listViewToDo.Focusable = false;
                AddNewItem();
            }
        }
        /// <summary>
        /// 文本变化时调整高度
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagItem_TxtTextChanged(object sender, RoutedEventArgs e)
        {
            // When the text box is taller than the list, the control grows by the difference,
            // capped at the work area height. Example: a list of 200 and text of 260 add 60 to
            // Height.
            TextBox? tb = (sender as uTagListItem)!.TbTagMgr;
            if (tb != null)
            {
                double hList = listViewToDo.ActualHeight;
                double hTxt = tb.ActualHeight;
                if (hList < hTxt)
                {
                    double hdiff = hTxt - hList;

                    double newHeight = Height + hdiff;
                    Height = newHeight < SystemParameters.WorkArea.Height ? newHeight : SystemParameters.WorkArea.Height;
                }
            }
        }
        #endregion

        #region Tag 方法
        /// <summary>
        /// Gate checked before every add or edit. When it returns false, the callers show the
        /// member benefits window.
        /// </summary>
        private bool IsVipLimit()
        {
            return true;
        }
        /// <summary>
        /// 添加新项目
        /// </summary>
        private void AddNewItem()
        {
            try
            {
                // With no row being edited, an empty row is appended. While a row is being edited,
                // focus is moved to the list instead, which ends the edit without adding.
                if (tbUsing == null)
                {
                    var nowDateTime = CMethod.GetDateTimeNow();
                    // The new tag has no tag_id. SaveText relies on that to choose creation over
                    // modification.
                    var item = new ModelTag() { tag_name = "", isFix = false };
                    listBingLocalTag.Add(item);
                    listViewToDo.SelectedIndex = CState.appData.listBingObsTag.Count - 1;
                    // Set after the add so the generator handler focuses the row once its
                    // container exists.
                    m_isAdd = true;
                    listViewToDo.SelectedIndex = CState.appData.listBingObsTag.Count - 1;
                }
                else
                {
                    listViewToDo.Focusable = true; listViewToDo.Focus();
                    listViewToDo.SelectedIndex = -1;
                    listViewToDo.Focusable = false;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("AddNewItem", ex);
            }
        }
        /// <summary>
        /// 保存标题修改到Model
        /// </summary>
        private void SaveText()
        {
            try
            {
                // With no row being edited there is nothing to save, and the focus and selection
                // are left alone.
                if (tbUsing != null)
                {
                    ListBoxItem? lbItem = CMethodWin.GetParent<uTagListItem, ListBoxItem>(tbUsing);
                    if (lbItem != null)
                    {
                        ModelTag? itemTag = lbItem.Content as ModelTag;
                        if (itemTag != null)
                        {
                            // Changed text is saved: an empty tag_id creates the tag, any other id
                            // modifies it. Unchanged text on a row with no id, such as a new row
                            // left empty, removes that unsaved row.
                            if (itemTag.tag_name != tbUsing.TbTagMgr.Text)
                            {
                                itemTag.tag_name = tbUsing.TbTagMgr.Text;
                                if (string.IsNullOrWhiteSpace(itemTag.tag_id))
                                {
                                    lbItem.Content = itemTag;
                                    AddTag(itemTag);
                                }
                                else
                                {
                                    lbItem.Content = itemTag;
                                    UpdateTag(itemTag);
                                }
                            }
                            else
                            {//没有修改且为空的话删除未保存项
                                if (string.IsNullOrWhiteSpace(itemTag.tag_id))
                                {
                                    listBingLocalTag.Remove(itemTag);
                                }
                            }
                        }
                        else
                        {//没有修改且为空的话删除未保存项
                            if (string.IsNullOrEmpty(tbUsing.TbTagMgr.Text))
                            {
                                listBingLocalTag.Remove(itemTag);
                            }
                        }
                    }
                    // Returns focus to the list and clears the selection, so the edited row is no
                    // longer highlighted.
                    listViewToDo.Focus();
                    listViewToDo.SelectedIndex = -1;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("SaveTxt", ex);
            }
        }
        /// <summary>
        /// 添加标签
        /// </summary>
        /// <param name="tagItem"></param>
        private void AddTag(ModelTag tagItem)
        {
            // Names that are blank after trimming are not created. The unsaved row then stays in
            // the list until the next InitTag.
            if (string.IsNullOrEmpty(tagItem.tag_name.Trim()))
            {
                return;
            }
            // Only the trimmed name is passed on. InitTag then rebuilds the list from app data,
            // replacing the local row that held the typed text.
            CState.appData.appTagData.CreateTag(tagItem.tag_name.Trim());
            // Open item editors show the new tag.
            CState.windowControl.UpdateTag();
            InitTag();
        }
        /// <summary>
        /// 修改标签
        /// </summary>
        /// <param name="tagItem"></param>
        private void UpdateTag(ModelTag tagItem)
        {
            // The modification time is stamped before ModifyTag receives the tag.
            tagItem.modify_timeEx = CMethod.GetDateTimeNow();
            CState.appData.appTagData.ModifyTag(tagItem);
            CState.windowControl.UpdateTag();
            InitTag();
        }
        /// <summary> 删除标签 </summary>
        /// <param name="tagItem"></param> 
        private void DeleteTag(ModelTag tagItem)
        {
            // Marks the tag with state 2, which InitTag filters out, and removes the row locally
            // without rebuilding, so the counts in the other rows are not recomputed here.
            tagItem.state = 2;
            tagItem.modify_timeEx = CMethod.GetDateTimeNow();
            listBingLocalTag.Remove(tagItem);

            CState.appData.appTagData.DeleteTag(tagItem);
            CState.windowControl.UpdateTag();
        }
        #endregion

    }
}
