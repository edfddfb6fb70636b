/*
 * Builds a settings panel for the schedule board and the countdown board, made of switches tied to
 * two ModelBoardSetting objects and a checkable tag list that decides which tags, untagged items
 * and calendars the schedule board includes. The constructor sizes the rows, loads both settings
 * through InitSetting and then fills the panel through InitFilter, which needs those settings
 * already loaded. While InitFilter assigns switch states, the isInit flag makes
 * Switch_SwitchChecked skip saving. Later schedule switch and tag clicks edit the shared
 * boardSetting, modelBoard and filterTags state and end in UpdateBoardFilter, which rebuilds the
 * tag rule, stores the setting and board, and refreshes schedule data. The holiday switch saves
 * only the countdown setting and refreshes countdown data.
 */
using Newtonsoft.Json;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// 方案设置
    /// </summary>
    public partial class ProgrammeSettingView : BaseControl
    {
        #region 声明变量

        /// <summary>
        /// Row widths set once in the constructor: ListRowWidth and SwitchRowWidth are derived from
        /// CommonRowWidth, so 560 gives 575 and 550.
        /// </summary>
        public double CommonRowWidth { get; set; }

        public double ListRowWidth { get; set; }

        public double SwitchRowWidth { get; set; }

        /// <summary>
        /// Title column width: 56 when CState.sysLanguage is true and 175 otherwise, the only width
        /// that differs between the two constructor branches.
        /// </summary>
        public double TitleColWidth { get; set; }

        /// <summary>
        /// Rows of the tag list in the order InitFilter adds them: the untagged entry, then system
        /// tags, then calendars. It is cleared and rebuilt on each InitFilter call, and its
        /// Tag_Checked flags are what UpdateBoardFilter turns into the saved rule.
        /// </summary>
        private SortableObservableCollection<ModelFilterTag> filterTags = new SortableObservableCollection<ModelFilterTag>();

        //定义当前修改的fix方案
        ModelBoard modelBoard = null;

        //定义当前修改的常规方案
        ModelBoardSetting boardSetting = null;

        //定义当前修改的倒数日方案
        ModelBoardSetting countDownBoardSetting = null;

        //防止初始时赋值引起变化保存
        private bool isInit = false;

        #endregion

        #region 实现方法

        /// <summary>
        /// 构造方法
        /// </summary>
        public ProgrammeSettingView()
        {
            InitializeComponent();

            this.TbProgrammeSetting.Text = ResourceUtils.GetResource("ProgrammeSetting");

            // The help area and its brush are shown only when CState.sysArea is true.
            if (CState.sysArea)
            {
                this.GridHelp.Visibility = Visibility.Visible;
                this.GridHelp.Background = GlobalGdiResources.GetBrush("help");
            }
            else
            {
                this.GridHelp.Visibility = Visibility.Collapsed;
            }

            if (CState.sysLanguage)
            {
                this.CommonRowWidth = 560;
                this.ListRowWidth = this.CommonRowWidth + 15;
                this.SwitchRowWidth = this.CommonRowWidth - 10;
                this.TitleColWidth = 56;
            }
            else
            {
                this.CommonRowWidth = 560;
                this.ListRowWidth = this.CommonRowWidth + 15;
                this.SwitchRowWidth = this.CommonRowWidth - 10;
                this.TitleColWidth = 175;
            }

            //初始化备忘录设置参数
            InitSetting();

            // InitFilter reads boardSetting and countDownBoardSetting, so it must run after
            // InitSetting; before it, both fields are still null.
            InitFilter();
        }

        /// <summary>
        /// 卸载时释放资源
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears bindings, drops the brush, list source, board and setting references, and
            // then detaches this handler so the work is not repeated on a later unload.
            BindingOperations.ClearAllBindings(this);
            ReleaseResources();
            this.Unloaded -= Window_Unloaded;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void ReleaseResources()
        {
            this.GridHelp.Background = null;
            AllCheck = null;
            this.scheduleTagList.ItemsSource = null;
            modelBoard = null;
            boardSetting = null;
        }

        /// <summary>
        /// 初始化方案设置
        /// </summary>
        private void InitSetting()
        {
            // Both settings come from the same fixed-board store, keyed by CString.schedule and
            // CString.countdown. The switches edit these objects in place, and they are written
            // back with UpdateBoardSetting.
            boardSetting = CState.appData.appFixBoard.GetBoardSetting(CString.schedule);
            countDownBoardSetting = CState.appData.appFixBoard.GetBoardSetting(CString.countdown);
        }

        /// <summary>
        /// 初始化列表
        /// </summary>
        public void InitFilter()
        {
            // Clearing first lets this public method run again without duplicating rows, and
            // re-reading modelBoard makes the checked states follow the stored rule.
            filterTags.Clear();
            modelBoard = CState.appData.appFixBoard.GetFixBoard(CString.schedule);

            //防止初始化赋值时触发保存
            this.isInit = true;

            //隐藏今日完成过去时间点事件
            this.TbHiddenPriorToday.Text = ResourceUtils.GetResource("HiddenPriorTodayText");
            // HiddenMemoTime, DisplayWeather and HiddenCountdowns are stored as ints where 1 means
            // on, and the switch handler writes them back as 1 or 0.
            this.HiddenPriorTodayChk.IsChecked = (this.boardSetting.HiddenMemoTime == 1);

            //隐藏今日完成当日之后事件
            this.TbHiddenAfterToday.Text = ResourceUtils.GetResource("HiddenAfterTodayText");
            // This switch is shown inverted: it is on when DisplayHoliday is false, and
            // Switch_SwitchChecked writes back the negation.
            this.HiddenAfterTodayChk.IsChecked =  !this.boardSetting.DisplayHoliday;

            //显示全部未完成时间点事件
            this.TbDisplayAllTodo.Text = ResourceUtils.GetResource("IncompleteProgrammeText");
            this.DisplayAllTodoChk.IsChecked = this.boardSetting.TodoSorption;

            //显示近期完成时间点事件
            this.TbDisplayDone.Text = ResourceUtils.GetResource("CompleteProgrammeText");
            this.DisplayDoneChk.IsChecked = this.boardSetting.DoneSorption;

            //显示天气
            this.TbViewWeather.Text = ResourceUtils.GetResource("DisplayWeatherText");
            this.DisplayWeatherChk.IsChecked = (this.boardSetting.DisplayWeather == 1);
            //如果当前是Win10及以下系统，则不显示天气组件
            if (CMethod.IsWindows10OrBelow())
            {
                // The weather row is collapsed when CMethod.IsWindows10OrBelow returns true, but
                // its stored value is still loaded into the switch.
                this.GdViewWeather.Visibility = Visibility.Collapsed;
            }

            //仅显示24小时内完成时间点事件
            this.TbDisplay24HourDone.Text = ResourceUtils.GetResource("HourLimitCompleteProgrammeText");
            this.Display24HourDoneChk.IsChecked = this.boardSetting.Sorption;
            // The 24-hour row is visible only while DoneSorption is on, matching what the
            // DisplayDoneChk handler does when toggled.
            if (this.boardSetting.DoneSorption)
            {
                this.Gd24HourDone.Visibility = Visibility.Visible;
            }
            else
            {
                this.Gd24HourDone.Visibility = Visibility.Collapsed;
            }

            //显示倒数日
            this.TbDisplayCountDown.Text = ResourceUtils.GetResource("ViewCountDownText");
            this.DisplayCountDownChk.IsChecked = (this.boardSetting.HiddenCountdowns == 1);

            //是否显示节假日
            this.TbDisplayHoliday.Text = ResourceUtils.GetResource("CountDownDisaplyHolidayText");
            // This switch reads the countdown setting, not the schedule one, and
            // SwitchEx_SwitchChecked saves it.
            this.DisplayHolidayChk.IsChecked = this.countDownBoardSetting.DisplayHoliday;

            // Every switch now holds its stored value, so later switch changes are user edits that
            // Switch_SwitchChecked saves.
            this.isInit = false;

            AllCheck.Text = ResourceUtils.GetResource("EssayFilter");
            this.AllCheck.Count = ResourceUtils.GetResource("AllCheckText");
            // AllCheck starts unchecked and is set from the stored rule further down.
            AllCheck.IsChecked = false;

            //增加无标签
            ModelFilterTag noTag = new ModelFilterTag();
            // The untagged entry uses CState.noTag as its id, which GetTagUseCount recognises in
            // order to count items with an empty tag_list instead of matching a tag.
            noTag.Tag_Id = CState.noTag;
            noTag.Tag_Name = ResourceUtils.GetResource("UnTagText");
            noTag.Tag_Count = Convert.ToString(0);
            noTag.Tag_Checked = false;
            GetTagUseCount(noTag);
            filterTags.Add(noTag);

            //先增加系统标签
            foreach (var item in CState.appData.listBingObsTag.ToList())
            {
                // Adds one row per system tag, counted over the same time window by matching tag
                // ids on local items.
                ModelFilterTag filterTag = new ModelFilterTag();
                filterTag.Tag_Id = item.Value.tag_id;
                filterTag.Tag_Name = item.Value.tag_name;
                filterTag.Tag_Count = Convert.ToString(0);
                filterTag.Tag_Checked = false;
                GetTagUseCount(filterTag);
                filterTags.Add(filterTag);
            }

            //增加微软日历
            //用于判断是否为第三方数据
            foreach (var item in CState.appData.listBingObsCalendar.ToList())
            {
                ModelFilterTag filterTag = new ModelFilterTag();
                // Calendars with an empty calendar_id share one fixed id and are counted together
                // through the third-party event path. Other calendars keep their own id and take
                // their count from the per-calendar dictionary, staying at "0" when their id is
                // absent from it.
                filterTag.Tag_Id = string.IsNullOrEmpty(item.calendar_id) ? "microsoft" : item.calendar_id;
                filterTag.Tag_Name = item.calendar_name;
                filterTag.Tag_Count = Convert.ToString(0);
                filterTag.Tag_Checked = false;
                //微软日历为整体操作，如果单个移出了微软日历则还会取回
                if (string.IsNullOrEmpty(item.calendar_id))
                {
                    GetTagUseCount(filterTag, false, true);
                }
                else
                {
                    GetTagUseCount(filterTag, true);
                }
                filterTags.Add(filterTag);
            }

            //获取日程类型权限
            List<string> tagIds = modelBoard.board_filter_rule_TagList.contain_tag;
            //包含全部则不再包含其他的
            if (tagIds.Contains(CState.allTag))
            {
                //单个全选
                AllCheck.IsChecked = true;
                //所有都是全选
                foreach (ModelFilterTag filterItem in filterTags)
                {
                    // With CState.allTag in the stored rule, every current row is checked whatever
                    // its id, so no individual ids need matching.
                    filterItem.Tag_Checked = true;
                }
            }
            else
            {
                //单个全选
                AllCheck.IsChecked = false;
                //仅选中包含在内的
                foreach (ModelFilterTag filterItem in filterTags)
                {
                    //包含在内的属性
                    if (tagIds.Contains(filterItem.Tag_Id))
                    {
                        // Otherwise only rows whose id appears in the stored list are checked.
                        // Stored ids with no matching row are ignored, and every other row keeps
                        // the false it was created with.
                        filterItem.Tag_Checked = true;
                    }
                }
            }

            //联动刷新
            if (this.scheduleTagList.Dispatcher.CheckAccess())
            {
                // Setting ItemsSource to null before reassigning the same collection makes the
                // list re-read each row's Tag_Checked. Off the UI thread, the same two steps run
                // synchronously through the dispatcher.
                this.scheduleTagList.ItemsSource = null;
                this.scheduleTagList.ItemsSource = filterTags;
            }
            else
            {
                this.scheduleTagList.Dispatcher.Invoke(() =>
                {
                    this.scheduleTagList.ItemsSource = null;
                    this.scheduleTagList.ItemsSource = filterTags;
                });
            }
        }

        /// <summary>
        /// 获取筛选框显示数目
        /// </summary>
        /// <param name="filterTag"></param>
        private void GetTagUseCount(ModelFilterTag filterTag, bool isThird = false, bool isEvent = false)
        {
            DateTime nowTime = CMethod.GetDateTimeNow();
            // The window runs from midnight seven days back to one second before midnight 31 days
            // ahead. For a call at 15:30 on day D, it spans 00:00 of D-7 to 23:59:59 of D+30.
            DateTime startTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 0, 0, 0).AddDays(-7);
            DateTime endTime = new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 0, 0, 0).AddDays(31).AddSeconds(-1);
            // Only one path runs: isThird takes precedence over isEvent, and with neither set the
            // count comes from local items.
            if (isThird)
            {
                ThirdProgramme program = new ThirdProgramme();
                // A new ThirdProgramme is queried on each call. The row takes the dictionary entry
                // for its id, and otherwise keeps the count it came in with.
                Dictionary<string, int> thirdCount = program.GetThirdProgrammeCount(startTime, endTime);
                if (filterTag != null && !string.IsNullOrEmpty(filterTag.Tag_Id) && thirdCount.ContainsKey(filterTag.Tag_Id))
                {
                    //直接赋值
                    filterTag.Tag_Count = thirdCount[filterTag.Tag_Id].ToString();
                }
            }
            else if (isEvent == true)
            {
                ThirdEvents eThirds = new ThirdEvents();
                // This is the total of third-party events in the window, not split by calendar,
                // written straight into the row.
                int thirdCount = eThirds.GetThirdEventCount(startTime, endTime);
                //直接赋值
                filterTag.Tag_Count = thirdCount.ToString();
            }
            else
            {
                // Keeps local items with state 0, both begin fields non-null and begin_time inside
                // the window; the ordering by list_begin_time does not affect the counts.
                List<ModelList> sysList = CState.appData.dicModelListAll
                                    .Where(itemData =>
                                        itemData.Value.state == 0 && itemData.Value.list_begin_time != null
                                        && itemData.Value.begin_time != null && itemData.Value.begin_time >= startTime && itemData.Value.begin_time <= endTime)
                                    .OrderBy(itemData => itemData.Value.list_begin_time)
                                    .Select(itemData => itemData.Value).ToList();

                //无标签
                if (filterTag != null && !string.IsNullOrEmpty(filterTag.Tag_Id) && filterTag.Tag_Id == CState.noTag)
                {
                    // The untagged count is the number of these items whose tag_list is empty. The
                    // early return keeps the tag-matching loop below from running for this row.
                    int noTagCount = 0;
                    foreach (var item in sysList)
                    {
                        if (item.state == 0)
                        {
                            if (item.tag_list.Count == 0)
                            {
                                ++noTagCount;
                            }
                        }
                    }
                    filterTag.Tag_Count = $"{noTagCount}";
                    return;
                }

                //目前是查询的当前数据库中所有标签，包含在tags中，存在相同id种类的数据
                foreach (var item in sysList)
                {
                    // Also skips items whose list_begin_time is an empty string, which the query
                    // above only checked for null.
                    if (item.begin_time == null || string.IsNullOrEmpty(item.list_begin_time))
                    {
                        continue;
                    }

                    foreach (var tagId in item.tag_list)
                    {
                        if (filterTag != null && !string.IsNullOrEmpty(filterTag.Tag_Id) && tagId == filterTag.Tag_Id)
                        {
                            // Tag_Count is a string, so each match parses it, adds one and formats
                            // it again. It starts at "0", three items carrying the tag give "3",
                            // and an id listed twice on one item counts twice.
                            filterTag.Tag_Count = (Convert.ToInt32(filterTag.Tag_Count) + 1).ToString();
                        }
                    }
                }
            }
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// 调到帮助页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Help_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute lets the shell open the address with its default handler instead of
            // treating it as an executable path.
            Process.Start(
                new ProcessStartInfo("https://www.notes-help.example/schedule-list-guide/") { UseShellExecute = true });
        }

        /// <summary>
        /// 点击状态改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Switch_SwitchChecked(object sender, RoutedEventArgs e)
        {
            //初始化赋值时不触发保存
            if (isInit)
            {
                // Returns while InitFilter assigns initial states, so loading the panel saves and
                // refreshes nothing.
                return;
            }

            // The sender decides which boardSetting field is written, and every branch falls
            // through to UpdateBoardFilter, which stores boardSetting along with the tag rule.
            if (sender == this.HiddenPriorTodayChk)
            {
                if (this.HiddenPriorTodayChk.IsChecked.HasValue)
                {
                    if (this.HiddenPriorTodayChk.IsChecked.HasValue)
                    {
                        boardSetting.HiddenMemoTime = this.HiddenPriorTodayChk.IsChecked.Value ? 1 : 0;
                    }
                }
            }
            else if (sender == this.HiddenAfterTodayChk)
            {
                if (this.HiddenAfterTodayChk.IsChecked.HasValue)
                {
                    if (this.HiddenAfterTodayChk.IsChecked.HasValue)
                    {
                        // Inverted as in InitFilter, so turning the switch on stores
                        // DisplayHoliday as false.
                        boardSetting.DisplayHoliday = !this.HiddenAfterTodayChk.IsChecked.Value;
                    }
                }
            }
            else if (sender == this.DisplayAllTodoChk)
            {
                if (this.DisplayAllTodoChk.IsChecked.HasValue)
                {
                    if (this.DisplayAllTodoChk.IsChecked.HasValue)
                    {
                        // Turning this on checks AllCheck and every tag row, and turning it off
                        // clears them all, so the saved rule becomes CState.allTag or an empty
                        // list respectively.
                        boardSetting.TodoSorption = this.DisplayAllTodoChk.IsChecked.Value;
                        //此种情况为选中已完成或24 小时内全选
                        if (this.DisplayAllTodoChk.IsChecked.Value)
                        {
                            //全选
                            AllCheck.IsChecked = true;
                            //所有都是全选
                            foreach (ModelFilterTag filterItem in filterTags)
                            {
                                filterItem.Tag_Checked = true;
                            }
                            this.scheduleTagList.ItemsSource = null;
                            this.scheduleTagList.ItemsSource = filterTags;
                        }
                        else
                        {
                            //取消全选
                            AllCheck.IsChecked = false;
                            //所有都取消选中
                            foreach (ModelFilterTag filterItem in filterTags)
                            {
                                filterItem.Tag_Checked = false;
                            }
                            this.scheduleTagList.ItemsSource = null;
                            this.scheduleTagList.ItemsSource = filterTags;
                        }
                    }
                }
            }
            else if (sender == this.DisplayDoneChk)
            {
                if (this.DisplayDoneChk.IsChecked.HasValue)
                {
                    if (this.DisplayDoneChk.IsChecked.HasValue)
                    {
                        boardSetting.DoneSorption = this.DisplayDoneChk.IsChecked.Value;
                        if (this.DisplayDoneChk.IsChecked.Value)
                        {
                            this.Gd24HourDone.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // Turning finished items off also turns the 24-hour option off and
                            // hides its row, so Sorption does not stay on without DoneSorption.
                            boardSetting.Sorption = this.DisplayDoneChk.IsChecked.Value;
                            this.Display24HourDoneChk.IsChecked = this.DisplayDoneChk.IsChecked.Value;
                            this.Gd24HourDone.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            else if (sender == this.Display24HourDoneChk)
            {
                if (this.Display24HourDoneChk.IsChecked.HasValue)
                {
                    if (this.Display24HourDoneChk.IsChecked.HasValue)
                    {
                        boardSetting.Sorption = this.Display24HourDoneChk.IsChecked.Value;
                    }
                }
            }
            else if (sender == this.DisplayWeatherChk)
            {
                if (this.DisplayWeatherChk.IsChecked.HasValue)
                {
                    if (this.DisplayWeatherChk.IsChecked.HasValue)
                    {
                        boardSetting.DisplayWeather = this.DisplayWeatherChk.IsChecked.Value ? 1 : 0;
                    }
                }
            }
            else if (sender == this.DisplayCountDownChk)
            {
                if (this.DisplayCountDownChk.IsChecked.HasValue)
                {
                    if (this.DisplayCountDownChk.IsChecked.HasValue)
                    {
                        boardSetting.HiddenCountdowns = this.DisplayCountDownChk.IsChecked.Value ? 1 : 0;
                    }
                }
            }
            UpdateBoardFilter();
        }

        /// <summary>
        /// 倒数日相关SWITCH切换事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SwitchEx_SwitchChecked(object sender, RoutedEventArgs e)
        {
            if (sender == this.DisplayHolidayChk)
            {
                if (this.DisplayHolidayChk.IsChecked.HasValue)
                {
                    if (this.DisplayHolidayChk.IsChecked.HasValue)
                    {
                        // Only the countdown setting is stored here, immediately, and only
                        // countdown data is refreshed afterwards; boardSetting and modelBoard are
                        // untouched.
                        countDownBoardSetting.DisplayHoliday = this.DisplayHolidayChk.IsChecked.Value;
                        CState.appData.appFixBoard.UpdateBoardSetting(CString.countdown, countDownBoardSetting);
                    }
                }
            }

            UpdateCountDownBoardFilter();
        }

        /// <summary>
        /// 修正列表滚动与整体界面滚动冲突
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marks the wheel event handled so the list does not keep it, then raises a copy with
            // the list as Source on the list's parent, so the surrounding panel scrolls instead.
            if (!e.Handled)
            {
                e.Handled = true;

                MouseWheelEventArgs eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = sender
                };

                UIElement parent = (sender as Control).Parent as UIElement;
                parent.RaiseEvent(eventArg);
            }
        }

        /// <summary>
        /// 全选点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllCheck_Click(object sender, RoutedEventArgs e)
        {
            // The handler flips AllCheck's state itself, so the value read below is already the
            // new one.
            AllCheck.IsChecked = !AllCheck.IsChecked;
            if (!AllCheck.IsChecked)
            {
                // Unchecking AllCheck also turns off the show-all-unfinished switch, which keeps
                // every tag checked while it is on.
                this.DisplayAllTodoChk.IsChecked = false;
            }

            if (filterTags != null && filterTags.Count > 0)
            {
                //所有都是全选
                foreach (ModelFilterTag filterItem in filterTags)
                {
                    // Every row follows AllCheck, so the saved rule becomes CState.allTag when it
                    // is on and an empty list when it is off.
                    filterItem.Tag_Checked = AllCheck.IsChecked;
                }
            }
            this.scheduleTagList.ItemsSource = null;
            this.scheduleTagList.ItemsSource = filterTags;

            UpdateBoardFilter();
        }

        /// <summary>
        /// TagCheck点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagCheck_Click(object sender, RoutedEventArgs e)
        {
            uTextBoxWithCheckBox txtBox = sender as uTextBoxWithCheckBox;

            // The handler flips the row's checkbox before its new state is used.
            txtBox.IsChecked = !txtBox.IsChecked;
            if (txtBox.IsChecked)
            {
                // Checking a tag turns the show-all-unfinished switch off, while unchecking one
                // leaves that switch as it is.
                if (this.DisplayAllTodoChk.IsChecked.Value)
                {
                    this.DisplayAllTodoChk.IsChecked = false;
                }
            }

            // Copies the new state into the matching filterTags row and recomputes AllCheck before
            // the rule is saved.
            ChangeAllCheckState(txtBox);

            this.scheduleTagList.ItemsSource = null;
            this.scheduleTagList.ItemsSource = filterTags;

            //保存类型权限
            UpdateBoardFilter();
        }

        /// <summary>
        /// 改变全选选项状态
        /// </summary>
        /// <param name="txtBox"></param>
        private void ChangeAllCheckState(uTextBoxWithCheckBox txtBox)
        {
            foreach (ModelFilterTag filterItem in filterTags)
            {
                // Rows are matched by id, so each row sharing that id receives the new state.
                if (txtBox.Id == filterItem.Tag_Id)
                {
                    filterItem.Tag_Checked = txtBox.IsChecked;
                }
            }

            if (!txtBox.IsChecked)       //当不是全部选中时，取消当前全选按钮
            {
                AllCheck.IsChecked = false;
            }
            else  //当所有非查看全部按钮为选中状态时，查看全部按钮也为选中状态
            {
                // AllCheck becomes true only if every row is checked. With three rows and one
                // still off it stays false, and an empty list leaves it true.
                bool isChecked = true;
                if (filterTags != null && filterTags.Count > 0)
                {
                    //所有都是全选
                    foreach (ModelFilterTag filterItem in filterTags)
                    {
                        if (!filterItem.Tag_Checked)
                        {
                            isChecked = false;
                        }
                    }
                }
                AllCheck.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// 修改方案的筛选权限
        /// </summary>
        private void UpdateBoardFilter()
        {
            // Nothing is saved or refreshed when the board has neither a name nor an id.
            if (string.IsNullOrWhiteSpace(modelBoard.board_name) && string.IsNullOrWhiteSpace(modelBoard.board_id))
            {
                return;
            }
            modelBoard.modify_timeEx = CMethod.GetDateTimeNow();

            //重置包含筛选规则
            List<string> containFilter = new List<string>();
            // The previous contain_list is handed to Cboard_filter_rule together with the newly
            // built list.
            List<string> oldFilter = modelBoard.board_filter_rule_TagList.contain_list;
            //包含全部则只需要All即可
            if (AllCheck.IsChecked)
            {
                containFilter.Clear();
                // When AllCheck is on, the rule holds only CState.allTag rather than individual
                // ids, so InitFilter later checks every row.
                containFilter.Add(CState.allTag);
            }
            //反之则加上选中的ID
            else
            {
                containFilter.Clear();
                foreach (ModelFilterTag filterItem in filterTags.ToList())
                {
                    if (filterItem.Tag_Checked)
                    {
                        // Otherwise the rule lists each checked row's id, including the untagged
                        // and calendar ids, and is empty when nothing is checked.
                        containFilter.Add(string.Format("{0}", filterItem.Tag_Id));
                    }
                }
            }
            //赋值
            modelBoard.board_filter_rule_TagList = new Cboard_filter_rule(containFilter, oldFilter);

            //更新boardSetting以及相关列表
            CState.appData.appFixBoard.UpdateBoardSetting(CString.schedule, boardSetting);
            // The setting and the board are both stored before the schedule plugin data is
            // refreshed.
            CState.appData.appBoardData.ModifyFixBoard(modelBoard);
            CState.windowControl.RefreshPluginScheduleData();
        }

        /// <summary>
        /// 刷新倒数日数据
        /// </summary>
        private void UpdateCountDownBoardFilter()
        {
            // This only refreshes; the caller stores the countdown setting before it runs.
            CState.windowControl.RefreshPluginCountDownData();
        }
        #endregion
    }
}
