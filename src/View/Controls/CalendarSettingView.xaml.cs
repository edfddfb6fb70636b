/*
 * Shows and edits the desktop calendar board's settings: which day starts the week, the holiday,
 * lunar and weather toggles, whether to-do and done items appear, the time-line hour range, and a
 * filter list of tags and calendars with an "all" option. The constructor localizes labels and
 * hides rows based on CState flags. It then runs InitSetting to load the stored board setting and
 * InitFilter to build the filter entries and their counts. The isInit flag is raised while stored
 * values are pushed into controls, so switch handlers that check it skip saving. Edits are written
 * back through UpdateBoardSetting, UpdateBoardFilter or UpdateBoardViewFilter, each of which
 * stores through appFixBoard and then refreshes the calendar window.
 */
using Panuon.WPF.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// CalendarSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarSettingView : BaseControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Board entry taken from listFixBoard in InitFilter; its filter rule is replaced and saved
        /// by UpdateBoardFilter.
        /// </summary>
        ModelBoard modelBoard = null;
        /// <summary>
        /// Stored calendar board setting loaded in InitSetting; every save path edits this instance
        /// and passes it to appFixBoard.UpdateBoardSetting.
        /// </summary>
        ModelBoardSetting boardSetting = null;
        ModelBoardSetting modelSet = null;
        /// <summary>
        /// True while InitSetting or InitFilter writes stored values into controls;
        /// Switch_SwitchChecked and ItemSwitch_SwitchChecked return at once while it is set, so
        /// loading neither saves settings nor opens or closes windows.
        /// </summary>
        bool isInit = false;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by the StartHour and EndHour setters so bound hour displays show the new value.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The four width values are set only in the constructor and do not raise PropertyChanged.
        /// </summary>
        public double CommonRowWidth { get; set; }

        public double ListRowWidth { get; set; }

        public double SwitchRowWidth { get; set; }

        public double TitleColWidth { get; set; }

        /// <summary>
        /// StartHour and EndHour hold the time-line range; the plus and minus handlers change them
        /// by one and copy the result into boardSetting.
        /// </summary>
        private int _StartHour;
        //小时值
        public int StartHour { get { return _StartHour; } set { _StartHour = value; RaisePropertyChanged("StartHour"); } }
        private int _EndHousr;
        public int EndHour { get { return _EndHousr; } set { _EndHousr = value; RaisePropertyChanged("EndHour"); } }

        public CalendarSettingView()
        {
            InitializeComponent();
            // Labels come from ResourceUtils by key, so the text follows the application's
            // resource language.
            this.TbCalendarSetting.Text = ResourceUtils.GetResource("CalendarSetting");
            this.TbWeekStartDay.Text = ResourceUtils.GetResource("WeekStartText");
            this.MondayChk.Text = ResourceUtils.GetResource("MondayStartText");
            this.SundayChk.Text = ResourceUtils.GetResource("SundayStartText");
            this.TbViewHoliday.Text = ResourceUtils.GetResource("DisplayHolidayText");
            this.TbViewLunar.Text = ResourceUtils.GetResource("DisplayLunarText");
            this.TbViewWeather.Text = ResourceUtils.GetResource("DisplayWeatherText");
            this.TbViewIncomplete.Text = ResourceUtils.GetResource("IncompleteProgrammeText");
            this.TbViewComplete.Text = ResourceUtils.GetResource("CompleteProgrammeText");
            this.TbViewComplete24Hour.Text = ResourceUtils.GetResource("HourLimitCompleteProgrammeText");
            this.TbTimeLine.Text = ResourceUtils.GetResource("TimeLineSettingText");

            // The weather row is collapsed whenever CMethod.IsWindows10OrBelow returns true.
            if (CMethod.IsWindows10OrBelow())
            {
                // 隐藏天气
                this.GdViewWeather.Visibility = Visibility.Collapsed;
            }


            this.GdInfoIcon.Background = GlobalGdiResources.GetBrush("help");
            this.GdInfoIcon.ToolTip = ResourceUtils.GetResource("DisplayHolidayContentTip");

            this.GdLunarIcon.Background = GlobalGdiResources.GetBrush("help");
            this.GdLunarIcon.ToolTip = ResourceUtils.GetResource("DisplayLunarDateTip");

            // CState.sysArea decides whether the help icon is shown; when hidden it gets no brush.
            if (CState.sysArea)
            {
                this.GridHelp.Visibility = Visibility.Visible;
                this.GridHelp.Background = GlobalGdiResources.GetBrush("help");
            }
            else
            {
                this.GridHelp.Visibility = Visibility.Collapsed;
            }

            // When CState.sysLanguage is set, the holiday and lunar rows are shown and the title
            // column is 56 wide. Otherwise both rows are collapsed and the title column widens to
            // 175 (56 + 119). In both cases ListRowWidth is 575 and SwitchRowWidth is 550.
            if (CState.sysLanguage)
            {
                this.GdViewHoliday.Visibility = Visibility.Visible;
                this.GdViewLunar.Visibility = Visibility.Visible;
                this.CommonRowWidth = 560;
                this.ListRowWidth = this.CommonRowWidth + 15;
                this.SwitchRowWidth = this.CommonRowWidth - 10;
                this.TitleColWidth = 56;
            }
            else
            {
                this.GdViewHoliday.Visibility = Visibility.Collapsed;
                this.GdViewLunar.Visibility = Visibility.Collapsed;
                this.CommonRowWidth = 560;
                this.ListRowWidth = this.CommonRowWidth + 15;
                this.SwitchRowWidth = this.CommonRowWidth - 10;
                this.TitleColWidth = 56 + 119;
            }

            // InitSetting must run first because InitFilter reads boardSetting for the to-do and
            // done switches; in the other order boardSetting would still be null.
            InitSetting();
            InitFilter();
        }

        private void Help_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute lets the operating system open the help address with its default
            // handler.
            Process.Start(new ProcessStartInfo("https://www.notes-help.example/calendar-guide/") { UseShellExecute = true });
        }
        /// <summary>
        /// 释放窗口资源
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            //解除全部绑定
            BindingOperations.ClearAllBindings(this);

            //释放不需要的资源
            ReleaseResources();
            // The handler removes itself, so the cleanup runs only on the first unload.
            Unloaded -= Window_Unloaded;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void ReleaseResources()
        {
            //释放背景画刷资源
            GdInfoIcon.Background = null;
            GdLunarIcon.Background = null;
            GridHelp.Background = null;

            // After this runs, the filter and save methods cannot be used again on this instance,
            // because they dereference these fields.
            AllCheck = null;
            calendarTagList.ItemsSource = null;
            modelBoard = null;
            boardSetting = null;
            modelSet = null;
        }

        private void InitSetting()
        {
            // Loads the setting stored under the calendar key; the rest of this method and
            // InitFilter assume it is not null.
            boardSetting = CState.appData.appFixBoard.GetBoardSetting(CString.calender);

            // Suppresses the switch handlers while the stored values are applied below.
            isInit = true;
            InitBoardSwitch();
            // WeekStart is used as an index: 0 checks MondayChk and 1 checks SundayChk.
            // UpdateBoardSetting writes back the index of the checked box in the same order. Any
            // other value throws IndexOutOfRangeException.
            new uCheckBox[2] { MondayChk, SundayChk }[boardSetting.WeekStart].IsChecked = true;

            // 节假日
            ViewHolidayChk.IsChecked = boardSetting.DisplayHoliday;

            // 农历
            ViewLunarChk.IsChecked = boardSetting.DisplayLunar;

            // 天气
            ViewWeatherChk.IsChecked = boardSetting.DisplayWeather == 1;

            // 时间线
            StartHour = boardSetting.TimeLineStart;
            // Assigning through the properties raises PropertyChanged, so the hour displays show
            // the stored range.
            EndHour = boardSetting.TimeLineEnd;

            // From here on, switch changes made by the user are saved again.
            isInit = false;
        }

        /// <summary>
        /// 初始化桌面固定显示开关按钮
        /// </summary>
        public void InitBoardSwitch()
        {
            // A fix board state of 1 means the board is pinned to the desktop; any other value
            // leaves the switch off. When this is called from InitSetting, isInit is set, so
            // Switch_SwitchChecked does nothing.
            CalendarSwitch.IsChecked = (CState.appData.appFixBoard.GetFixBoardState(CString.calender) == 1);
        }

        /// <summary>
        /// Reused for the life of the control and cleared by InitFilter. Its order is the untagged
        /// entry first, then each tag, then each calendar; ChangeAllCheckState and
        /// UpdateBoardFilter walk it in that order.
        /// </summary>
        private SortableObservableCollection<ModelFilterTag> filterTags = new SortableObservableCollection<ModelFilterTag>();

        public void InitFilter()
        {
            filterTags.Clear();

            // If the calendar board has not been loaded yet, all fix boards are loaded first. If
            // the key is still missing afterwards, the indexer below throws KeyNotFoundException.
            if (!CState.appData.listFixBoard.ContainsKey(CString.calender))
            {
                CState.appData.appFixBoard.LoadFixBoard();
            }
            modelBoard = CState.appData.listFixBoard[CString.calender];

            // Held until the end of the method, so the entry and switch assignments below are not
            // saved back.
            isInit = true;
            AllCheck.Text = ResourceUtils.GetResource("EssayFilter");
            AllCheck.Count = ResourceUtils.GetResource("AllCheckText");
            AllCheck.IsChecked = false;

            // Entry for items with no tag, identified by CState.noTag; GetTagUseCount counts it
            // separately.
            var tag1 = new ModelFilterTag()
            {
                Tag_Id = CState.noTag,
                Tag_Name = ResourceUtils.GetResource("UnTagText"),
                Tag_Count = Convert.ToString(0),
                Tag_Checked = false
            };
            // Count starts as "0" and is replaced by GetTagUseCount before the entry is added.
            GetTagUseCount(tag1);
            filterTags.Add(tag1);

            // 添加分类
            foreach (var kvp in CState.appData.listBingObsTag.ToList())
            {
                var tag = new ModelFilterTag()
                {
                    Tag_Id = kvp.Value.tag_id,
                    Tag_Name = kvp.Value.tag_name,
                    Tag_Count = Convert.ToString(0),
                    Tag_Checked = false
                };
                GetTagUseCount(tag);
                filterTags.Add(tag);
            }
            // 添加日历
            foreach (ModelCalendar kvp in CState.appData.listBingObsCalendar.ToList())
            {
                // A calendar without an id gets the id "microsoft" and is counted as events. Any
                // other calendar is counted from third-party data keyed by its calendar_id.
                var tag = new ModelFilterTag()
                {
                    Tag_Id = string.IsNullOrEmpty(kvp.calendar_id) ? "microsoft" : kvp.calendar_id,
                    Tag_Name = kvp.calendar_name,
                    Tag_Count = Convert.ToString(0),
                    Tag_Checked = false
                };
                if (string.IsNullOrEmpty(kvp.calendar_id))
                {
                    GetTagUseCount(tag, isEvent: true);
                }
                else
                {
                    GetTagUseCount(tag, isThird: true);
                }
                filterTags.Add(tag);
            }
            // 设置开关
            ViewIncompleteChk.IsChecked = boardSetting.TodoSorption;
            ViewCompleteChk.IsChecked = boardSetting.DoneSorption;
            ViewComplete24HourChk.IsChecked = boardSetting.Sorption;

            // The 24-hour limit row only makes sense when done items are shown, so it follows
            // DoneSorption.
            if (boardSetting.DoneSorption)
            {
                GdViewComplete24Hour.Visibility = Visibility.Visible;
            }
            else
            {
                GdViewComplete24Hour.Visibility = Visibility.Collapsed;
            }


            // 设置全选 分类
            List<string> tag_list = modelBoard.board_filter_rule_TagList.contain_tag;

            // A stored rule containing CState.allTag turns on only AllCheck and leaves every entry
            // unchecked. Otherwise each entry whose id is in the list is checked. For example,
            // contain_tag [CState.noTag, "t1"] checks those two entries and leaves AllCheck off.
            if (tag_list.Contains(CState.allTag))
            {
                AllCheck.IsChecked = true;
            }
            else
            {

                AllCheck.IsChecked = false;
                // 设置单项
                foreach (var t in filterTags)
                {
                    if (tag_list.Contains(t.Tag_Id))
                    {
                        t.Tag_Checked = true;
                    }
                }
            }

            //标签分组
            if (Dispatcher.CheckAccess())
            {
                // Clearing and then reassigning ItemsSource makes the list rebuild its items, so
                // current Tag_Checked values are shown; the same pair is used after every bulk
                // change below.
                calendarTagList.ItemsSource = null;
                calendarTagList.ItemsSource = filterTags;
            }
            else
            {
                // Invoke runs synchronously, so the list is assigned before isInit is reset, even
                // when InitFilter is called off the UI thread.
                this.Dispatcher.Invoke(() =>
                {
                    calendarTagList.ItemsSource = null;
                    calendarTagList.ItemsSource = filterTags;
                });
            }
            isInit = false;
        }

        private void Switch_SwitchChecked(object sender, RoutedEventArgs e)
        {
            if (isInit == true)
            {
                return;
            }
            // Only a true value pins the board: the state 1 is saved, and the board opens just
            // right of the main window at the same top. For example, Left 100 and Width 400 give a
            // left of 501. With no main window, -1, -1 is passed. A false or null value saves 0
            // and closes the board.
            if (CalendarSwitch.IsChecked.HasValue)
            {
                if (CalendarSwitch.IsChecked.HasValue)
                {
                    if (CalendarSwitch.IsChecked.Value)
                    {
                        WinView winView = CState.windowControl.winView;
                        double cLeft = -1;
                        double cTop = -1;
                        if (winView != null)
                        {
                            cLeft = winView.Left + winView.Width + 1;
                            cTop = winView.Top;
                        }
                        CState.appData.appFixBoard.UpdateFixBoardState(CString.calender, 1);
                        CState.windowControl.ShowWinCalenderBoard(cLeft, cTop);
                        return;
                    }
                }
            }
            CState.appData.appFixBoard.UpdateFixBoardState(CString.calender, 0);
            CState.windowControl.CloseWinCalenderBoard();
        }

        private void ItemSwitch_SwitchChecked(object sender, RoutedEventArgs e)
        {
            if (isInit == true)
            {
                return;
            }
            // Holiday, lunar and weather changes save with isReOpen set, so an open board window
            // is closed and reopened. The return keeps the plain save at the end from running a
            // second time.
            if (sender == ViewLunarChk || sender == ViewHolidayChk || sender == ViewWeatherChk)
            {
                UpdateBoardSetting(true);
                return;
            }
            else if (sender == ViewIncompleteChk)
            {
                //勾选 全选显示项目
                if (ViewIncompleteChk.IsChecked.Value)
                {
                    // 全选
                    this.AllCheck.IsChecked = true;
                    // 互选
                    foreach (var filter in this.filterTags)
                    {
                        // Turning on incomplete items selects AllCheck and every entry, and
                        // turning it off clears them all. Only boardSetting is saved at the end of
                        // this handler; the tag rule in modelBoard is written when
                        // UpdateBoardFilter runs from AllCheck_Click or TagCheck_Click.
                        filter.Tag_Checked = true;
                    }
                    calendarTagList.ItemsSource = null;
                    calendarTagList.ItemsSource = filterTags;
                }
                else
                {
                    //取消全选 取消
                    this.AllCheck.IsChecked = false;
                    // 互选
                    foreach (var filter in this.filterTags)
                    {
                        filter.Tag_Checked = false;
                    }
                    calendarTagList.ItemsSource = null;
                    calendarTagList.ItemsSource = filterTags;
                }
            }
            else if (sender == ViewCompleteChk)
            {
                // Showing done items reveals the 24-hour option. Hiding them also resets Sorption
                // and its checkbox, so the saved setting never keeps the limit on while done items
                // are off.
                if (ViewCompleteChk.IsChecked.Value)
                {
                    GdViewComplete24Hour.Visibility = Visibility.Visible;
                }
                else
                {
                    // 取消勾选，24小时限制也重置
                    boardSetting.Sorption = false;
                    this.ViewComplete24HourChk.IsChecked = false;
                    GdViewComplete24Hour.Visibility = Visibility.Collapsed;
                }
            }

            // 保存设置
            UpdateBoardSetting();
        }

        private void WeekStart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The two boxes act as a pair of radio buttons. Clicking the unchecked one checks it
            // and unchecks the other. Clicking the checked one leaves it as is. The setting is
            // saved in both cases.
            uCheckBox[] weeks = new uCheckBox[2] { MondayChk, SundayChk };
            uCheckBox chk = sender as uCheckBox;

            if (weeks.Contains(chk))
            {
                if (chk.IsChecked == false)
                {
                    chk.IsChecked = true;
                    foreach (uCheckBox item in weeks)
                    {
                        if (chk != item)
                        {
                            item.IsChecked = false;
                        }
                    }
                }
                UpdateBoardSetting();
            }
        }
        private void StartHourChoose_MinusNumber(object sender, RoutedEventArgs e)
        {
            // Each press moves the hour by one, copies it into boardSetting, and then
            // UpdateBoardViewFilter saves it and redraws the time line.
            StartHour -= 1;
            boardSetting.TimeLineStart = StartHour;
            UpdateBoardViewFilter();
        }
        private void StartHourChoose_PlusNumberEx(object sender, RoutedEventArgs e)
        {
            StartHour += 1;
            boardSetting.TimeLineStart = StartHour;
            UpdateBoardViewFilter();
        }
        private void EndHourChoose_MinusNumberEx(object sender, RoutedEventArgs e)
        {
            EndHour -= 1;
            boardSetting.TimeLineEnd = EndHour;
            UpdateBoardViewFilter();
        }
        private void EndHourChoose_PlusNumberEx(object sender, RoutedEventArgs e)
        {
            EndHour += 1;
            boardSetting.TimeLineEnd = EndHour;
            UpdateBoardViewFilter();
        }

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // The wheel event is marked handled and a copy is raised on the list's parent, so
                // scrolling over the list moves the enclosing area instead of being consumed by
                // the list.
                e.Handled = true;
                var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };
                var parent = ((System.Windows.Controls.Control)sender).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        #region 筛选组合

        private void AllCheck_Click(object sender, RoutedEventArgs e)
        {
            // The state is toggled here by hand and then copied onto every entry; unchecking "all"
            // also turns off the incomplete switch.
            this.AllCheck.IsChecked = !this.AllCheck.IsChecked;
            if (this.AllCheck.IsChecked == false)
            {
                ViewIncompleteChk.IsChecked = false;
            }
            if (filterTags != null && filterTags.Count > 0)
            {
                foreach (ModelFilterTag tag in filterTags)
                {
                    tag.Tag_Checked = this.AllCheck.IsChecked;
                }
            }
            calendarTagList.ItemsSource = null;
            calendarTagList.ItemsSource = filterTags;
            // Writes the new selection into the board filter rule and refreshes the board window.
            UpdateBoardFilter();
        }

        private void TagCheck_Click(object sender, RoutedEventArgs e)
        {
            uTextBoxWithCheckBox txtBox = sender as uTextBoxWithCheckBox;
            // The box is toggled by hand. Checking any tag turns off the incomplete switch,
            // because showing all to-do items cannot coexist with a tag selection.
            txtBox.IsChecked = !txtBox.IsChecked;

            if (txtBox.IsChecked)
            {
                // 取消上一个所有待办（无法和选择分类状态共存）
                if (ViewIncompleteChk.IsChecked.Value)
                {
                    ViewIncompleteChk.IsChecked = false;
                }
            }

            // 检测「全部」图标应该显示为「是否.IsChecked」还是「采用半选中状态图标」。
            ChangeAllCheckState(txtBox);

            calendarTagList.ItemsSource = null;
            calendarTagList.ItemsSource = filterTags;
            UpdateBoardFilter();
        }

        /// <summary>
        /// 更改「全部选项与标签选项选中状态」算法：
        /// * 如果有标签没有选中，则全部选项也是没选中状态。
        /// * 如果标签全是选中状态，则全部选项也是选中状态。
        /// <param name="txtBox"></param>
        /// </summary>
        private void ChangeAllCheckState(uTextBoxWithCheckBox txtBox)
        {
            // Copies the clicked box's state onto the entry with the same id. Unchecking any entry
            // clears AllCheck. Checking one sets AllCheck only if every entry is now checked. For
            // example, with three entries where two are checked, checking the third turns AllCheck
            // on.
            foreach (ModelFilterTag tag in filterTags)
            {
                if (txtBox.Id == tag.Tag_Id)
                {
                    tag.Tag_Checked = txtBox.IsChecked;
                }
            }

            // 检查是否所有项都被选中，如果是，则全选也被选中
            if (!txtBox.IsChecked)
            {
                AllCheck.IsChecked = false;
            }
            else
            {
                bool allSelected = true;

                if (filterTags != null && filterTags.Count > 0)
                {
                    foreach (ModelFilterTag item in filterTags)
                    {
                        if (!item.Tag_Checked)
                        {
                            allSelected = false;
                            break;
                        }
                    }
                }

                AllCheck.IsChecked = allSelected;
            }
        }

        #endregion

        #region 修改应用数据

        /// <summary>
        /// 记录日历显示状态
        /// </summary>
        /// <param name="isReOpen">是否重新打开窗口</param>
        private void UpdateBoardSetting(bool isReOpen = false)
        {
            // A setting without a board_id is not saved and no window is refreshed.
            if (string.IsNullOrEmpty(boardSetting.board_id))
            {
                return;
            }
            // 一周起始日判断
            uCheckBox[] weeks = new uCheckBox[2] { MondayChk, SundayChk };
            // WeekStart takes the index of the checked box, and a later checked box overwrites an
            // earlier one. If neither is checked, the previous value stays.
            for (int i = 0; i < weeks.Length; i++)
            {
                if (weeks[i].IsChecked)
                {
                    boardSetting.WeekStart = i;
                }
            }
            boardSetting.DisplayHoliday = ViewHolidayChk.IsChecked.Value;
            boardSetting.DisplayLunar = ViewLunarChk.IsChecked.Value;
            // Weather is stored as an int, where 1 means shown.
            boardSetting.DisplayWeather = ViewWeatherChk.IsChecked.Value ? 1 : 0;
            boardSetting.TodoSorption = ViewIncompleteChk.IsChecked.Value;
            boardSetting.DoneSorption = ViewCompleteChk.IsChecked.Value;
            boardSetting.Sorption = ViewComplete24HourChk.IsChecked.Value;

            CState.appData.appFixBoard.UpdateBoardSetting(CString.calender, boardSetting);

            // 更新日历数据
            if (isReOpen && CState.windowControl.winCanlendar != null)
            {
                CState.windowControl.CloseWinCalenderBoard();
                CState.windowControl.ShowWinCalenderBoard(-1, -1);
                // 保留置顶
                CState.windowControl.winView.Topmost = true;
            }
            else
            {
                CState.windowControl.UpdateWinCalenderBoardData();
            }

        }

        /// <summary>
        /// 应用设置筛选
        /// </summary>
        private void UpdateBoardFilter()
        {
            // The filter is skipped only when both the board name and the board id are blank.
            if (string.IsNullOrWhiteSpace(modelBoard.board_name) && string.IsNullOrWhiteSpace(modelBoard.board_id))
            {
                return;
            }

            modelBoard.modify_timeEx = CMethod.GetDateTimeNow();

            List<string> tags = new List<string>();

            // "All" is stored as the single id CState.allTag rather than every entry's id, which
            // is the form InitFilter checks for. Otherwise each checked id is stored in list
            // order.
            if (AllCheck.IsChecked)
            {
                tags.Clear();

                tags.Add(CState.allTag);
            }
            else
            {
                tags.Clear();
                foreach (ModelFilterTag item in filterTags)
                {
                    if (item.Tag_Checked)
                    {
                        tags.Add(string.Format("{0}", item.Tag_Id));
                    }
                }
            }

            // The contain_list part of the existing rule is carried into the new rule object
            // unchanged.
            List<string> and_list = modelBoard.board_filter_rule_TagList.contain_list;
            modelBoard.board_filter_rule_TagList = new Cboard_filter_rule(tags, and_list);

            // The to-do and done switches are saved together with the filter, because tag clicks
            // can turn off the incomplete switch.
            boardSetting.TodoSorption = this.ViewIncompleteChk.IsChecked.Value;
            boardSetting.DoneSorption = this.ViewCompleteChk.IsChecked.Value;
            boardSetting.Sorption = this.ViewComplete24HourChk.IsChecked.Value;

            CState.appData.appFixBoard.UpdateBoardSetting(CString.calender, boardSetting);

            // 更新板块数据
            CState.appData.appBoardData.ModifyFixBoard(modelBoard);
            CState.windowControl.UpdateWinCalenderFilter(false);
        }

        /// <summary>
        /// 修改日历窗口小时设置（即：时间线显示区域）
        /// </summary>
        private void UpdateBoardViewFilter()
        {
            // The hour range is saved even when the board window is closed; the time line is
            // redrawn only when the window exists.
            CState.appData.appFixBoard.UpdateBoardSetting(CString.calender, boardSetting);//将时间范围保存下来
            if (CState.windowControl.winCanlendar == null)
            {
                return;
            }

            CState.windowControl.winCanlendar.UpdateTimeLine();
        }

        #region 获取标签子项的统计数量
        /// <summary>
        /// 获取标签子项的统计数量
        /// </summary>
        /// <param name="filterTag"></param>
        private void GetTagUseCount(ModelFilterTag filterTag, bool isThird = false, bool isEvent = false)
        {

            DateTime startTime, ytcStartTime, endTime;
            Dictionary<string, int> third;
            // Third-party and event counts cover the current calendar year. For a year Y, the
            // start is Y-01-01 00:00:00, the next year's start is Y+1-01-01, and the end is one
            // second earlier, Y-12-31 23:59:59. For third-party calendars, an id missing from the
            // returned counts leaves the count at "0".
            if (isThird)//处理第三方日历数量
            {
                DateTime now = CMethod.GetDateTimeNow();
                startTime = new DateTime(now.Year, 1, 1, 0, 0, 0);
                ytcStartTime = startTime.AddYears(1);
                endTime = ytcStartTime.AddSeconds(-1);

                ThirdProgramme thirdProgrammeModule = new ThirdProgramme();
                third = thirdProgrammeModule.GetThirdProgrammeCount(startTime, endTime);
                if (filterTag.Tag_Id != null && third.ContainsKey(filterTag.Tag_Id))
                {
                    filterTag.Tag_Count = third[filterTag.Tag_Id].ToString();
                }
            }
            else
            {
                // The event count is one total over the year; it is not filtered by the entry's
                // id.
                if (isEvent)
                {
                    DateTime now = CMethod.GetDateTimeNow();
                    startTime = new DateTime(now.Year, 1, 1, 0, 0, 0);
                    ytcStartTime = startTime.AddYears(1);
                    endTime = ytcStartTime.AddSeconds(-1);
                    ThirdEvents thirdFvents = new ThirdEvents();
                    int eventCount = thirdFvents.GetThirdEventCount(startTime, endTime);
                    filterTag.Tag_Count = eventCount.ToString();
                }
                else
                {
                    // The untagged count includes each list item with state 0 whose tag_list is
                    // null or empty.
                    if (filterTag.Tag_Id == CState.noTag)
                    {
                        int count = 0;
                        foreach (KeyValuePair<string, ModelList> kvp in CState.appData.dicModelListAll)
                        {
                            if (kvp.Value.state == 0)
                            {
                                if (kvp.Value.tag_list == null || kvp.Value.tag_list.Count == 0)
                                {
                                    ++count;
                                }
                            }
                        }
                        filterTag.Tag_Count = string.Format("{0}", count);
                    }
                    else
                    {
                        // Builds a map from tag to the set of list keys with state 0 that carry
                        // it, so an item that lists the same tag twice counts once. For example,
                        // item A with [t1, t1] and item B with [t1] give t1 a count of 2. The map
                        // is rebuilt on every call, so InitFilter scans dicModelListAll once for
                        // each tag entry.
                        Dictionary<string, HashSet<string>> cTag = new Dictionary<string, HashSet<string>>();
                        foreach (KeyValuePair<string, ModelList> kvp in CState.appData.dicModelListAll)
                        {
                            if (kvp.Value.state == 0 && kvp.Value.tag_list != null)
                            {
                                foreach (string tag in kvp.Value.tag_list)
                                {
                                    if (!cTag.ContainsKey(tag))
                                    {
                                        cTag.Add(tag, new HashSet<string>());
                                    }
                                    cTag[tag].Add(kvp.Key);
                                }
                            }
                        }

                        filterTag.Tag_Count = string.Format("{0}", cTag.ContainsKey(filterTag.Tag_Id) ? cTag[filterTag.Tag_Id].Count : 0);
                    }
                }

            }
        }
        #endregion

        #endregion
    }
}
