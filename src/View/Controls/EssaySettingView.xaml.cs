/*
 * Code-behind for a page that edits one board's settings: its name, which tags it filters on,
 * whether archived items are shown, and whether memo tags are hidden. The constructor localizes
 * the labels and calls InitSetting. InitSetting loads the board and its setting from
 * CState.appData, or builds new ones when there is no id. It then calls InitTag to build one
 * toggle chip per tag and sets the switches. Chip and switch handlers keep three modes exclusive:
 * all notes, a tag named after the board, or the checked chips. They also warn when another board
 * already has the same filter, and save through UpdateBoardSetting. The shared isInit flag blocks
 * those saves while the code itself is changing control state.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Panuon.WPF.UI;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;
using Color = System.Windows.Media.Color;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

#endregion

namespace LorroRix.View.Controls
{
    /// <summary>
    /// EssaySettingView.xaml 的交互逻辑
    /// </summary>
    public partial class EssaySettingView : BaseControl
    {
        /// <summary>
        /// Local store used to create or modify the per-board setting row that mirrors
        /// CState.appData.dicBoardSetting.
        /// </summary>
        private LocalDb localDB = new LocalDb();
        /// <summary>
        /// Board being edited: the object from CState.appData.listBingObsNote for an existing
        /// board, or a fresh ModelNote with no board_id until UpdateBoardSetting first saves it
        /// with a name.
        /// </summary>
        ModelNote modelBoard;
        /// <summary>
        /// Per-board display setting; only HiddenMemoTag is changed on this page, and board_id is
        /// re-stamped before each save.
        /// </summary>
        ModelBoardSetting boardSetting;
        /// <summary>
        /// Tag chips in display order: index 0 is the untagged chip, and the rest follow
        /// CState.appData.listBingObsTag.
        /// </summary>
        private uBorderTextBlock[]? uArrayTag;
        /// <summary>
        /// True while code is setting chips or switches itself, so the change handlers skip
        /// UpdateBoardSetting and do not save half-built state.
        /// </summary>
        private bool isInit;
        private bool IsCanSave = true;

        /// <summary>
        /// Watermark brush captured before any failed commit turns it red, so
        /// TxtNoteName_LostKeyboardFocus can put it back.
        /// </summary>
        private Brush watermarkForeground;

        public double CommonRowWidth { get; set; }

        public double ListRowWidth { get; set; }

        public double SwitchRowWidth { get; set; }

        public double TitleColWidth { get; set; }



        public EssaySettingView(string boardId)
        {
            InitializeComponent();

            this.TbEssaySetting.Text = ResourceUtils.GetResource("EssaySetting");
            ResourceUtils.SetDynamicResourceKey(this.TbReturn, TextBlock.TextProperty, "ButtonCancelText");
            ResourceUtils.SetDynamicResourceKey(this.TbCommit, TextBlock.TextProperty, "ButtonStoreText");
            TextBoxHelper.SetWatermark(this.TxtNoteName, ResourceUtils.GetResource("BoardNameWatermark"));
            this.watermarkForeground = TextBoxHelper.GetWatermarkForeground(this.TxtNoteName);

            this.TbViewTag.Text = ResourceUtils.GetResource("ViewTagText");
            this.GdViewTag.Background = GlobalGdiResources.GetBrush("help");
            this.GdViewTag.ToolTip = ResourceUtils.GetResource("CreateNoteInheritTagTip");
            this.GdInfoIcon.Background = GlobalGdiResources.GetBrush("help");
            this.GdInfoIcon.ToolTip = ResourceUtils.GetResource("BoardSameContentTip");
            this.TbCreateTag.Text = ResourceUtils.GetResource("CreateTagNoteText");
            this.TbViewAllTodo.Text = ResourceUtils.GetResource("ViewAllNoteText");
            this.GdViewAllTodo.Background = GlobalGdiResources.GetBrush("help");
            this.GdViewAllTodo.ToolTip = ResourceUtils.GetResource("NewCreateNoteTip");
            this.GdAlertIcon.Background = GlobalGdiResources.GetBrush("help");
            this.GdAlertIcon.ToolTip = ResourceUtils.GetResource("BoardSameContentTip");
            this.TbViewDone.Text = ResourceUtils.GetResource("ViewArchiveText");
            this.TbHiddenTag.Text = ResourceUtils.GetResource("HiddenMemoTagText");
            this.GbInfomation.Visibility = Visibility.Collapsed;

            // Both branches give CommonRowWidth 520, ListRowWidth 535 and SwitchRowWidth 510; only
            // TitleColWidth changes with the language flag, 56 against 175.
            if (CState.sysLanguage)
            {
                this.CommonRowWidth = 520;
                this.ListRowWidth = this.CommonRowWidth + 15d;
                this.SwitchRowWidth = this.CommonRowWidth - 10;
                this.TitleColWidth = 56;
            }
            else
            {
                this.CommonRowWidth = 520;
                this.ListRowWidth = this.CommonRowWidth + 15d;
                this.SwitchRowWidth = this.CommonRowWidth - 10;
                this.TitleColWidth = 175;
            }

            this.InitSetting(boardId);
        }

        /// <summary>
        /// Runs when the control leaves the tree: drops bindings and references, then removes
        /// itself from Unloaded so a later unload does not run it again.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            BindingOperations.ClearAllBindings(this);
            ReleaseResources();

            this.Unloaded -= this.Window_Unloaded;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears the help-icon brushes and the board, setting and chip references; handlers that
        /// read these fields must not run after this.
        /// </summary>
        private void ReleaseResources()
        {
            this.GdViewTag.Background = null;
            this.GdInfoIcon.Background = null;
            this.GdViewAllTodo.Background = null;
            this.GdAlertIcon.Background = null;
            
            
            this.modelBoard = null;
            this.boardSetting = null;
            this.uArrayTag = null;
        }

        /// <summary>
        /// Loads or creates the board and setting for boardId, then mirrors its filter rule onto
        /// the chips and switches with isInit set, so none of those assignments saves.
        /// </summary>
        private void InitSetting(string boardId)
        {
            // An empty id means a new board: its tag filter starts empty and its list filter uses
            // CState.contain_listDefault.
            if (string.IsNullOrEmpty(boardId))
            {
                Cboard_filter_rule obsfilter = new Cboard_filter_rule(new List<string>(), CState.contain_listDefault);
                this.modelBoard = new ModelNote
                {
                    board_filter_rule_TagList = obsfilter
                };
                this.boardSetting = CState.appData.appBoardData.GetDefaultModelBoardSetting(boardId);
                this.TxtNoteName.Text = string.Empty;
            }
            else
            {
                // Indexing throws if boardId is not a key, so callers must pass an id that already
                // exists or an empty one.
                this.modelBoard = CState.appData.listBingObsNote[boardId];
                if (CState.appData.dicBoardSetting.ContainsKey(boardId))
                {
                    boardSetting = CState.appData.dicBoardSetting[boardId];
                }
                else
                {
                    // A board with no stored setting gets a default one, which is written to
                    // memory and the database here so later saves can modify it.
                    this.boardSetting = CState.appData.appBoardData.GetDefaultModelBoardSetting(boardId);
                    this.boardSetting.board_id = boardId;
                    CState.appData.dicBoardSetting.Add(boardId, boardSetting);
                    this.localDB.TBoardSet.CreateBoardSet(boardSetting);
                }
                this.TxtNoteName.Text = modelBoard.board_name;
            }
            this.GbInfomation.Visibility = Visibility.Collapsed;
            this.GbAlert.Visibility = Visibility.Collapsed;
            this.isInit = true;

            InitTag();

            // A filter containing CState.allTag puts the page in all-notes mode;
            // SetAllTodoTagChange then unchecks the chips and shows an alert if another board also
            // uses all notes.
            if (modelBoard.board_filter_rule_TagList != null && modelBoard.board_filter_rule_TagList.contain_tag.Contains(CState.allTag))
            {
                this.ViewAllTodoChk.IsChecked = true;
                SetAllTodoTagChange(true);
            }
            else
            {
                this.ViewAllTodoChk.IsChecked = false;
            }

            // An empty tag filter, which every new board has, turns on the create-tag mode. In
            // that mode UpdateBoardSetting filters on a tag named after the board.
            if ((modelBoard.board_filter_rule_TagList == null || modelBoard.board_filter_rule_TagList.contain_tag.Count == 0))
            {
                this.CreateTagChk.IsChecked = true;
                SetAllTodoTagChecked(true);
            }
            else
            {
                this.CreateTagChk.IsChecked = false;
            }

            // The list filter holds "1" always and "2" when ViewDoneChk is on; this is the inverse
            // of what UpdateBoardSetting writes.
            if (modelBoard.board_filter_rule_TagList.contain_list != null && modelBoard.board_filter_rule_TagList.contain_list.Contains("2"))
            {
                this.ViewDoneChk.IsChecked = true;
            }
            else
            {
                this.ViewDoneChk.IsChecked = false;
            }

            // HiddenMemoTag is stored as an integer: any non-zero value shows as on, and saving
            // writes 1 or 0.
            this.HiddenTagChk.IsChecked = boardSetting.HiddenMemoTag != 0;

            this.isInit = false;

            if (string.IsNullOrEmpty(boardId))
            {
                // 获取焦点，光标聚集在便签名称的文本框
                this.TxtNoteName.Focus();
                // Focus is asked for again at Background priority, after layout and pending input
                // work, so the caret reliably lands in the name box of a new board.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    Keyboard.Focus(this.TxtNoteName);
                }));
            }
        }

        /// <summary>
        /// Rebuilds every chip from CState.appData.listBingObsTag, checking those whose tag id is
        /// in the board's contain_tag; nothing changes when the tag list is null.
        /// </summary>
        public void InitTag()
        {
            if (CState.appData.listBingObsTag != null)
            {
                this.SpTags.Children.Clear();
                // One slot more than the tag count for the untagged chip; with 3 tags the array
                // has 4 chips.
                this.uArrayTag = new uBorderTextBlock[CState.appData.listBingObsTag.Count + 1];

                this.uArrayTag[0] =
                    new uBorderTextBlock
                    {
                        Height = 20,
                        CornerRadius = new CornerRadius(10),
                        Padding = new Thickness(9, 3, 9, 2),
                        FontSize = 12,
                        BrushCheckedBkg = FindResource("sBrushCommon") as LinearGradientBrush,
                        IsCanClick = true,
                        IsEnabled = true,
                        IsChecked = modelBoard.board_filter_rule_TagList != null ? modelBoard.board_filter_rule_TagList.contain_tag.Contains(CState.noTag) : false,
                        Text = ResourceUtils.GetResource("UnTagText"),
                        Tag = CState.noTag,
                        Margin = new Thickness(0, 0, 12, 12)
                    };
                this.SpTags.Children.Add(this.uArrayTag[0]);

                int index = 1;
                foreach (var item in CState.appData.listBingObsTag)
                {
                    ModelTag? obj = item.Value;
                    this.uArrayTag[index] =
                        new uBorderTextBlock
                        {
                            Height = 20,
                            CornerRadius = new CornerRadius(10),
                            Padding = new Thickness(9, 3, 9, 2),
                            FontSize = 12,
                            BrushCheckedBkg = FindResource("sBrushCommon") as LinearGradientBrush,
                            IsCanClick = true,
                            IsEnabled = true,
                            IsChecked = modelBoard.board_filter_rule_TagList != null ? modelBoard.board_filter_rule_TagList.contain_tag.Contains(obj.tag_id) : false,
                            Text = obj.tag_name,
                            Tag = obj.tag_id,
                            Margin = new Thickness(0, 0, 12, 12)
                        };
                    this.SpTags.Children.Add(this.uArrayTag[index]);
                    index++;
                }

                // Handlers are attached only after every chip's initial IsChecked is set, so
                // building the chips raises no save.
                foreach (uBorderTextBlock item in this.uArrayTag)
                {
                    item.IsCheckedChange += this.Tag_IsCheckedChange;
                }
            }
        }

        /// <summary>
        /// Fires when a chip toggles; it clears both notices, leaves the other two modes, re-runs
        /// the duplicate check and saves unless isInit is set.
        /// </summary>
        private void Tag_IsCheckedChange(object sender, RoutedEventArgs e)
        {
            this.GbAlert.Visibility = Visibility.Collapsed;
            this.GbInfomation.Visibility = Visibility.Collapsed;

            uBorderTextBlock itemTag = sender as uBorderTextBlock;

            // Checking any chip ends both the all-notes and create-tag modes, since a board's
            // filter comes from only one of the three sources.
            if ((sender as uBorderTextBlock).IsChecked)
            {
                if (this.ViewAllTodoChk.IsChecked.Value)
                {
                    this.ViewAllTodoChk.IsChecked = false;
                }
            }

            if (itemTag.IsChecked)
            {
                if (this.CreateTagChk.IsChecked.Value)
                {
                    this.CreateTagChk.IsChecked = false;
                }
            }

            IsRepeatBoardTag();
            if (!isInit)
            {
                UpdateBoardSetting();
            }
        }

        /// <summary>
        /// Shows an information notice naming the first other board whose tag filter holds exactly
        /// the checked chips; it returns at once if no chip is checked.
        /// </summary>
        private void IsRepeatBoardTag()
        {
            var listTagTemp = uArrayTag.Where(item => item.IsChecked).Select(item => $"{item.Tag}").ToList();

            if (listTagTemp.Count == 0)
            {
                return;
            }

            // A new board has no id, so it compares against every board; an existing board skips
            // its own entry.
            foreach (var item in CState.appData.listBingObsNote)
            {
                if (string.IsNullOrEmpty(this.modelBoard.board_id))
                {
                    var contain_tag = item.Value.board_filter_rule_TagList.contain_tag;
                    if (IsRepateTag(contain_tag, listTagTemp))
                    {
                        this.TbInfomation.Text = string.Format(ResourceUtils.GetResource("RepeatBoardTagText"), item.Value.board_name);
                        this.GbInfomation.Visibility = Visibility.Visible;
                        this.IsCanSave = true;

                        return;
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(this.modelBoard.board_id) && item.Key != this.modelBoard.board_id)
                    {
                        var contain_tag = item.Value.board_filter_rule_TagList.contain_tag;
                        if (IsRepateTag(contain_tag, listTagTemp))
                        {
                            this.TbInfomation.Text = string.Format(ResourceUtils.GetResource("RepeatBoardTagText"), item.Value.board_name);
                            this.GbInfomation.Visibility = Visibility.Visible;
                            this.IsCanSave = true;

                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the two lists hold the same tags regardless of order: {a,b} against {b,a}
        /// matches, but {a} against {a,b} fails on the count.
        /// </summary>
        private bool IsRepateTag(List<string> contain_tag, List<string> listTagTemp)
        {
            return listTagTemp.All(p => contain_tag.Any(r => r.Equals(p))) && listTagTemp.Count == contain_tag.Count;
        }

        /// <summary>
        /// Called with true when all-notes mode turns on. It unchecks create-tag and every chip,
        /// then alerts with the name of the first other board already using CState.allTag. With
        /// false it only clears the alert.
        /// </summary>
        private void SetAllTodoTagChange(bool isAll)
        {
            if (isAll)
            {
                this.CreateTagChk.IsChecked = false;
                // isInit is raised around each uncheck so Tag_IsCheckedChange does not save once
                // per chip, and the previous value is restored afterwards because this also runs
                // during InitSetting.
                foreach (var item in this.uArrayTag)
                {
                    bool wasInit = isInit;
                    isInit = true;
                    item.IsChecked = false;
                    isInit = wasInit;
                }

                this.TbInfomation.Text = string.Empty;
                this.GbInfomation.Visibility = Visibility.Collapsed;

                this.IsCanSave = true;
                this.TbAlert.Text = string.Empty;
                this.GbAlert.Visibility = Visibility.Collapsed;

                foreach (KeyValuePair<string, ModelNote> item in CState.appData.listBingObsNote)
                {
                    if (string.IsNullOrEmpty(this.modelBoard.board_id))
                    {
                        if (item.Value.board_filter_rule_TagList != null && item.Value.board_filter_rule_TagList.contain_tag.Contains(CState.allTag))
                        {
                            this.TbAlert.Text = string.Format(ResourceUtils.GetResource("RepeatBoardTagText"), item.Value.board_name);
                            this.GbAlert.Visibility = Visibility.Visible;
                            this.IsCanSave = true;
                            return;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(this.modelBoard.board_id) && item.Key != this.modelBoard.board_id)
                        {
                            if (item.Value.board_filter_rule_TagList != null && item.Value.board_filter_rule_TagList.contain_tag.Contains(CState.allTag))
                            {
                                this.TbAlert.Text = string.Format(ResourceUtils.GetResource("RepeatBoardTagText"), item.Value.board_name);
                                this.GbAlert.Visibility = Visibility.Visible;
                                this.IsCanSave = true;
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                this.TbAlert.Text = string.Empty;
                this.GbAlert.Visibility = Visibility.Collapsed;
                this.IsCanSave = true;
            }
        }

        /// <summary>
        /// Called with true when create-tag mode turns on: clears the notices and unchecks
        /// all-notes and every chip; false does nothing.
        /// </summary>
        private void SetAllTodoTagChecked(bool isAll)
        {
            if (isAll)
            {
                this.TbInfomation.Text = string.Empty;
                this.GbInfomation.Visibility = Visibility.Collapsed;
                this.TbAlert.Text = string.Empty;
                this.GbAlert.Visibility = Visibility.Collapsed;

                this.ViewAllTodoChk.IsChecked = false;
                foreach (var item in this.uArrayTag)
                {
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Returns to the board list without a final save, though earlier toggles may already have
        /// saved.
        /// </summary>
        private void ReturnGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CState.windowControl.ShowEaasyManagementList();
        }

        /// <summary>
        /// Saves with the name check on; the board list is shown only when the trimmed name is
        /// non-empty.
        /// </summary>
        private void CommitBoard_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A blank name keeps this view open with the red watermark.
            UpdateBoardSetting(true);
            if (string.IsNullOrEmpty(this.TxtNoteName.Text.Trim()))
            {
                return;
            }
            CState.windowControl.ShowEaasyManagementList();
        }

        /// <summary>
        /// Restores the normal watermark colour once the name box has text, and for an existing
        /// board writes the new name and setting straight away; a new board's name is only stored
        /// by UpdateBoardSetting.
        /// </summary>
        private void TxtNoteName_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.TxtNoteName.Text))
            {
                TextBoxHelper.SetWatermarkForeground(this.TxtNoteName, this.watermarkForeground);
            }

            if (modelBoard != null && !string.IsNullOrWhiteSpace(this.modelBoard.board_id))
            {
                this.modelBoard.board_name = this.TxtNoteName.Text;
                if (CState.appData.listBingObsNote.ContainsKey(this.modelBoard.board_id))
                {
                    ModelNote model = CState.appData.listBingObsNote[this.modelBoard.board_id];
                    model.board_name = this.modelBoard.board_name;
                    CState.appData.appNoteData.ModifyBoard(model);

                    if (this.boardSetting != null)
                    {
                        this.boardSetting.board_id = this.modelBoard.board_id;
                        if (CState.appData.dicBoardSetting.ContainsKey(this.modelBoard.board_id))
                        {
                            this.localDB.TBoardSet.ModifyBoardSet(this.boardSetting);
                            CState.appData.dicBoardSetting[this.modelBoard.board_id] = this.boardSetting;
                        }
                        else
                        {
                            this.localDB.TBoardSet.CreateBoardSet(this.boardSetting);
                            CState.appData.dicBoardSetting.Add(this.modelBoard.board_id, this.boardSetting);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared handler for the four switches, told apart by sender. Create-tag calls no save
        /// itself, so it only clears the chips and the all-notes switch.
        /// </summary>
        private void Switch_SwitchChecked(object sender, RoutedEventArgs e)
        {
            if (this.isInit)
            {
                return;
            }

            if (sender == this.ViewAllTodoChk)
            {
                SetAllTodoTagChange(this.ViewAllTodoChk.IsChecked.Value);
                UpdateBoardSetting();
            }
            else if (sender == this.CreateTagChk)
            {
                SetAllTodoTagChecked(this.CreateTagChk.IsChecked.Value);
            }
            else if (sender == this.ViewDoneChk)
            {
                UpdateBoardSetting();
            }
            else if (sender == this.HiddenTagChk)
            {
                UpdateBoardSetting();
            }
        }

        /// <summary>
        /// Builds the filter rule from the current mode and saves the board and its setting. With
        /// isStore set, a blank name stops the save and turns the watermark red. It also stops
        /// without saving when a board without an id has a blank name, so a new board is created
        /// only on the first save after it is named.
        /// </summary>
        private void UpdateBoardSetting(bool isStore = false)
        {
            // 提交失败，显示便签名称是红色
            if (isStore && string.IsNullOrEmpty(this.TxtNoteName.Text.Trim()))
            {
                // Focus moves to a hidden element so the name box is not being edited when its
                // watermark turns red.
                this.TbForHideFocus.Focus();
                TextBoxHelper.SetWatermarkForeground(this.TxtNoteName, Brushes.Red);
                return;
            }
            if (!IsCanSave)
            {
                return;
            }

            this.modelBoard.modify_timeEx = CMethod.GetDateTimeNow();
            this.modelBoard.board_name = this.TxtNoteName.Text.Trim();

            // Board name and modify time are already set on modelBoard at this point, even when
            // this check then skips the save.
            if (string.IsNullOrWhiteSpace(this.modelBoard.board_name) && string.IsNullOrEmpty(this.modelBoard.board_id))
            {
                return;
            }

            // The tag list comes from the first active mode: CState.allTag alone, the id of the
            // tag whose name equals the board name, or the checked chips.
            List<string> listTag = new List<string>();
            bool isOps = false;
            if (this.ViewAllTodoChk.IsChecked == true)
            {
                listTag.Clear();
                listTag.Add(CState.allTag);
            }
            else if (this.CreateTagChk.IsChecked == true)
            {
                listTag.Clear();
                isOps = true;
                // Only the first tag whose name equals the trimmed board name is used; a new tag
                // is created only when none matches.
                foreach (var item in CState.appData.listBingObsTag)
                {
                    if (item.Value.tag_name.Equals(this.TxtNoteName.Text.Trim()))
                    {
                        listTag.Add(item.Value.tag_id);
                        break;
                    }
                }

                if (listTag.Count == 0)
                {
                    ModelTag tag = CState.appData.appTagData.CreateTag(TxtNoteName.Text.Trim());
                    listTag.Add(tag.tag_id);
                }
            }
            else
            {
                listTag = uArrayTag.Where(item => item.IsChecked).Select(item => $"{item.Tag}").ToList();
            }

            if (listTag.Intersect(this.modelBoard.board_filter_rule_TagList.contain_tag).Count() != this.modelBoard.board_filter_rule_TagList.contain_tag.Count || this.modelBoard.board_filter_rule_TagList.contain_tag.Count != listTag.Count)
            {
                isOps = true;
            }

            // "1" is always in the list filter and "2" is added when ViewDoneChk is on, matching
            // how InitSetting reads it back.
            List<string> listDefault = new List<string> { "1" };
            if (this.ViewDoneChk.IsChecked.Value)
            {
                listDefault.Add("2");
            }
            if (!isOps)
            {
                if (listDefault.Intersect(this.modelBoard.board_filter_rule_TagList.contain_list).Count() != this.modelBoard.board_filter_rule_TagList.contain_list.Count || this.modelBoard.board_filter_rule_TagList.contain_list.Count != listDefault.Count)
                {
                    isOps = true;
                }
            }

            // The filter rule is replaced by a new Cboard_filter_rule, not edited in place.
            this.modelBoard.board_filter_rule_TagList = new Cboard_filter_rule(listTag, listDefault);
            boardSetting.HiddenMemoTag = this.HiddenTagChk.IsChecked.Value ? 1 : 0;

            // A board with no id is new: it gets state 1, equal create and modify times, and an id
            // built from CString.Notelist_Prefix before CreateBoard stores it.
            if (string.IsNullOrWhiteSpace(this.modelBoard.board_id))
            {
                this.modelBoard.state = 1;
                this.modelBoard.create_timeEx = this.modelBoard.modify_timeEx;
                this.modelBoard.board_id = CMethod.GetTimestampNewGuid(CString.Notelist_Prefix);

                CState.appData.appNoteData.CreateBoard(this.modelBoard);
            }
            else
            {
                // For an existing board, the entry in listBingObsNote gets the name and
                // board_filter_rule copied over before ModifyBoard is called.
                if (CState.appData.listBingObsNote.ContainsKey(this.modelBoard.board_id))
                {
                    ModelNote model = CState.appData.listBingObsNote[this.modelBoard.board_id];
                    model.board_name = this.modelBoard.board_name;
                    model.board_filter_rule = this.modelBoard.board_filter_rule;

                    CState.appData.appNoteData.ModifyBoard(model);
                }
            }

            // This runs after the id step so a new board's setting is keyed and stored under the
            // id generated just above.
            if (this.boardSetting != null)
            {
                this.boardSetting.board_id = this.modelBoard.board_id;
                if (CState.appData.dicBoardSetting.ContainsKey(this.modelBoard.board_id))
                {
                    CState.appData.dicBoardSetting[this.modelBoard.board_id] = this.boardSetting;
                    this.localDB.TBoardSet.ModifyBoardSet(this.boardSetting);
                }
                else
                {
                    CState.appData.dicBoardSetting.Add(this.modelBoard.board_id, boardSetting);
                    this.localDB.TBoardSet.CreateBoardSet(this.boardSetting);
                }
            }

            // Called after every completed save so other displays pick up the changed board.
            CState.windowControl.RefreshPluginMemoData();
        }
    }
}
