using Panuon.WPF.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// BoardManagementView.xaml 的交互逻辑
    /// </summary>
    public partial class BoardManagementView : BaseControl
    {
        /// <summary>
        /// Local database handle, used only to create or modify board setting rows; the board
        /// itself is stored through the app board data.
        /// </summary>
        private LocalDb localDB = new LocalDb();
        /// <summary>
        /// The board being edited. A new board starts without an id, and UpdateBoardData gives it
        /// one on the first save, so later saves take the modify path.
        /// </summary>
        private ModelBoard modelBoard;
        /// <summary>
        /// Display setting paired with the board; its board_id is set to the board's id before each
        /// write.
        /// </summary>
        private ModelBoardSetting boardSetting;
        /// <summary>
        /// Tag toggles in display order: index 0 is the untagged entry, indexes 1..n follow the
        /// enumeration order of the tag dictionary.
        /// </summary>
        private uBorderTextBlock[] uArrayTag;
        /// <summary>
        /// True only while InitData applies stored values to the switches, so the change handlers
        /// skip saving.
        /// </summary>
        private bool isInit = false;
        /// <summary>
        /// Watermark color captured at construction, put back once the name box has text after an
        /// empty-name store turned it red.
        /// </summary>
        private Brush watermarkForeground;

        /// <summary>
        /// A null or empty boardId opens the view for a new board; any other value is read from the
        /// board dictionary by its indexer.
        /// </summary>
        public BoardManagementView(string boardId)
        {
            this.InitializeComponent();
            ResourceUtils.SetDynamicResourceKey(TbBoardMgr, TextBlock.TextProperty, "TodoBoard");
            ResourceUtils.SetDynamicResourceKey(TbReturn, TextBlock.TextProperty, "ButtonCancelText");
            ResourceUtils.SetDynamicResourceKey(TbCommit, TextBlock.TextProperty, "ButtonStoreText");
            // Each help icon gets the "help" brush and a localized tooltip; the alert icon and the
            // info icon share one tooltip text.
            GdViewAllTodo.Background = GlobalGdiResources.GetBrush("help");
            GdViewAllTodo.ToolTip = ResourceUtils.GetResource("NewCreateTodoTip");
            GdViewTag.Background = GlobalGdiResources.GetBrush("help");
            GdViewTag.ToolTip = ResourceUtils.GetResource("CreateTodoInheritTagTip");
            GdAlertIcon.Background = GlobalGdiResources.GetBrush("help");
            GdAlertIcon.ToolTip = ResourceUtils.GetResource("BoardSameContentTip");
            GdInfoIcon.Background = GlobalGdiResources.GetBrush("help");
            GdInfoIcon.ToolTip = ResourceUtils.GetResource("BoardSameContentTip");
            TextBoxHelper.SetWatermark(TxtBoardName, ResourceUtils.GetResource("BoardNameWatermark"));
            watermarkForeground = TextBoxHelper.GetWatermarkForeground(TxtBoardName);
            TbViewAllTodo.Text = ResourceUtils.GetResource("ViewAllTodoText");
            TbCreateTag.Text = ResourceUtils.GetResource("CreateTagTodoText");
            TbViewTag.Text = ResourceUtils.GetResource("ViewTagText");
            TbViewDone.Text = ResourceUtils.GetResource("ViewDoneText");
            TbViewSchedule.Text = ResourceUtils.GetResource("ViewScheduleText");
            TbViewCountDown.Text = ResourceUtils.GetResource("ViewCountDownText");
            // Both notice panels start hidden and appear only when a tag choice matches another
            // board.
            GbInfomation.Visibility = Visibility.Collapsed;
            GbAlert.Visibility = Visibility.Collapsed;
            this.FitterUi();
            this.InitData(boardId);
        }

        /// <summary>
        /// 重新调整界面
        /// </summary>
        private void FitterUi()
        {
            // Either language setting gives the three canvases a width of 520.
            if (CState.sysLanguage == true)
            {
                CvCreateTag.Width = 520.0D;
                CvViewAllTodo.Width = 520.0D;
                CvViewDone.Width = 520.0D;
            }
            else
            {
                CvCreateTag.Width = 520.0D;
                CvViewAllTodo.Width = 520.0D;
                CvViewDone.Width = 520.0D;
            }
        }

        /// <summary>
        /// Bindings are cleared first, then references are dropped, and the handler detaches itself
        /// so a later Unloaded event does not run it again.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // 清理所有Binding
            BindingOperations.ClearAllBindings(this);

            // 释放资源
            ReleaseResources();

            // 取消事件注册
            this.Unloaded -= Window_Unloaded;

            // 不再执行终结器
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放一些引用资源
        /// </summary>
        private void ReleaseResources()
        {
            // Drops the help brushes set in the constructor.
            GdViewAllTodo.Background = null;
            GdViewTag.Background = null;
            GdAlertIcon.Background = null;
            GdInfoIcon.Background = null;

            // Releases the board, its setting and the toggle array so the view no longer holds
            // them after unload.
            modelBoard = null;
            boardSetting = null;
            uArrayTag = null;
        }

        /// <summary>
        /// 初始化界面数据
        /// </summary>
        private void InitData(string boardId)
        {
            // A new board starts with no tags and the default status list. The default setting
            // lookup receives the same empty id.
            if (string.IsNullOrEmpty(boardId))
            {
                Cboard_filter_rule filter = new Cboard_filter_rule(new List<string>(), CState.contain_listDefault);
                modelBoard = new ModelBoard()
                {
                    board_filter_rule_TagList = filter
                };
                boardSetting = CState.appData.appBoardData.GetDefaultModelBoardSetting(boardId);
                TxtBoardName.Text = "";
            }
            else
            {
                modelBoard = CState.appData.listBingObsBoard[boardId];
                boardSetting = CState.appData.appBoardData.GetBoardSetting(boardId);
                TxtBoardName.Text = modelBoard.board_name;
            }

            GbInfomation.Visibility = Visibility.Collapsed;
            GbAlert.Visibility = Visibility.Collapsed;

            //初始化是否显示任务标签
            this.InitTag();
            //初始化期间不保存看板数据
            isInit = true;
            //视图展示所有待办
            if (modelBoard.board_filter_rule_TagList != null &&
                modelBoard.board_filter_rule_TagList.contain_tag.Contains(CState.allTag))
            {
                ViewAllTodoChk.IsChecked = true;
                SetAllTodoTagChange(true);
            }
            else
            {
                ViewAllTodoChk.IsChecked = false;
            }

            //新创建待办继承任务标签，未设置标签时默认选中
            if (modelBoard.board_filter_rule_TagList == null || modelBoard.board_filter_rule_TagList.contain_tag.Count == 0)
            {
                CreateTagChk.IsChecked = true;
                SetAllTodoTagChecked(true);
            }
            else
            {
                CreateTagChk.IsChecked = false;
            }

            //视图包含已完成的待办
            if (modelBoard.board_filter_rule_TagList.contain_list != null &&
                modelBoard.board_filter_rule_TagList.contain_list.Contains("2"))
            {
                ViewDoneChk.IsChecked = true;
            }
            else
            {
                ViewDoneChk.IsChecked = false;
            }

            // Any nonzero HiddenEvents turns the schedule switch on; saving writes back only 0 or
            // 1.
            if (boardSetting.HiddenEvents == 0)
            {
                ViewScheduleChk.IsChecked = false;
            }
            else
            {
                ViewScheduleChk.IsChecked = true;
            }

            // Same rule for countdowns: nonzero means on.
            if (boardSetting.HiddenCountdowns == 0)
            {
                ViewCountDownChk.IsChecked = false;
            }
            else
            {
                ViewCountDownChk.IsChecked = true;
            }

            // Dropping the flag lets later user changes save right away.
            isInit = false;

            if (string.IsNullOrEmpty(boardId))
            {
                // Only a new board puts focus on its name box; the background-priority
                // Keyboard.Focus call below repeats it after pending dispatcher work has run.
                this.TxtBoardName.Focus();
                //只需加入一个异步设置焦点事件即可，该代码只在第一次执行时可设置焦点成功。
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    Keyboard.Focus(TxtBoardName);
                }));
            }
        }

        private void InitTag()
        {
            // Rebuilds the tag row from scratch: with n tags the array holds n+1 toggles. If the
            // tag dictionary is null, the row and uArrayTag stay as they were.
            if (CState.appData.listBingObsTag != null)
            {
                this.SpTags.Children.Clear();
                uArrayTag = new uBorderTextBlock[CState.appData.listBingObsTag.Count + 1];
                // Slot 0 is the untagged entry; its Tag is the no-tag marker, and it is checked
                // when the stored rule contains that marker.
                uArrayTag[0] = new uBorderTextBlock()
                {
                    Height = 20,
                    CornerRadius = new CornerRadius(10),
                    Padding = new Thickness(9, 3, 9, 2),
                    FontSize = 12,
                    BrushCheckedBkg = this.FindResource("sBrushCommon") as LinearGradientBrush,
                    IsCanClick = true,
                    IsEnabled = true,
                    IsChecked = modelBoard.board_filter_rule_TagList != null && modelBoard.board_filter_rule_TagList.contain_tag.Contains(CState.noTag),
                    Text = ResourceUtils.GetResource("UnTagText"),
                    Tag = CState.noTag,
                    Margin = new Thickness(0, 0, 12, 12),
                };
                this.SpTags.Children.Add(uArrayTag[0]);

                // index runs from 1 to n. Each toggle's Tag holds its tag id, and that id is what
                // a save records.
                int index = 1;
                foreach (var item in CState.appData.listBingObsTag)
                {
                    ModelTag tag = item.Value;
                    uArrayTag[index] = new uBorderTextBlock()
                    {
                        Height = 20,
                        CornerRadius = new CornerRadius(10),
                        Padding = new Thickness(9, 3, 9, 2),
                        FontSize = 12,
                        BrushCheckedBkg = this.FindResource("sBrushCommon") as LinearGradientBrush,
                        IsCanClick = true,
                        IsEnabled = true,
                        IsChecked = modelBoard.board_filter_rule_TagList != null && modelBoard.board_filter_rule_TagList.contain_tag.Contains(tag.tag_id),
                        Text = tag.tag_name,
                        Tag = tag.tag_id,
                        Margin = new Thickness(0, 0, 12, 12),
                    };
                    this.SpTags.Children.Add(uArrayTag[index]);
                    index++;
                }
                // Handlers are attached only after every IsChecked has been set, so loading the
                // stored state calls no save or duplicate check.
                foreach (var item in uArrayTag)
                {
                    item.IsCheckedChange += Tag_IsCheckedChange;
                }
            }
        }

        /// <summary>
        /// 提交看板数据
        /// </summary>
        private void CommitBoard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Stores with the empty-name check; an empty name keeps this view open.
            this.UpdateBoardData(true);
            // Same trimmed test as in UpdateBoardData: a name of only spaces counts as empty and
            // keeps the view open.
            if (string.IsNullOrEmpty(TxtBoardName.Text.Trim()))
            {
                return;
            }
            // Goes back to the board list once the store has passed the name check.
            CState.windowControl.ShowBoardManagementList();
        }

        private void ReturnGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cancel stores nothing itself, but changes the handlers already stored stay stored.
            CState.windowControl.ShowBoardManagementList();
        }

        /// <summary>
        /// 标签选中状态改变
        /// </summary>
        private void Tag_IsCheckedChange(object sender, RoutedEventArgs e)
        {
            // Each tag change hides both notices first, so only the result of this change shows.
            GbAlert.Visibility = Visibility.Collapsed;
            GbInfomation.Visibility = Visibility.Collapsed;

            uBorderTextBlock uItem = sender as uBorderTextBlock;
            //选中了标签的情况下，必须取消看板视图显示所有待办
            if ((sender as uBorderTextBlock).IsChecked)
            {
                if (ViewAllTodoChk.IsChecked.Value)
                {
                    ViewAllTodoChk.IsChecked = false;
                }
            }
            //选择了创建任务标签的情况下，必须取消创建任务时新建待办继承任务标签
            if (uItem.IsChecked)
            {
                if (CreateTagChk.IsChecked.Value)
                {
                    CreateTagChk.IsChecked = false;
                }
            }
            // InitData's calls to SetAllTodoTagChange and SetAllTodoTagChecked clear toggles while
            // isInit is true, so any change event they cause skips the save.
            IsRepeatBoardTag();
            if (!isInit)
                this.UpdateBoardData();
        }

        /// <summary>
        /// 判断所选标签是否与其他看板重复
        /// </summary>
        private void IsRepeatBoardTag()
        {
            // Compares the checked tag ids with each stored board's list. With nothing checked
            // there is nothing to compare. The first match puts that board's name in the info
            // notice and stops.
            var tagList = uArrayTag.Where(item => item.IsChecked).Select(item => $"{item.Tag}").ToList();
            if (tagList.Count == 0)
            {
                return;
            }
            foreach (var v in CState.appData.listBingObsBoard)
            {
                // A new board has no id, so every stored board is compared; an existing board
                // skips its own entry by key.
                if (string.IsNullOrEmpty(modelBoard.board_id))
                {
                    List<string> tagContains = v.Value.board_filter_rule_TagList.contain_tag;
                    if (!IsRepateTag(tagContains, tagList))
                    {
                        continue;
                    }
                    TbInfomation.Text = string.Format(ResourceUtils.GetResource("RepeatBoardTagText"), v.Value.board_name);
                    GbInfomation.Visibility = Visibility.Visible;
                    return;
                }
                else if (!string.IsNullOrEmpty(modelBoard.board_id) && v.Key != modelBoard.board_id)
                {
                    List<string> tagContains = v.Value.board_filter_rule_TagList.contain_tag;
                    if (!IsRepateTag(tagContains, tagList))
                    {
                        continue;
                    }
                    TbInfomation.Text = string.Format(ResourceUtils.GetResource("RepeatBoardTagText"), v.Value.board_name);
                    GbInfomation.Visibility = Visibility.Visible;
                    return;
                }
            }
        }

        /// <summary>
        /// 判断看板是否存在任务标签
        /// </summary>
        /// <param name="contain_tag"></param>
        /// <param name="listTagTemp"></param>
        /// <returns></returns>
        private bool IsRepateTag(List<string> contain_tag, List<string> listTagTemp)
        {
            // True when both lists hold the same ids in any order: {a,b} against {b,a} passes, and
            // against {a,b,c} fails on count. Ids are not matched one to one, so {a,a} against
            // {a,b} also passes.
            return listTagTemp.All(p => contain_tag.Any(r => r.Equals(p))) && listTagTemp.Count == contain_tag.Count;
        }

        private void SetAllTodoTagChecked(bool isAll)
        {
            if (isAll)
            {
                TbInfomation.Text = string.Empty;
                GbInfomation.Visibility = Visibility.Collapsed;
                TbAlert.Text = string.Empty;
                GbAlert.Visibility = Visibility.Collapsed;
                ViewAllTodoChk.IsChecked = false;
                foreach (var item in uArrayTag)
                {
                    item.IsChecked = false;
                }
            }
        }

        private void SetAllTodoTagChange(bool isAll)
        {
            if (isAll)
            {
                CreateTagChk.IsChecked = false;
                foreach (var item in uArrayTag)
                {
                    item.IsChecked = false;
                }
                TbInfomation.Text = string.Empty;
                GbInfomation.Visibility = Visibility.Collapsed;
                TbAlert.Text = string.Empty;
                GbAlert.Visibility = Visibility.Collapsed;
                foreach (var v in CState.appData.listBingObsBoard)
                {
                    // A new board has no id, so every stored board counts as another board;
                    // otherwise its own key is skipped.
                    if (string.IsNullOrEmpty(modelBoard.board_id))
                    {
                        if (v.Value.board_filter_rule_TagList != null && v.Value.board_filter_rule_TagList.contain_tag.Contains(CState.allTag))
                        {
                            TbAlert.Text = string.Format(ResourceUtils.GetResource("RepeatBoardTagText"), v.Value.board_name);
                            GbAlert.Visibility = Visibility.Visible;
                            break;
                        }
                    }
                    else if (!string.IsNullOrEmpty(modelBoard.board_id) && v.Key != modelBoard.board_id)
                    {
                        if (v.Value.board_filter_rule_TagList != null && v.Value.board_filter_rule_TagList.contain_tag.Contains(CState.allTag))
                        {
                            TbAlert.Text = string.Format(ResourceUtils.GetResource("RepeatBoardTagText"), v.Value.board_name);
                            GbAlert.Visibility = Visibility.Visible;
                            break;
                        }
                    }
                }
            }
            else
            {
                TbAlert.Text = string.Empty;
                GbAlert.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 当看板名称发生更改时，修改看板数据
        /// </summary>
        private void TxtBoardName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Puts back the normal watermark color once a name exists, undoing the red set by an
            // empty-name store.
            if (!string.IsNullOrEmpty(TxtBoardName.Text))
            {
                TextBoxHelper.SetWatermarkForeground(TxtBoardName, watermarkForeground);
            }
            // Only an existing board stores its name on focus loss, and the name is kept untrimmed
            // here. A new board gets its name and id through UpdateBoardData.
            if (modelBoard != null && !string.IsNullOrWhiteSpace(modelBoard.board_id))
            {
                this.modelBoard.board_name = TxtBoardName.Text;
                if (CState.appData.listBingObsBoard.ContainsKey(modelBoard.board_id))
                {
                    CState.appData.listBingObsBoard[modelBoard.board_id].board_name = modelBoard.board_name;
                    CState.appData.appBoardData.ModifyBoard(modelBoard);
                    // The setting uses the same modify-or-create choice as UpdateBoardData, keyed
                    // by board id.
                    if (boardSetting != null)
                    {
                        boardSetting.board_id = modelBoard.board_id;
                        if (CState.appData.dicBoardSetting.ContainsKey(modelBoard.board_id))
                        {
                            localDB.TBoardSet.ModifyBoardSet(boardSetting);
                            CState.appData.dicBoardSetting[modelBoard.board_id] = boardSetting;
                        }
                        else
                        {
                            localDB.TBoardSet.CreateBoardSet(boardSetting);
                            CState.appData.dicBoardSetting.Add(modelBoard.board_id, boardSetting);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switch的checked改变后，修改看板数据
        /// </summary>
        private void Switch_SwitchChecked(object sender, RoutedEventArgs e)
        {
            // Switch changes made by InitData are ignored.
            if (isInit)
                return;
            if (sender == ViewAllTodoChk)
            {
                SetAllTodoTagChange(ViewAllTodoChk.IsChecked.Value);
                this.UpdateBoardData();
            }
            else if (sender == CreateTagChk)
            {
                SetAllTodoTagChecked(CreateTagChk.IsChecked.Value);
            }
            else if (sender == ViewDoneChk)//包含已完成的待办
            {
                this.UpdateBoardData();
            }
            else if (sender == ViewScheduleChk)//显示日程
            {
                this.UpdateBoardData();
            }
            else if (sender == ViewCountDownChk)//显示倒数日
            {
                this.UpdateBoardData();
            }
        }

        /// <summary>
        /// 更新看板数据（标题，任务标签）
        /// </summary>
        private void UpdateBoardData(bool isStore = false)
        {
            // With isStore, used by the store button, a blank or spaces-only name blocks saving:
            // focus moves off the box and its watermark turns red.
            if (isStore)
            {
                if (string.IsNullOrEmpty(TxtBoardName.Text.Trim()))
                {
                    TbForHideFocus.Focus();
                    TextBoxHelper.SetWatermarkForeground(TxtBoardName, Brushes.Red);
                    return;
                }
            }
            // The time and trimmed name are written to the model before the blank check below, so
            // they stay on modelBoard even when that check returns.
            this.modelBoard.modify_timeEx = CMethod.GetDateTimeNow();
            this.modelBoard.board_name = TxtBoardName.Text.Trim();

            // A new board with no name is never created. An existing board with a blank name goes
            // on and is saved with that name.
            if (string.IsNullOrWhiteSpace(this.modelBoard.board_name) && string.IsNullOrWhiteSpace(this.modelBoard.board_id))
            {
                return;
            }

            List<string> tagList = new List<string>();
            bool isChange = false;//看板视图规则发生了改变
            //视图展示所有待办时，标签只能为全部标签
            if (ViewAllTodoChk.IsChecked == true)
            {
                tagList.Clear();
                tagList.Add(CState.allTag);
            }
            //新创建待办继承任务标签
            else if (CreateTagChk.IsChecked == true)
            {
                tagList.Clear();
                isChange = true;//视图规则属性改变--对看板进行重新加载

                foreach (var v in CState.appData.listBingObsTag)
                {
                    // Example: a board named "Work" reuses the id of an existing tag named "Work";
                    // if there is none, CreateTag("Work") adds one and its id becomes the only
                    // filter entry.
                    if (v.Value.tag_name.Equals(TxtBoardName.Text.Trim()))
                    {
                        tagList.Add(v.Value.tag_id);
                        break;
                    }
                }

                if (tagList.Count == 0)
                {
                    ModelTag createTag = CState.appData.appTagData.CreateTag(TxtBoardName.Text.Trim());
                    tagList.Add(createTag.tag_id);
                }
            }
            else
            {
                tagList = uArrayTag.Where(item => item.IsChecked).Select(item => $"{item.Tag}").ToList();
            }

            //判断视图规则是否发生了改变
            //获取相交值
            if (tagList.Intersect(modelBoard.board_filter_rule_TagList.contain_tag).Count() != modelBoard.board_filter_rule_TagList.contain_tag.Count ||
                modelBoard.board_filter_rule_TagList.contain_tag.Count != tagList.Count)
            {

                isChange = true;
            }
            // The status list always includes "1", so it is either {"1"} or {"1","2"}.
            List<string> contain_list = new List<string> { "1" };
            //包括已完成的待办
            if (ViewDoneChk.IsChecked.Value)
            {
                contain_list.Add("2");
            }
            //判断视图规则是否发生了改变
            //获取相交值
            if (!isChange)
            {
                if (contain_list.Intersect(modelBoard.board_filter_rule_TagList.contain_list).Count() != modelBoard.board_filter_rule_TagList.contain_list.Count ||
                    modelBoard.board_filter_rule_TagList.contain_list.Count != contain_list.Count)
                {
                    isChange = true;
                }
            }

            // A switch that is on stores 1; off stores 0.
            boardSetting.HiddenEvents = ViewScheduleChk.IsChecked.Value == true ? 1 : 0;
            boardSetting.HiddenCountdowns = ViewCountDownChk.IsChecked.Value == true ? 1 : 0;

            // The rule is replaced with a new object built from the two lists, not edited in
            // place.
            this.modelBoard.board_filter_rule_TagList = new Cboard_filter_rule(tagList, contain_list);
            if (string.IsNullOrWhiteSpace(this.modelBoard.board_id))
            {
                // On the first save of a new board, state is 1, the create time equals the modify
                // time, and the id is a new prefixed value. The type is 4 for a memo setting, else
                // 0. With board_id now set, later calls take the modify path.
                this.modelBoard.state = 1;//新建
                this.modelBoard.create_timeEx = this.modelBoard.modify_timeEx;
                this.modelBoard.board_id = CMethod.GetTimestampNewGuid(CString.Todolist_Prefix);
                this.modelBoard.type = boardSetting.IsMemo ? 4 : 0;//备忘录 : 待办看板
                CState.appData.appBoardData.CreateBoard(modelBoard);
            }
            else
            {
                // An existing board is modified only while it is still in the dictionary. The
                // dictionary entry receives the name and rule and is passed to ModifyBoard.
                if (CState.appData.listBingObsBoard.ContainsKey(this.modelBoard.board_id))
                {
                    var item = CState.appData.listBingObsBoard[modelBoard.board_id];
                    item.board_name = modelBoard.board_name;
                    item.board_filter_rule = modelBoard.board_filter_rule;
                    CState.appData.appBoardData.ModifyBoard(item);
                }
            }
            // Every call that gets this far saves the setting. It updates the row when the
            // dictionary already holds this board id, and otherwise creates a row and a dictionary
            // entry, so the table and the dictionary stay in step.
            boardSetting.board_id = modelBoard.board_id;
            if (CState.appData.dicBoardSetting.ContainsKey(modelBoard.board_id))
            {
                localDB.TBoardSet.ModifyBoardSet(boardSetting);
                CState.appData.dicBoardSetting[modelBoard.board_id] = boardSetting;
            }
            else
            {
                localDB.TBoardSet.CreateBoardSet(boardSetting);
                CState.appData.dicBoardSetting.Add(modelBoard.board_id, boardSetting);
            }
        }
    }
}
