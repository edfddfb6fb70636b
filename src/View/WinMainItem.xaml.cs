/*
 * Drives a topmost WPF window that creates or edits one ModelList item with tags, description,
 * location, a scheduling mode held in RepeatTabIndex, and a reminder. A public initializer resets
 * the controls and fills private nullable date and time fields. The repeat tab, all-day box,
 * picker popups and two combo boxes then keep those fields and their texts in step, deriving ends
 * and reminders from starts or targets. VerityPageInput marks invalid fields red. SaveTodoData
 * writes the fields into a new or existing item, stores it, refreshes other views and schedules
 * its reminder. The store button saves and closes the window; losing activation with the pointer
 * outside saves and only hides it.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Api;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Helper;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Scheduler;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View
{
    /// <summary>
    /// WinMainItem.xaml 的交互逻辑
    /// </summary>
    public partial class WinMainItem : BaseWindow
    {
        #region 私有变量
        /// <summary>
        /// Client used only by the recognition button, which sends the trimmed content text and
        /// receives a parsed ModelConversation back.
        /// </summary>
        private ApiV5 apiV5 = new ApiV5();
        private LocalDb localDB = new LocalDb();
        /// <summary>
        /// Grey brush built from #666666 in InitPageUI and applied to all three watermarks.
        /// Re-applying it on each initialization also undoes the red that VerityPageInput puts on
        /// the content watermark when content is missing.
        /// </summary>
        private Brush watermarkForeground;
        /// <summary>
        /// Starts true and is flipped by MouseEnter and MouseLeave. Window_Deactivated saves and
        /// hides only while it is true, so losing activation while the pointer is still over the
        /// window, for example to a picker popup, never triggers a save.
        /// </summary>
        private bool IsLeave = true;                                    //鼠标离开状态
        /// <summary>
        /// Set by the initializers from their initShow argument. If the first Deactivated arrives
        /// before the mouse has entered the window, this flag is cleared and that one event is
        /// ignored, so a window that is shown and immediately loses activation is not validated,
        /// saved and hidden on the spot.
        /// </summary>
        private bool IsInitShow;                                        //是否需要初始化显示
        /// <summary>
        /// Holds the same chip controls that are added to TagWrap; both tag builders clear and
        /// refill it together with TagWrap.Children. Saving reads the checked state from
        /// TagWrap.Children rather than from this list.
        /// </summary>
        private List<uBorderTextBlock> tagList = new List<uBorderTextBlock>();
        /// <summary>
        /// Item being edited. Null means the window creates a new item on save; SaveTodoData then
        /// assigns the newly built object here, and Window_Deactivated sets it back to null after
        /// saving so the hidden window starts as a new item next time.
        /// </summary>
        public ModelList modelList;
        /// <summary>
        /// Picker popups are held in these fields only while open; each popup's Closed handler
        /// resets its field to null, so the next click builds a new popup seeded with the current
        /// value.
        /// </summary>
        private WinCalendarSelect winCalendarSelect;
        private WinTimeSelect winTimeSelect;
        private WinRepeatRule winRepeatRule;
        /// <summary>
        /// Drives which fields VerityPageInput requires and which branch SaveTodoData takes. It is
        /// always set together with RepeatTab.DefaultCheck or from the tab's own event, so the tab
        /// control and this value agree.
        /// </summary>
        private int RepeatTabIndex = -1;                                //分组切换  -1 初始, 0 随时, 1 自定义, 2 自定义天
        /// <summary>
        /// Dates and times are kept in separate nullable pairs: the DateTime field of a pair
        /// supplies year, month and day, and its TimeValue partner supplies only hour and minute
        /// when the two are combined, so a time value may carry any date (fixed reminder defaults
        /// use 1970-01-01). Null means not chosen, which is what validation checks.
        /// </summary>
        private DateTime? TargetDateTime = null;                        //目标日期
        private DateTime? StartDateTime = null;                         //开始日期
        private DateTime? StartTimeValue = null;                        //开始时间
        private DateTime? EndDateTime = null;                           //结束日期
        private DateTime? EndTimeValue = null;                          //结束时间
        private DateTime? RemindDateTime = null;                        //提醒日期
        private DateTime? RemindTimeValue = null;                       //提醒时间
        /// <summary>
        /// MouseEnter sets it and every Deactivated that gets past the IsInitShow check clears it;
        /// together with IsInitShow it tells whether the user has been over the window since it was
        /// initialized.
        /// </summary>
        private bool IsEnter;                                           //标题栏使用鼠标拖动窗口的时防止窗口失去焦点
        /// <summary>
        /// Raised to true only for the span of the programmatic LocationText writes in InitData and
        /// InitDataByConversation.
        /// </summary>
        private bool ignoreTextChanged;
        /// <summary>
        /// Control handlers set it; the next Window_MouseLeftButtonDown consumes it, clearing the
        /// flag and returning before it moves focus to TbFocusBox or calls DragMove.
        /// </summary>
        private bool IsChooseClick;                                     //当前鼠标点击是否为组件
        #endregion

        /// <summary>
        /// Makes the window visible and topmost as soon as it is constructed, before any
        /// initializer has filled it.
        /// </summary>
        public WinMainItem()
        {
            InitializeComponent();
            this.Visibility = Visibility.Visible;
            Topmost = true;
            // Preview events run before child controls see the click, so resizing is switched off
            // for the whole of any left-button press, including a drag started by DragMove, and
            // switched back on at release.
            this.PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    ResizeMode = ResizeMode.NoResize;
                }
            };
            this.PreviewMouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                if (ResizeMode == ResizeMode.NoResize)
                {
                    ResizeMode = ResizeMode.CanResize;
                }
            };
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //设置初始化位置
                InitPosition();
            }
            catch (Exception ex)
            {
                WriteLog.Write("Todo Data Load", ex);
            }
        }

        //待办窗体鼠标拖动
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be down and throws otherwise; the empty catch
            // swallows that and any focus error, so a failed drag has no visible effect.
            try
            {
                // A click already handled by a control (a date or time field, the repeat tab, the
                // all-day box, the reminder delete button) sets IsChooseClick; consuming it here
                // keeps that same click from moving focus or starting a window drag.
                if (IsChooseClick == true)
                {
                    IsChooseClick = false;
                    return;
                }
                // Focus goes to TbFocusBox twice: directly, then again at Background priority
                // after pending input work has run, so keyboard focus reliably leaves the text
                // boxes before the drag begins.
                TbFocusBox.Focus();
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(TbFocusBox);
                }));
                DragMove();
            }
            catch (Exception)
            { }
        }
        //鼠标移入
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            // Activating on hover lets the topmost window take keyboard input without a click;
            // IsEnter records that the pointer has been over it since the last deactivation.
            Activate();
            IsEnter = true;
            IsLeave = false;
        }
        //鼠标离开
        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            IsLeave = true;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window outright without validating or saving anything.
            if (e.Key == Key.Escape)
            {
                Close();
                return;
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Order on losing activation: the first deactivation after initialization is skipped
            // if the mouse never entered; then nothing happens while the pointer is over the
            // window or the window is already hidden; otherwise the form is validated and, if
            // valid, saved and the window hidden.
            if (IsInitShow == true && IsEnter == false)
            {
                IsInitShow = false;
                return;
            }
            IsEnter = false;
            if (IsLeave == false || this.Visibility == Visibility.Hidden)
            {
                return;
            }
            // Hiding instead of closing keeps this instance for reuse. When validation fails the
            // window stays visible with red borders, except for an empty new item, which
            // VerityPageInput hides itself.
            if (VerityPageInput() == true)
            {
                //保存待办数据
                SaveTodoData();
                // Resetting to null makes the next use of this instance create a new item instead
                // of modifying the one just saved.
                modelList = null;
                IsLeave = true;
                TbFocusBox.Focus();
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(TbFocusBox);
                }));
                this.Visibility = Visibility.Hidden;
            }
        }
        #region 窗体初始化
        /// <summary>
        /// Declared without override, so it hides the inherited Show and runs only when called
        /// through a WinMainItem reference; setting Visibility to Visible is what displays the
        /// window, after its position has been clamped to the screen.
        /// </summary>
        public void Show()
        {
            //设置窗体位置
            InitPosition();
            this.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 默认状态
        /// </summary>
        public void InitDefault()
        {
            try
            {
                InitPageUI();
                InitTag();
                modelList = null;
                TbContent.Text = string.Empty;                                  //清空文本内容
                RepeatTabIndex = 0;                                             //默认随时分组
                RepeatTab.DefaultCheck(RepeatTabIndex);                         //重复切换默认选中
                RemindDateTime = null;
                RemindTimeValue = null;
                InitAlertComboBox();
                ComboAlert.Visibility = Visibility.Visible;
                // The 20-unit top margin on the reminder row is the anytime layout;
                // RepeatTab_TabChoose sets 12 for the custom and countdown tabs.
                SpAlert.Margin = new Thickness(0, 20, 0, 0);
                SpAlert.Visibility = Visibility.Visible;
                TbContent.Focus();
                // Same two-step focus as elsewhere: an immediate Focus call, then Keyboard.Focus
                // again at Background priority once pending layout and input work has run, so the
                // caret lands in the content box.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(TbContent);
                }));
            }
            catch (Exception ex)
            {
                WriteLog.Write("Todo Data Init", ex);
            }
        }

        public void InitData(ModelList m, bool initShow = true)
        {
            // Loads an existing item for editing. InitPageUI runs first to reset labels and
            // watermark colours; content, tags, description and location are filled here because
            // InitPageData only sets the tab, date, time and reminder controls.
            try
            {
                InitPageUI();
                //显示页面
                IsInitShow = initShow;
                this.Visibility = Visibility.Visible;
                modelList = m;
                TbContent.Text = modelList.content;
                // Places the caret after the last character instead of leaving the text selected.
                TbContent.Select(TbContent.Text.Length, 0);
                InitEditTag(modelList.tag_list);
                DescribeText.Text = modelList.describe;
                // The flag brackets only the location write, which is the one text assignment made
                // from the model here besides the content and description.
                ignoreTextChanged = true;
                LocationText.Text = modelList.position;
                ignoreTextChanged = false;
                InitPageData(modelList);
            }
            catch (Exception ex)
            {
                // Any exception, including one from parsing the stored reminder time in
                // InitPageData, ends initialization at that point and is logged.
                WriteLog.Write("Todo Data Init", ex);
            }
        }

        public void InitDataByVoice(ModelConversation model)
        {
            // Prepares a new item from a voice conversation; tab, dates and reminder are chosen by
            // InitDataByConversation from the model, not defaulted here. Unlike the other
            // initializers this one has no try/catch, so exceptions reach the caller.
            IsInitShow = true;
            InitPageUI();
            InitTag();
            modelList = null;
            DescribeText.Text = string.Empty;
            InitDataByConversation(model);
        }
        #region 添加日程初始化
        /// <summary>
        /// 添加全天事件初始化
        /// </summary>
        /// <param name="isCountDown">是否是倒数日</param>
        public void InitDayInitialValue(DateTime? targetDate = null, bool initShow = true, bool isCountDown = false)
        {
            // Opens a new full-day item. With isCountDown the countdown tab is chosen and only the
            // target date is filled; otherwise the custom tab opens with the all-day box checked
            // and start and end set to the same date. A supplied targetDate replaces today in
            // either case.
            try
            {
                IsInitShow = initShow;
                InitPageUI();
                InitTag();
                modelList = null;
                TbContent.Text = string.Empty;
                SpTargetDate.Visibility = Visibility.Collapsed;
                if (isCountDown)
                {
                    RepeatTabIndex = 2;                                             //初始设置为自定义天
                    RepeatTab.DefaultCheck(RepeatTabIndex);
                    // Today from CMethod.GetDateTimeNow is the fallback; a supplied targetDate
                    // overrides it.
                    TargetDateTime = CMethod.GetDateTimeNow();
                    if (targetDate != null && targetDate.HasValue)
                    {
                        TargetDateTime = targetDate.Value;
                    }
                    TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                    SpTargetDate.Visibility = Visibility.Visible;
                    // Clearing the start and end values and texts keeps values left from an
                    // earlier use of this instance out of validation and saving, since countdown
                    // items save only the target date.
                    StartDateTime = null;
                    StartTimeValue = null;
                    EndDateTime = null;
                    EndTimeValue = null;
                    TbStartDate.TbText.Text = string.Empty;
                    TxtStartTime.TbText.Text = string.Empty;
                    AllDayChk.IsChecked = false;
                    TbEndDate.TbText.Text = string.Empty;
                    TxtEndTime.TbText.Text = string.Empty;
                    InitEndComboBox();
                    ComboEnd.Visibility = Visibility.Visible;
                    TbEndDate.Visibility = Visibility.Collapsed;
                    TxtEndTime.Visibility = Visibility.Collapsed;
                    SpStartEnd.Visibility = Visibility.Collapsed;
                }
                else
                {
                    RepeatTabIndex = 1;                                             //初始设置为自定义
                    RepeatTab.DefaultCheck(RepeatTabIndex);
                    AllDayChk.IsChecked = true;
                    // 200 is the width used whenever the time box beside a date is hidden; timed
                    // layouts use 115 or 120.
                    TbStartDate.Width = 200;
                    TbEndDate.Width = 200;
                    AllDayChk.Visibility = Visibility.Visible;
                    StartDateTime = CMethod.GetDateTimeNow();
                    StartTimeValue = null;
                    if (targetDate != null && targetDate.HasValue)
                    {
                        StartDateTime = targetDate.Value;
                    }
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                    TbStartDate.Visibility = Visibility.Visible;
                    TxtStartTime.Visibility = Visibility.Collapsed;
                    InitEndComboBox();
                    // Selecting the custom duration (index 4) and collapsing the combo puts the
                    // end into explicit-date mode, which validation and saving recognise through
                    // ComboEnd.Visibility. The end date and visibilities that follow are set
                    // explicitly after the selection, so they hold regardless of what a selection
                    // handler did.
                    ComboEnd.SelectedIndex = 4;                                     //事件时长:自定义
                    ComboEnd.Visibility = Visibility.Collapsed;
                    EndDateTime = CMethod.GetDateTimeNow();
                    EndTimeValue = null;
                    if (targetDate != null && targetDate.HasValue)
                    {
                        EndDateTime = targetDate.Value;
                    }
                    TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                    TbEndDate.Visibility = Visibility.Visible;                      //显示结束日期
                    TxtEndTime.Visibility = Visibility.Collapsed;
                    SpStartEnd.Visibility = Visibility.Visible;
                }
                // The reminder starts at "none" with the full list; the previous-day 20:00 default
                // for all-day items is applied only when the user later toggles the box or picks
                // dates.
                RemindDateTime = null;
                RemindTimeValue = null;
                InitAlertComboBox();
                ComboAlert.Visibility = Visibility.Visible;
                SpAlert.Visibility = Visibility.Visible;
                TbContent.Focus();
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(TbContent);
                }));
            }
            catch (Exception ex)
            {
                WriteLog.Write("Todo Data Init", ex);
            }
        }
        /// <summary>
        /// 添加任意时间初始化
        /// </summary>
        /// <param name="isCountDown">是否是倒数日</param>
        public void InitHourInitialValue(DateTime? targetDate = null, bool initShow = true, bool isCountDown = false)
        {
            // Opens a new item. Countdown works exactly as in InitDayInitialValue; otherwise the
            // custom tab opens timed, with start date and start time both taken from now or from
            // targetDate, and the end given by the default one-hour duration.
            try
            {
                IsInitShow = initShow;
                InitPageUI();
                InitTag();
                modelList = null;
                TbContent.Text = string.Empty;
                SpTargetDate.Visibility = Visibility.Collapsed;
                // Countdown setup here is the same as in InitDayInitialValue: only the target date
                // is filled and the start/end row is hidden.
                if (isCountDown)
                {
                    RepeatTabIndex = 2;                                             //初始设置为自定义天
                    RepeatTab.DefaultCheck(RepeatTabIndex);
                    TargetDateTime = CMethod.GetDateTimeNow();
                    if (targetDate != null && targetDate.HasValue)
                    {
                        TargetDateTime = targetDate.Value;
                    }
                    TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                    SpTargetDate.Visibility = Visibility.Visible;
                    StartDateTime = null;
                    StartTimeValue = null;
                    EndDateTime = null;
                    EndTimeValue = null;
                    TbStartDate.TbText.Text = string.Empty;
                    TxtStartTime.TbText.Text = string.Empty;
                    AllDayChk.IsChecked = false;
                    TbEndDate.TbText.Text = string.Empty;
                    TxtEndTime.TbText.Text = string.Empty;
                    InitEndComboBox();
                    ComboEnd.Visibility = Visibility.Visible;
                    TbEndDate.Visibility = Visibility.Collapsed;
                    TxtEndTime.Visibility = Visibility.Collapsed;
                    SpStartEnd.Visibility = Visibility.Collapsed;
                }
                else
                {
                    RepeatTabIndex = 1;                                             //初始设置为自定义
                    RepeatTab.DefaultCheck(RepeatTabIndex);
                    AllDayChk.IsChecked = false;
                    AllDayChk.Visibility = Visibility.Visible;
                    StartDateTime = CMethod.GetDateTimeNow();
                    // Unlike InitInitialValue and GetStartTime, the time is not rounded: at 14:37
                    // the field shows 14:37, and with the one-hour preset left in place the saved
                    // end becomes 15:37.
                    StartTimeValue = CMethod.GetDateTimeNow();
                    if (targetDate != null && targetDate.HasValue)
                    {
                        StartDateTime = targetDate.Value;
                        StartTimeValue = targetDate.Value;
                    }
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                    TxtStartTime.TbText.Text = StartTimeValue.Value.ToString("HH:mm");
                    TbStartDate.Visibility = Visibility.Visible;
                    TxtStartTime.Visibility = Visibility.Visible;
                    InitEndComboBox();
                    ComboEnd.Visibility = Visibility.Visible;
                    TbEndDate.Visibility = Visibility.Collapsed;
                    TxtEndTime.Visibility = Visibility.Collapsed;
                    SpStartEnd.Visibility = Visibility.Visible;
                }
                RemindDateTime = null;
                RemindTimeValue = null;
                InitAlertComboBox();
                ComboAlert.Visibility = Visibility.Visible;
                TbRemindMeDate.Visibility = Visibility.Collapsed;
                TxtRemindMeTime.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Collapsed;
                SpAlert.Visibility = Visibility.Visible;
                TbContent.Focus();
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(TbContent);
                }));
            }
            catch (Exception ex)
            {
                WriteLog.Write("Todo Data Init", ex);
            }
        }
        /// <summary>
        /// 事件初始化
        /// </summary>
        public void InitInitialValue(DateTime? targetDate = null, bool initShow = true)
        {
            // Opens a new timed item on the custom tab with a rounded start, the one-hour default
            // end and no reminder; there is no countdown variant of this initializer.
            try
            {
                IsInitShow = initShow;
                InitPageUI();
                InitTag();
                modelList = null;
                TbContent.Text = string.Empty;
                SpTargetDate.Visibility = Visibility.Collapsed;
                RepeatTabIndex = 1;                                             //初始设置为自定义
                RepeatTab.DefaultCheck(RepeatTabIndex);
                AllDayChk.IsChecked = false;
                AllDayChk.Visibility = Visibility.Visible;
                // The base instant is now, or targetDate when one is supplied.
                DateTime dT = CMethod.GetDateTimeNow();
                if (targetDate != null && targetDate.HasValue)
                {
                    dT = targetDate.Value;
                }
                // Minutes 16 to 45 and 46 to 59 both move the base one hour ahead; 0 to 15 keep
                // it. Only the date part of StartDateTime is used later, so this matters when the
                // hour crosses midnight: at 23:20 the start date becomes the next day, while at
                // 23:10 it stays today.
                int m = dT.Minute;
                if (m + 15 > 30 && m + 15 <= 60)
                {
                    StartDateTime = dT.AddHours(1);
                }
                else if (m > 45)
                {
                    StartDateTime = dT.AddHours(1);
                }
                else
                {
                    StartDateTime = dT;
                }
                TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                TbStartDate.Visibility = Visibility.Visible;
                // GetStartTime always reads the clock, not dT, so with a targetDate the start date
                // comes from targetDate while the start time is the rounded current time.
                GetStartTime();
                InitEndComboBox();
                ComboEnd.Visibility = Visibility.Visible;
                TbEndDate.Visibility = Visibility.Collapsed;
                TxtEndTime.Visibility = Visibility.Collapsed;
                SpStartEnd.Visibility = Visibility.Visible;
                RemindDateTime = null;
                RemindTimeValue = null;
                InitAlertComboBox();
                ComboAlert.Visibility = Visibility.Visible;
                TbRemindMeDate.Visibility = Visibility.Collapsed;
                TxtRemindMeTime.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Collapsed;
                SpAlert.Visibility = Visibility.Visible;
                TbContent.Focus();
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(TbContent);
                }));
            }
            catch (Exception ex)
            {
                WriteLog.Write("Todo Data Init", ex);
            }
        }
        #endregion
        #endregion
        #region 页面参数初始化
        /// <summary>
        /// Maps a stored item onto the controls. A parseable target_date wins and selects the
        /// countdown tab; otherwise a non-empty list_begin_time selects the custom tab, split on
        /// list_all_day being "1"; anything else selects anytime. A second pass sets the reminder,
        /// with isDefault marking the anytime case.
        /// </summary>
        private void InitPageData(ModelList m)
        {
            //根据列表数据初始化时间
            bool isDefault = false;
            if (string.IsNullOrEmpty(m.target_date) == false && DateTime.TryParse(m.target_date, out DateTime dt_1))
            {
                RepeatTabIndex = 2;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                TargetDateTime = dt_1;
                TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                SpTargetDate.Visibility = Visibility.Visible;
                SpStartEnd.Visibility = Visibility.Collapsed;
                isDefault = false;
            }
            else if (string.IsNullOrEmpty(m.list_begin_time) == false)
            {
                RepeatTabIndex = 1;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                isDefault = false;
                // All-day items show dates only: time boxes are cleared and collapsed and the date
                // widths widened to 200. When list_end_time parses, the end is forced into custom
                // mode with ComboEnd collapsed; when it does not, the end controls keep their
                // current state.
                if (m.list_all_day == "1")                          //全天事件
                {
                    if (DateTime.TryParse(m.list_begin_time, out dt_1))
                    {
                        StartDateTime = dt_1;
                        StartTimeValue = null;
                        TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                        TbStartDate.Width = 200;
                        TxtStartTime.TbText.Text = string.Empty;
                        TxtStartTime.Visibility = Visibility.Collapsed;
                    }
                    if (DateTime.TryParse(m.list_end_time, out DateTime dt_2))
                    {
                        ComboEnd.SelectedIndex = 4;                                 //事件时长:自定义
                        EndDateTime = dt_2;
                        EndTimeValue = null;
                        TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        TbEndDate.Width = 200;
                        TxtEndTime.TbText.Text = string.Empty;
                        TbEndDate.Visibility = Visibility.Visible;
                        ComboEnd.Visibility = Visibility.Collapsed;
                        TxtEndTime.Visibility = Visibility.Collapsed;
                    }
                    AllDayChk.IsChecked = true;
                    AllDayChk.Visibility = Visibility.Visible;
                }
                else
                {
                    // Timed items show date and time; StartTimeValue and EndTimeValue receive the
                    // full parsed instants, but only their hour and minute are read later.
                    AllDayChk.IsChecked = false;
                    AllDayChk.Visibility = Visibility.Visible;
                    if (DateTime.TryParse(m.list_begin_time, out dt_1))
                    {
                        StartDateTime = dt_1;
                        StartTimeValue = dt_1;
                        TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                        TxtStartTime.TbText.Text = StartTimeValue.Value.ToString("HH:mm");
                        TbStartDate.Visibility = Visibility.Visible;
                        TxtStartTime.Visibility = Visibility.Visible;
                    }
                    if (DateTime.TryParse(m.list_end_time, out DateTime dt_2))
                    {
                        ComboEnd.SelectedIndex = 4;                                 //事件时长:自定义
                        EndDateTime = dt_2;
                        EndTimeValue = dt_2;
                        TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                        ComboEnd.Visibility = Visibility.Collapsed;
                        TbEndDate.Visibility = Visibility.Visible;
                        TxtEndTime.Visibility = Visibility.Visible;
                    }
                }
                SpTargetDate.Visibility = Visibility.Collapsed;
                SpStartEnd.Visibility = Visibility.Visible;
            }
            else
            {
                // Items with neither a target date nor a begin time are anytime items; the
                // start/end and target rows are hidden and the reminder row gets the 20-unit
                // margin of that layout.
                RepeatTabIndex = 0;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                SpAlert.Margin = new Thickness(0, 20, 0, 0);
                SpTargetDate.Visibility = Visibility.Collapsed;
                SpStartEnd.Visibility = Visibility.Collapsed;
                isDefault = true;
            }
            //根据列表数据初始化提醒时间
            if (string.IsNullOrEmpty(m.remind_date) == false && DateTime.TryParse(m.remind_date, out DateTime remindDate))
            {
                // A stored reminder date always loads as a custom reminder (index 6) with the
                // combo collapsed; the collapsed combo is what validation and saving treat as
                // custom.
                ComboAlert.SelectedIndex = 6;                               //提醒选项:自定义
                ComboAlert.Visibility = Visibility.Collapsed;
                RemindDateTime = remindDate;
                TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                // When remind_time is empty, RemindTimeValue and its text are not touched here.
                if (string.IsNullOrEmpty(m.remind_time) == false)
                {
                    // remind_time is a clock string parsed as a TimeSpan and added to 1970-01-01,
                    // so "08:30" becomes 1970-01-01 08:30 and only hour and minute are read back.
                    // Text that TimeSpan.Parse rejects throws here, which InitData catches and
                    // logs.
                    RemindTimeValue = new DateTime(1970, 01, 01) + TimeSpan.Parse(m.remind_time);
                    TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
                }
                TbRemindMeDate.Visibility = Visibility.Visible;
                TxtRemindMeTime.Visibility = Visibility.Visible;
                GdAlertDelete.Visibility = Visibility.Visible;
                SpAlert.Visibility = Visibility.Visible;
            }
            else
            {
                // Without a stored reminder the combo returns to "none"; for anytime items
                // InitAlertComboBox(true) leaves only "none" and "custom" selectable.
                RemindDateTime = null;
                RemindTimeValue = null;
                InitAlertComboBox(isDefault);
                ComboAlert.Visibility = Visibility.Visible;
                TbRemindMeDate.Visibility = Visibility.Collapsed;
                TxtRemindMeTime.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Collapsed;
                SpAlert.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 设置窗口位置
        /// </summary>
        private void InitPosition()
        {
            // Left and Top are passed by reference to MonitorHelper.ClampByPoint together with
            // Width and ActualHeight, and whatever the helper leaves in them becomes the new
            // position. ActualHeight is 0 until the window has been laid out.
            double left = this.Left;
            double top = this.Top;
            MonitorHelper.ClampByPoint(ref left, ref top, this.Width, this.ActualHeight);
            this.Left = left;
            this.Top = top;
        }

        /// <summary>
        /// 子页面UI初始化
        /// </summary>
        private void InitPageUI()
        {
            //待办名称
            ResourceUtils.SetDynamicResourceKey(TbList, TextBlock.TextProperty, "TodoListText");
            // Every initializer calls this first; it sets only captions, tooltips, icons and
            // watermarks, never item data, so repeating it on a reused window changes no entered
            // values.
            Panuon.WPF.UI.TextBoxHelper.SetWatermark(TbContent, ResourceUtils.GetResource("BoardTaskNameWatermark"));
            watermarkForeground = ColorHelper.GetBrush("#666666");
            // Re-applying grey here undoes the red watermark that VerityPageInput sets when
            // content is empty.
            Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(TbContent, watermarkForeground);
            // Restores the normal recognition icon and tooltip, replacing the failure icon a
            // previous recognition attempt may have left.
            BtnOcr.Background = GlobalGdiResources.GetBrush("recognition");
            ResourceUtils.SetDynamicResourceKey(BtnOcr, ToolTipProperty, "AutomaticRecognitionTip");
            //取消 储存
            ResourceUtils.SetDynamicResourceKey(TbCancel, uBorderTextBlock.TextProperty, "ButtonCancelText");
            ResourceUtils.SetDynamicResourceKey(TbSave, uBorderTextBlock.TextProperty, "ButtonStoreText");
            //页面描述
            DescribeIcon.Background = GlobalGdiResources.GetBrush("describe");
            Panuon.WPF.UI.TextBoxHelper.SetWatermark(DescribeText, ResourceUtils.GetResource("DescribeWatermark"));
            Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(DescribeText, watermarkForeground);
            //位置
            LocationIcon.Background = GlobalGdiResources.GetBrush("location");
            Panuon.WPF.UI.TextBoxHelper.SetWatermark(LocationText, ResourceUtils.GetResource("LocationWatermark"));
            Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(LocationText, watermarkForeground);
            //重复设置
            RepeatTab.InitData("RepeatTodoTab", "RepeatProgrammeTab", "RepeatCountdownDayTab");
            //日期
            ResourceUtils.SetDynamicResourceKey(TbTargetText, TextBlock.TextProperty, "DateText");
            TbTargetDate.GdIcon.Background = GlobalGdiResources.GetBrush("icon_calendar");
            ResourceUtils.SetDynamicResourceKey(TbStartText, TextBlock.TextProperty, "StartText");
            TbStartDate.GdIcon.Background = GlobalGdiResources.GetBrush("icon_calendar");
            TxtStartTime.GdIcon.Background = GlobalGdiResources.GetBrush("time");
            AllDayChk.Text = ResourceUtils.GetResource("AllDayText");
            ResourceUtils.SetDynamicResourceKey(TbEndText, TextBlock.TextProperty, "EndText");
            TbEndDate.GdIcon.Background = GlobalGdiResources.GetBrush("icon_calendar");
            TxtEndTime.GdIcon.Background = GlobalGdiResources.GetBrush("time");
            //提醒设置
            ResourceUtils.SetDynamicResourceKey(TbAlertText, TextBlock.TextProperty, "RemindText");
            TbRemindMeDate.GdIcon.Background = GlobalGdiResources.GetBrush("icon_calendar");
            TxtRemindMeTime.GdIcon.Background = GlobalGdiResources.GetBrush("time");
            GdAlertDelete.Background = GlobalGdiResources.GetBrush("Ndel2");
        }

        /// <summary>
        /// 初始化当前标签组
        /// </summary>
        public void InitTag()
        {
            // Rebuilds one unchecked chip per entry in CState.appData.listBingObsTag, in that
            // collection's order. Each chip's Tag holds the dictionary key, which is what
            // SaveTodoData stores in tag_list; tag_name is only the visible text.
            TagWrap.Children.Clear();
            tagList.Clear();
            //同时初始化显示
            if (CState.appData.listBingObsTag.Count > 0)
            {
                // The scroll viewer gets a top margin only when there are chips, so an empty tag
                // area takes no extra space.
                TagSv.Margin = new Thickness(0, 20, 0, 0);
                foreach (KeyValuePair<string, ModelTag> keyValue in CState.appData.listBingObsTag)
                {
                    uBorderTextBlock utb = new uBorderTextBlock()
                    {
                        Height = 20,
                        CornerRadius = new CornerRadius(10),
                        Padding = new Thickness(9.0, 3.0, 9.0, 3.0),
                        FontSize = 12,
                        Text = keyValue.Value.tag_name,
                        Tag = keyValue.Key,
                        BrushCheckedBkg = this.FindResource("sBrushCommon") as LinearGradientBrush,
                        BrushCheckedFore = Brushes.White,
                        IsCanClick = true,
                        IsChecked = false,
                        Cursor = Cursors.Hand,
                        Margin = new Thickness(0, 0, 12, 12)
                    };
                    tagList.Add(utb);
                    TagWrap.Children.Add(utb);
                }
            }
            else
            {
                TagSv.Margin = new Thickness(0);
            }
        }

        /// <summary>
        /// 初始化当前编辑标签组
        /// </summary>
        public void InitEditTag(List<string> itemTagList)
        {
            // Same as InitTag but with larger chips (height 26, radius 13, font 14 against 20, 10
            // and 12) and each chip checked when itemTagList contains its key; a null or empty
            // list leaves every chip unchecked. Keys with no entry in listBingObsTag get no chip
            // and so are left out of the tag list built at save time.
            TagWrap.Children.Clear();
            tagList.Clear();
            //同时初始化显示
            if (CState.appData.listBingObsTag.Count > 0)
            {
                TagSv.Margin = new Thickness(0, 20, 0, 0);
                foreach (KeyValuePair<string, ModelTag> keyValue in CState.appData.listBingObsTag)
                {
                    uBorderTextBlock utb = new uBorderTextBlock()
                    {
                        Height = 26,
                        CornerRadius = new CornerRadius(13),
                        Padding = new Thickness(16.0, 4.0, 16.0, 4.0),
                        FontSize = 14,
                        Text = keyValue.Value.tag_name,
                        Tag = keyValue.Key,
                        BrushCheckedBkg = this.FindResource("sBrushCommon") as LinearGradientBrush,
                        BrushCheckedFore = Brushes.White,
                        IsCanClick = true,
                        IsChecked = itemTagList != null && itemTagList.Count > 0 && itemTagList.Contains(keyValue.Key) ? true : false,
                        Cursor = Cursors.Hand,
                        Margin = new Thickness(0, 0, 12, 12)
                    };
                    tagList.Add(utb);
                    TagWrap.Children.Add(utb);
                }
            }
            else
            {
                TagSv.Margin = new Thickness(0);
            }
        }

        /// <summary>
        /// Rebuilds the reminder list with fixed indices: 0 none, 1 five minutes, 2 fifteen, 3
        /// thirty, 4 one hour, 5 one day, 6 custom. SaveTodoData's switch and every SelectedIndex
        /// == 6 test rely on this order. It also resets to "none" and hides the custom date, time
        /// and delete controls, but leaves ComboAlert's own visibility and the Remind fields as
        /// they are.
        /// </summary>
        private void InitAlertComboBox(bool IsTodo = false)
        {
            ComboAlert.Items.Clear();
            var item1 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(item1, ContentControl.ContentProperty, "NotRemindText");
            ComboAlert.Items.Add(item1);
            var item2 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(item2, ContentControl.ContentProperty, "FiveMinuteText");
            ComboAlert.Items.Add(item2);
            var item3 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(item3, ContentControl.ContentProperty, "FifteenMinuteText");
            ComboAlert.Items.Add(item3);
            var item4 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(item4, ContentControl.ContentProperty, "ThirtyMinuteText");
            ComboAlert.Items.Add(item4);
            var item5 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(item5, ContentControl.ContentProperty, "OneHourText");
            ComboAlert.Items.Add(item5);
            var item6 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(item6, ContentControl.ContentProperty, "OneDayText");
            ComboAlert.Items.Add(item6);
            var item7 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(item7, ContentControl.ContentProperty, "CustomText");
            ComboAlert.Items.Add(item7);
            // With IsTodo the five offset presets are collapsed rather than removed, so indices
            // stay the same and only "none" (0) and "custom" (6) remain selectable.
            if (IsTodo == true)
            {
                (ComboAlert.Items[1] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboAlert.Items[2] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboAlert.Items[3] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboAlert.Items[4] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboAlert.Items[5] as ComboBoxItem).Visibility = Visibility.Collapsed;
            }
            ComboAlert.SelectedIndex = 0;                                       //不提醒
            TbRemindMeDate.Visibility = Visibility.Collapsed;
            TxtRemindMeTime.Visibility = Visibility.Collapsed;
            GdAlertDelete.Visibility = Visibility.Collapsed;
        }

        private void InitEndComboBox()
        {
            // Duration list in fixed order: 0 fifteen minutes, 1 one hour, 2 two hours, 3 three
            // hours, 4 custom. SetEndDateTime and the end switch in SaveTodoData map 0 to 3 to
            // +15, +60, +120 and +180 minutes from the start; 4 means EndDateTime and EndTimeValue
            // are used as chosen.
            List<string> lastsTimeList = new List<string>()
            {
                ResourceUtils.GetResource("LastsFifteenMinuteText"),
                ResourceUtils.GetResource("LastsOneHourText"),
                ResourceUtils.GetResource("LastsTwoHourText"),
                ResourceUtils.GetResource("LastsThreeHourText"),
                ResourceUtils.GetResource("CustomText")
            };
            // A new list is assigned on every call, which resets the selection; index 1 makes one
            // hour the default duration.
            ComboEnd.ItemsSource = lastsTimeList;
            ComboEnd.SelectedIndex = 1;                                         //选择一小时
        }
        #endregion
        #region 页面组件事件
        //识别数据
        private void BtnOcr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Whitespace-only content fails at once with the failure icon and tooltip, and no
            // request is made.
            if (string.IsNullOrEmpty(TbContent.Text.Trim()))
            {
                BtnOcr.Background = GlobalGdiResources.GetBrush("Ninfomation");
                ResourceUtils.SetDynamicResourceKey(BtnOcr, ToolTipProperty, "RecognitionFailTip");
                return;
            }
            // The call returns the model directly, so the window waits for the reply on this
            // thread. A null result and an ocr_result of false both show the failure state and
            // leave the form unchanged.
            ModelConversation model = apiV5.ApiConversation.Conversation(TbContent.Text.Trim());
            if (model != null)
            {
                if (model.ocr_result == true)
                {
                    BtnOcr.Background = GlobalGdiResources.GetBrush("recognition");
                    ResourceUtils.SetDynamicResourceKey(BtnOcr, ToolTipProperty, "AutomaticRecognitionTip");
                    // On success the icon is restored first, then content, location, tab, dates
                    // and reminder are refilled from the model; tags and description are left as
                    // they are.
                    InitDataByConversation(model);
                }
                else
                {
                    BtnOcr.Background = GlobalGdiResources.GetBrush("Ninfomation");
                    ResourceUtils.SetDynamicResourceKey(BtnOcr, ToolTipProperty, "RecognitionFailTip");
                }
            }
            else
            {
                BtnOcr.Background = GlobalGdiResources.GetBrush("Ninfomation");
                ResourceUtils.SetDynamicResourceKey(BtnOcr, ToolTipProperty, "RecognitionFailTip");
            }
        }

        /// <summary>
        /// Fills the form from a recognition result. It differs from InitPageData in three ways:
        /// the custom tab needs both list_begin_time and list_end_time to parse, all-day is
        /// inferred from the times instead of read from a flag, and remind_time is parsed as a full
        /// date and time.
        /// </summary>
        public void InitDataByConversation(ModelConversation model)
        {
            TbContent.Text = model.content;
            ignoreTextChanged = true;
            LocationText.Text = model.position;
            ignoreTextChanged = false;
            bool isDefault = false;
            //根据列表数据初始化时间
            if (string.IsNullOrEmpty(model.target_date) == false && DateTime.TryParse(model.target_date, out DateTime dt_1))
            {
                // A parseable target_date takes priority and selects the countdown tab, as in
                // InitPageData.
                RepeatTabIndex = 2;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                TargetDateTime = dt_1;
                TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                SpTargetDate.Visibility = Visibility.Visible;
                SpStartEnd.Visibility = Visibility.Collapsed;
                isDefault = false;
            }
            else if (string.IsNullOrEmpty(model.list_begin_time) == false
                    && DateTime.TryParse(model.list_begin_time, out dt_1)
                    && string.IsNullOrEmpty(model.list_end_time) == false
                    && DateTime.TryParse(model.list_end_time, out DateTime dt_2))
            {
                RepeatTabIndex = 1;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                isDefault = false;
                // Midnight copies of both ends, used only for the day-level ordering test below.
                DateTime dT_1 = new DateTime(dt_1.Year, dt_1.Month, dt_1.Day, 0, 0, 0);
                DateTime dT_2 = new DateTime(dt_2.Year, dt_2.Month, dt_2.Day, 0, 0, 0);
                // All-day is inferred when the start is exactly 00:00:00, the end exactly 23:59:59
                // and the start day is not after the end day. Example: 00:00:00 to 23:59:59 on one
                // day gives all-day; an end of 23:59:00 or a start of 00:00:01 gives a timed event
                // with those exact times.
                if (dT_1 <= dT_2
                    && dt_1.Hour == 0 && dt_1.Minute == 0 && dt_1.Second == 0
                    && dt_2.Hour == 23 && dt_2.Minute == 59 && dt_2.Second == 59)                       //全天事件
                {
                    StartDateTime = dt_1;
                    StartTimeValue = null;
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                    TbStartDate.Width = 200;
                    TxtStartTime.TbText.Text = string.Empty;
                    TxtStartTime.Visibility = Visibility.Collapsed;
                    ComboEnd.SelectedIndex = 4;                                 //事件时长:自定义
                    EndDateTime = dt_2;
                    EndTimeValue = null;
                    TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                    TbEndDate.Width = 200;
                    TxtEndTime.TbText.Text = string.Empty;
                    TbEndDate.Visibility = Visibility.Visible;
                    ComboEnd.Visibility = Visibility.Collapsed;
                    TxtEndTime.Visibility = Visibility.Collapsed;
                    AllDayChk.IsChecked = true;
                    AllDayChk.Visibility = Visibility.Visible;
                }
                else
                {
                    // Timed results keep the full parsed instants, and the end is forced into
                    // custom mode with ComboEnd collapsed so that the explicit end is what gets
                    // saved.
                    AllDayChk.IsChecked = false;
                    AllDayChk.Visibility = Visibility.Visible;
                    StartDateTime = dt_1;
                    StartTimeValue = dt_1;
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                    TxtStartTime.TbText.Text = StartTimeValue.Value.ToString("HH:mm");
                    TxtStartTime.Visibility = Visibility.Visible;
                    TxtStartTime.Visibility = Visibility.Visible;
                    ComboEnd.SelectedIndex = 4;                                 //事件时长:自定义
                    EndDateTime = dt_2;
                    EndTimeValue = dt_2;
                    TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                    TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                    ComboEnd.Visibility = Visibility.Collapsed;
                    TbEndDate.Visibility = Visibility.Visible;
                    TxtEndTime.Visibility = Visibility.Visible;
                }
                SpTargetDate.Visibility = Visibility.Collapsed;
                SpStartEnd.Visibility = Visibility.Visible;
            }
            else
            {
                // With no target date and no parseable begin/end pair the item stays on the
                // anytime tab with no dates.
                RepeatTabIndex = 0;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                SpAlert.Margin = new Thickness(0, 20, 0, 0);
                SpTargetDate.Visibility = Visibility.Collapsed;
                SpStartEnd.Visibility = Visibility.Collapsed;
                isDefault = true;
            }
            //根据列表数据初始化提醒时间
            if (string.IsNullOrEmpty(model.remind_time) == false && DateTime.TryParse(model.remind_time, out DateTime remindDate))
            {

                // remind_time is parsed here as a complete date and time and both Remind fields
                // take the same instant: its date feeds the reminder date, its hour and minute the
                // reminder time. Collapsing the combo is what marks the reminder as custom for
                // VerityPageInput and SaveTodoData.
                ComboAlert.Visibility = Visibility.Collapsed;
                RemindDateTime = remindDate;
                RemindTimeValue = remindDate;
                ComboEnd.SelectedIndex = 6;                                     //提醒选项:自定义
                TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
                TbRemindMeDate.Visibility = Visibility.Visible;
                TxtRemindMeTime.Visibility = Visibility.Visible;
                GdAlertDelete.Visibility = Visibility.Visible;
                SpAlert.Visibility = Visibility.Visible;
            }
            else
            {
                // Without a parseable reminder the list returns to "none", reduced to none/custom
                // for anytime items.
                RemindDateTime = null;
                RemindTimeValue = null;
                InitAlertComboBox(isDefault);
                ComboAlert.Visibility = Visibility.Visible;
                TbRemindMeDate.Visibility = Visibility.Collapsed;
                TxtRemindMeTime.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Collapsed;
                SpAlert.Visibility = Visibility.Visible;
            }
        }

        //设置当前事件是否每日循环或自定义或特定日期特殊日程
        private void RepeatTab_TabChoose(object sender, RoutedEventArgs e)
        {
            // The tab raises a routed event carrying the chosen index. Every branch resets the
            // reminder to "none", so switching tabs discards any reminder chosen before. Dates
            // carry across tabs: a custom start date becomes the countdown target, and a countdown
            // target becomes the custom start date.
            IsChooseClick = true;
            RepeatTabEventArgs eventArgs = e as RepeatTabEventArgs;
            RepeatTabIndex = eventArgs.tabIndex;
            if (eventArgs.tabIndex == 0)                                                        //随时
            {
                // Anytime: every date, time and reminder value and text is cleared, the end combo
                // is reset, and the reminder list is reduced to none/custom with the 20-unit
                // margin.
                TargetDateTime = null;
                TbTargetDate.TbText.Text = string.Empty;
                SpTargetDate.Visibility = Visibility.Collapsed;
                StartDateTime = null;
                StartTimeValue = null;
                EndDateTime = null;
                EndTimeValue = null;
                TbStartDate.TbText.Text = string.Empty;
                TxtStartTime.TbText.Text = string.Empty;
                AllDayChk.IsChecked = false;
                TbEndDate.TbText.Text = string.Empty;
                TxtEndTime.TbText.Text = string.Empty;
                InitEndComboBox();
                ComboEnd.Visibility = Visibility.Visible;
                TbStartDate.Visibility = Visibility.Collapsed;
                TxtStartTime.Visibility = Visibility.Collapsed;
                TbEndDate.Visibility = Visibility.Collapsed;
                TxtEndTime.Visibility = Visibility.Collapsed;
                SpStartEnd.Visibility = Visibility.Collapsed;
                RemindDateTime = null;
                RemindTimeValue = null;
                TbRemindMeDate.TbText.Text = string.Empty;
                TxtRemindMeTime.TbText.Text = string.Empty;
                TbRemindMeDate.Visibility = Visibility.Collapsed;
                TxtRemindMeTime.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Collapsed;
                InitAlertComboBox(true);
                ComboAlert.Visibility = Visibility.Visible;
                SpAlert.Margin = new Thickness(0, 20, 0, 0);
                SpAlert.Visibility = Visibility.Visible;
            }
            else if (eventArgs.tabIndex == 1)
            {
                // Custom: the start date comes from the countdown target if one was set, else
                // today; the start time is the rounded clock time from GetStartTime; the end
                // returns to the one-hour preset. Example: switching at 14:20 from a target on day
                // 20 gives a start on day 20 at 15:00 and a saved end at 16:00.
                if (TargetDateTime != null && TargetDateTime.HasValue)
                {
                    StartDateTime = TargetDateTime;
                }
                else
                {
                    StartDateTime = CMethod.GetDateTimeNow();
                }
                TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                // 115 is the timed width for the start date; the all-day layouts use 200.
                TbStartDate.Width = 115;
                GetStartTime();
                AllDayChk.IsChecked = false;
                TbStartDate.Visibility = Visibility.Visible;
                TxtStartTime.Visibility = Visibility.Visible;
                TargetDateTime = null;
                TbTargetDate.TbText.Text = string.Empty;
                SpTargetDate.Visibility = Visibility.Collapsed;
                TbEndDate.TbText.Text = string.Empty;
                TxtEndTime.TbText.Text = string.Empty;
                InitEndComboBox();
                ComboEnd.Visibility = Visibility.Visible;
                TbEndDate.Visibility = Visibility.Collapsed;
                TxtEndTime.Visibility = Visibility.Collapsed;
                SpStartEnd.Visibility = Visibility.Visible;
                RemindDateTime = null;
                RemindTimeValue = null;
                TbRemindMeDate.TbText.Text = string.Empty;
                TxtRemindMeTime.TbText.Text = string.Empty;
                TbRemindMeDate.Visibility = Visibility.Collapsed;
                TxtRemindMeTime.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Collapsed;
                InitAlertComboBox();
                ComboAlert.Visibility = Visibility.Visible;
                SpAlert.Margin = new Thickness(0, 12, 0, 0);
                SpAlert.Visibility = Visibility.Visible;
            }
            else if (eventArgs.tabIndex == 2)
            {
                // Countdown: the target comes from the custom start date if there is one, else
                // today; start, end and their texts are cleared because a countdown saves only the
                // target date.
                if (StartDateTime != null && StartDateTime.HasValue)
                {
                    TargetDateTime = StartDateTime;
                    TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                }
                else
                {
                    TargetDateTime = CMethod.GetDateTimeNow();
                    TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                }
                SpTargetDate.Visibility = Visibility.Visible;
                StartDateTime = null;
                StartTimeValue = null;
                EndDateTime = null;
                EndTimeValue = null;
                TbStartDate.TbText.Text = string.Empty;
                TxtStartTime.TbText.Text = string.Empty;
                AllDayChk.IsChecked = false;
                TbEndDate.TbText.Text = string.Empty;
                TxtEndTime.TbText.Text = string.Empty;
                InitEndComboBox();
                ComboEnd.Visibility = Visibility.Visible;
                TbEndDate.Visibility = Visibility.Collapsed;
                TxtEndTime.Visibility = Visibility.Collapsed;
                SpStartEnd.Visibility = Visibility.Collapsed;
                RemindDateTime = null;
                RemindTimeValue = null;
                TbRemindMeDate.TbText.Text = string.Empty;
                TxtRemindMeTime.TbText.Text = string.Empty;
                TbRemindMeDate.Visibility = Visibility.Collapsed;
                TxtRemindMeTime.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Collapsed;
                InitAlertComboBox();
                ComboAlert.Visibility = Visibility.Visible;
                SpAlert.Margin = new Thickness(0, 12, 0, 0);
                SpAlert.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Rounds the current clock time to a start slot: minutes 16 to 45 go to the next hour at
        /// :00, 46 to 59 to the next hour at :30, and 0 to 15 to the current hour at :30. Examples:
        /// 10:20 gives 11:00, 10:50 gives 11:30, 10:05 gives 10:30. It reads only the clock, never
        /// StartDateTime, and the date in the result is ignored when combined with StartDateTime.
        /// </summary>
        private void GetStartTime()
        {
            DateTime dT = CMethod.GetDateTimeNow();
            int m = dT.Minute;
            if (m + 15 > 30 && m + 15 <= 60)
            {
                DateTime jT = dT.AddHours(1);
                StartTimeValue = new DateTime(jT.Year, jT.Month, jT.Day, jT.Hour, 0, 0);
            }
            else if (m > 45)
            {
                DateTime jT = dT.AddHours(1);
                StartTimeValue = new DateTime(jT.Year, jT.Month, jT.Day, jT.Hour, 30, 0);
            }
            else if (m > 15)
            {
                StartTimeValue = new DateTime(dT.Year, dT.Month, dT.Day, dT.Hour, 0, 0);
            }
            else
            {
                StartTimeValue = new DateTime(dT.Year, dT.Month, dT.Day, dT.Hour, 30, 0);
            }
            // Clears any red validation border left on the start time box.
            TxtStartTime.TextBd.BorderBrush = Brushes.White;
            TxtStartTime.TbText.Text = StartTimeValue.Value.ToString("HH:mm");
            TxtStartTime.Visibility = Visibility.Visible;
        }

        //日期选择
        private void TargetDate_ChooseClick(object sender, RoutedEventArgs e)
        {
            // Marks the click as handled so the window does not drag, closes an open time picker
            // so only one picker shows, and opens a modal calendar seeded with TargetDateTime.
            IsChooseClick = true;
            Window parentWnd = Window.GetWindow(TbTargetDate);
            // Offset of the field's top-left corner inside this window; the popup is placed 30
            // units below it and aligned with the window's left edge.
            Point winPoint = TbTargetDate.TransformToAncestor(parentWnd).Transform(new Point(0, 0));
            if (winTimeSelect != null && winTimeSelect.IsVisible == true)
            {
                winTimeSelect.Close();
            }
            // A null field gets a new popup; a popup that is still visible is closed and replaced
            // so it opens on the current value.
            if (winCalendarSelect == null)
            {
                winCalendarSelect = new WinCalendarSelect(TargetDateTime);
            }
            else
            {
                if (winCalendarSelect.IsVisible == true)
                {
                    winCalendarSelect.Close();
                    winCalendarSelect = new WinCalendarSelect(TargetDateTime);
                }
            }
            winCalendarSelect.Topmost = true;
            // The Closed handler clears the field, so after the popup closes the next click builds
            // a new one.
            winCalendarSelect.Closed += delegate (object o1, EventArgs e1)
            {
                winCalendarSelect = null;
            };
            winCalendarSelect.Top = this.Top + winPoint.Y + 30;
            winCalendarSelect.Left = this.Left;
            winCalendarSelect.ChooseDate += TargetDate_ChooseDate;
            winCalendarSelect.InitData();
            winCalendarSelect.Activate();
            // ShowDialog runs a modal loop, so this method returns only after the popup closes;
            // the selection arrives before that through ChooseDate.
            winCalendarSelect.ShowDialog();
        }

        /// <summary>
        /// A chosen target date replaces the reminder with a custom one on the previous day at
        /// 20:00: for a target on day 10 the reminder becomes day 9 at 20:00. A null choice stores
        /// null and leaves the texts unchanged.
        /// </summary>
        private void TargetDate_ChooseDate(object sender, RoutedEventArgs e)
        {
            WinCalendarSelect win = sender as WinCalendarSelect;
            TargetDateTime = win.ChooseDateTime;
            if (TargetDateTime != null && TargetDateTime.HasValue)
            {
                TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                InitAlertComboBox();
                ComboAlert.Visibility = Visibility.Collapsed;
                TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                RemindDateTime = TargetDateTime.Value.AddDays(-1);
                TbRemindMeDate.TbText.Text = TargetDateTime.Value.AddDays(-1).ToString("yyyy-MM-dd");
                // Only the hour and minute of RemindTimeValue are used, so the fixed 1970-01-01
                // date carries no meaning.
                RemindTimeValue = new DateTime(1970, 1, 1, 20, Convert.ToInt32(0), 0);
                TxtRemindMeTime.TbText.Text = "20:00";
                GdAlertDelete.Visibility = Visibility.Visible;
                TbRemindMeDate.Visibility = Visibility.Visible;
                TxtRemindMeTime.Visibility = Visibility.Visible;
            }
        }

        //全天事件勾选
        private void AllDayChk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The check state is toggled here by hand. Checking makes the item all-day: start
            // defaults to tomorrow, the end shows as a date only, and a custom reminder is set for
            // the previous day at 20:00. Unchecking returns to timed entry with an empty start
            // time, the end back on the one-hour preset, and reminder "none".
            IsChooseClick = true;
            TbFocusBox.Focus();
            // dT is the click time; "tomorrow" below always means dT plus one day, not the start
            // plus one day.
            DateTime dT = CMethod.GetDateTimeNow();
            AllDayChk.IsChecked = !AllDayChk.IsChecked;
            if (AllDayChk.IsChecked == true)
            {
                if (StartDateTime == null || StartDateTime.HasValue == false)
                {
                    StartDateTime = dT.AddDays(1);
                }
                TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                TbStartDate.Width = 200;
                TxtStartTime.Visibility = Visibility.Collapsed;
                TbEndDate.TextBd.BorderBrush = Brushes.White;
                TxtEndTime.TextBd.BorderBrush = Brushes.White;
                // A custom or collapsed end keeps its end date unless it falls on an earlier day
                // than the start; then it becomes tomorrow. Example: start on day 12 with end on
                // day 11 resets the end to the day after today. With no end date, the end controls
                // are not changed here.
                if (ComboEnd.SelectedIndex == 4 || ComboEnd.Visibility == Visibility.Collapsed)
                {
                    if (EndDateTime != null && EndDateTime.HasValue)
                    {
                        DateTime dT_1 = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, 0, 0, 0);
                        DateTime dT_2 = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, 0, 0, 0);
                        if (dT_2 < dT_1)
                        {
                            EndDateTime = dT.AddDays(1);
                            ComboEnd.Visibility = Visibility.Collapsed;
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                            TbEndDate.Width = 200;
                            TbEndDate.Visibility = Visibility.Visible;
                            TxtEndTime.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            TbEndDate.Width = 200;
                            TbEndDate.Visibility = Visibility.Visible;
                            TxtEndTime.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    // With a duration preset a missing end is computed from the start by
                    // SetEndDateTime; an existing end is kept. The combo is then hidden and only
                    // the end date shown, so a start at 09:00 with the two-hour preset gives an
                    // end of 11:00 that day, displayed as its date.
                    if (EndDateTime == null || EndDateTime.HasValue == false)
                    {
                        if (StartDateTime != null && StartDateTime.HasValue == true)
                        {
                            SetEndDateTime();
                        }
                        else
                        {
                            EndDateTime = dT.AddDays(1);
                        }
                    }
                    ComboEnd.Visibility = Visibility.Collapsed;
                    TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                    TbEndDate.Width = 200;
                    TbEndDate.Visibility = Visibility.Visible;
                    TxtEndTime.Visibility = Visibility.Collapsed;
                }
                //提醒
                InitAlertComboBox();
                // Checking always resets the reminder to custom, one day before the start at
                // 20:00: a start on day 14 gives a reminder on day 13 at 20:00.
                ComboAlert.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Visible;
                TbRemindMeDate.Visibility = Visibility.Visible;
                TxtRemindMeTime.Visibility = Visibility.Visible;
                TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                // The start date always has a value here, because it was defaulted to tomorrow
                // above.
                RemindDateTime = StartDateTime.Value.AddDays(-1);
                TbRemindMeDate.TbText.Text = StartDateTime.Value.AddDays(-1).ToString("yyyy-MM-dd");
                RemindTimeValue = new DateTime(1970, 1, 1, 20, Convert.ToInt32(0), 0);
                TxtRemindMeTime.TbText.Text = "20:00";
            }
            else
            {
                // Unchecking keeps the start date but clears its time, so VerityPageInput will
                // require a new start time before saving.
                if (StartDateTime != null && StartDateTime.HasValue)
                {
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                }
                else
                {
                    StartDateTime = null;
                    TbStartDate.TbText.Text = string.Empty;
                }
                StartTimeValue = null;
                TbStartDate.Width = 120;
                TxtStartTime.TbText.Text = string.Empty;
                TxtStartTime.Visibility = Visibility.Visible;
                // End values are cleared and the one-hour preset restored; with a preset the end
                // is recomputed from the start at save time.
                EndDateTime = null;
                EndTimeValue = null;
                InitEndComboBox();
                ComboEnd.Visibility = Visibility.Visible;
                TbEndDate.TbText.Text = string.Empty;
                TbEndDate.Width = 120;
                TxtEndTime.TbText.Text = string.Empty;
                TbEndDate.Visibility = Visibility.Collapsed;
                TxtEndTime.Visibility = Visibility.Collapsed;
                TbRemindMeDate.TbText.Text = string.Empty;
                TxtRemindMeTime.TbText.Text = string.Empty;
                TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                RemindDateTime = null;
                RemindTimeValue = null;
                InitAlertComboBox();
                ComboAlert.Visibility = Visibility.Visible;
                GdAlertDelete.Visibility = Visibility.Collapsed;
                TbRemindMeDate.Visibility = Visibility.Collapsed;
                TxtRemindMeTime.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Sets EndDateTime from the selected preset: 0 adds 15 minutes, 1 one hour, 2 two hours, 3
        /// three hours to StartDateTime. Index 4 or no selection leaves EndDateTime unchanged.
        /// StartDateTime must have a value, which the caller checks. Example: start 10:00 with
        /// index 2 gives 12:00.
        /// </summary>
        private void SetEndDateTime()
        {
            switch (ComboEnd.SelectedIndex)
            {
                case 0:
                    EndDateTime = StartDateTime.Value.AddMinutes(15);
                    break;
                case 1:
                    EndDateTime = StartDateTime.Value.AddHours(1);
                    break;
                case 2:
                    EndDateTime = StartDateTime.Value.AddHours(2);
                    break;
                case 3:
                    EndDateTime = StartDateTime.Value.AddHours(3);
                    break;
            }
        }

        //日期选择
        private void StartDate_ChooseClick(object sender, RoutedEventArgs e)
        {
            // Same popup handling as TargetDate_ChooseClick, seeded with StartDateTime.
            IsChooseClick = true;
            Window parentWnd = Window.GetWindow(TbStartDate);
            Point winPoint = TbStartDate.TransformToAncestor(parentWnd).Transform(new Point(0, 0));
            if (winTimeSelect != null && winTimeSelect.IsVisible == true)
            {
                winTimeSelect.Close();
            }
            if (winCalendarSelect == null)
            {
                winCalendarSelect = new WinCalendarSelect(StartDateTime);
            }
            else
            {
                if (winCalendarSelect.IsVisible == true)
                {
                    winCalendarSelect.Close();
                    winCalendarSelect = new WinCalendarSelect(StartDateTime);
                }
            }
            winCalendarSelect.Topmost = true;
            winCalendarSelect.Closed += delegate (object o1, EventArgs e1)
            {
                winCalendarSelect = null;
            };
            winCalendarSelect.Top = this.Top + winPoint.Y + 30;
            winCalendarSelect.Left = this.Left;
            winCalendarSelect.ChooseDate += StartDate_ChooseDate;
            winCalendarSelect.InitData();
            winCalendarSelect.Activate();
            winCalendarSelect.ShowDialog();
        }

        /// <summary>
        /// A new start date adjusts end and reminder. All-day: the end follows the start when unset
        /// or on an earlier day. Timed: the start time is reset to the rounded clock time, a custom
        /// end moves to one hour after the start, and a custom reminder to 15 minutes before it. A
        /// visible non-custom reminder is switched to the 15-minute preset (index 2).
        /// </summary>
        private void StartDate_ChooseDate(object sender, RoutedEventArgs e)
        {
            WinCalendarSelect win = sender as WinCalendarSelect;
            StartDateTime = win.ChooseDateTime;
            if (StartDateTime != null && StartDateTime.HasValue)
            {
                TbStartDate.TextBd.BorderBrush = Brushes.White;
                TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");

                if (AllDayChk.IsChecked == true)                                                        //全天
                {
                    // Day-level comparison: choosing day 15 as start with the end on day 14 moves
                    // the end to day 15; an end on day 16 is kept.
                    if (EndDateTime == null)
                    {
                        EndDateTime = win.ChooseDateTime;
                        TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                    }
                    else if (EndDateTime != null && EndDateTime.HasValue)
                    {
                        DateTime dT_1 = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, 0, 0, 0);
                        DateTime dT_2 = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, 0, 0, 0);
                        if (dT_2 < dT_1)
                        {
                            EndDateTime = win.ChooseDateTime;
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        }
                    }
                    // A custom or collapsed reminder is recomputed as the previous day at 20:00,
                    // and the method returns before the preset can be changed.
                    if (ComboAlert.SelectedIndex == 6 || ComboAlert.Visibility == Visibility.Collapsed)
                    {
                        GdAlertDelete.Visibility = Visibility.Visible;
                        TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                        TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                        RemindDateTime = StartDateTime.Value.AddDays(-1);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        RemindTimeValue = new DateTime(1970, 1, 1, 20, Convert.ToInt32(0), 0);
                        TxtRemindMeTime.TbText.Text = "20:00";
                        return;
                    }
                    ComboAlert.SelectedIndex = 2;                                                       //15分钟后提醒
                }
                else
                {
                    // GetStartTime replaces any start time picked earlier with the rounded current
                    // time.
                    GetStartTime();
                    if (ComboEnd.SelectedIndex == 4)
                    {
                        TbEndDate.TextBd.BorderBrush = Brushes.White;
                        TxtEndTime.TextBd.BorderBrush = Brushes.White;
                        if (StartTimeValue != null && StartTimeValue.HasValue)
                        {
                            // Start date plus the start time's hour and minute; the end is one
                            // hour later. A start at 23:30 rolls the end date to the next day with
                            // an end time of 00:30.
                            DateTime dT = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                       StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                            EndDateTime = dT.AddHours(1);
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                            EndTimeValue = StartTimeValue.Value.AddHours(1);
                            TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");

                        }
                        else
                        {
                            // Without a start time only the end date follows the start;
                            // EndTimeValue keeps its previous value.
                            EndDateTime = StartDateTime;
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        }
                    }
                    if (ComboAlert.SelectedIndex == 6 || ComboAlert.Visibility == Visibility.Collapsed)
                    {
                        if (StartTimeValue != null && StartTimeValue.HasValue)
                        {
                            GdAlertDelete.Visibility = Visibility.Visible;
                            TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                            TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                            DateTime dT = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                       StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                            // Fifteen minutes before the start: a start at 00:10 gives a reminder
                            // on the previous day at 23:55.
                            RemindDateTime = dT.AddMinutes(-15);
                            TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                            RemindTimeValue = dT.AddMinutes(-15);
                            TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
                        }
                        else
                        {
                            GdAlertDelete.Visibility = Visibility.Visible;
                            TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                            TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                            RemindDateTime = StartDateTime.Value.AddDays(-1);
                            TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                            // With no start time the reminder falls on the previous day at 23:45.
                            RemindTimeValue = new DateTime(1970, 1, 1, 23, 45, 0);
                            TxtRemindMeTime.TbText.Text = "23:45";
                        }
                        return;
                    }
                    ComboAlert.SelectedIndex = 2;                                                       //15分钟后提醒
                }
            }
        }

        /// <summary>
        /// Same handling as the date pickers but for times: an open calendar is closed first and
        /// WinTimeSelect is seeded with StartTimeValue.
        /// </summary>
        private void StartTime_ChooseClick(object sender, RoutedEventArgs e)
        {
            IsChooseClick = true;
            Window parentWnd = Window.GetWindow(TxtStartTime);
            Point winPoint = TxtStartTime.TransformToAncestor(parentWnd).Transform(new Point(0, 0));
            if (winCalendarSelect != null && winCalendarSelect.IsVisible == true)
            {
                winCalendarSelect.Close();
            }
            if (winTimeSelect == null)
            {
                winTimeSelect = new WinTimeSelect(StartTimeValue);
            }
            else
            {
                if (winTimeSelect.IsVisible == true)
                {
                    winTimeSelect.Close();
                    winTimeSelect = new WinTimeSelect(StartTimeValue);
                }
            }
            winTimeSelect.Topmost = true;
            winTimeSelect.Closed += delegate (object o1, EventArgs e1)
            {
                winTimeSelect = null;
            };
            winTimeSelect.Top = this.Top + winPoint.Y + 30;
            winTimeSelect.Left = this.Left;
            winTimeSelect.ChooseTimeClick += StartTime_ChooseTime;
            winTimeSelect.InitData();
            winTimeSelect.Activate();
            winTimeSelect.ShowDialog();
        }

        /// <summary>
        /// A chosen start time moves a custom end to one hour later and a custom reminder to 15
        /// minutes earlier; a visible preset reminder is switched to the 15-minute preset. A null
        /// choice changes nothing else.
        /// </summary>
        private void StartTime_ChooseTime(object sender, RoutedEventArgs e)
        {
            WinTimeSelect win = sender as WinTimeSelect;
            StartTimeValue = win.ChooseTime;
            if (StartTimeValue != null && StartTimeValue.HasValue)
            {
                TxtStartTime.TextBd.BorderBrush = Brushes.White;
                TxtStartTime.TbText.Text = StartTimeValue.Value.ToString("HH:mm");

                // Only a custom end follows the start; preset ends are computed from the start at
                // save time.
                if (ComboEnd.SelectedIndex == 4)
                {
                    TbEndDate.TextBd.BorderBrush = Brushes.White;
                    TxtEndTime.TextBd.BorderBrush = Brushes.White;
                    if (StartDateTime != null && StartDateTime.HasValue)
                    {
                        DateTime dT = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                   StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        EndDateTime = dT.AddHours(1);
                        TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        EndTimeValue = StartTimeValue.Value.AddHours(1);
                        TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");

                    }
                    else
                    {
                        // Without a start date only the end time can follow: 09:30 gives 10:30.
                        EndTimeValue = StartTimeValue.Value.AddHours(1);
                        TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                    }
                }
                // With a custom reminder but no start date nothing more is changed and the method
                // ends.
                if (ComboAlert.SelectedIndex == 6 || ComboAlert.Visibility == Visibility.Collapsed)
                {
                    TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                    TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                    if (StartDateTime != null && StartDateTime.HasValue)
                    {
                        DateTime dT = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                    StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        GdAlertDelete.Visibility = Visibility.Visible;
                        RemindDateTime = dT.AddMinutes(-15);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        RemindTimeValue = dT.AddMinutes(-15);
                        TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
                        return;
                    }
                }
                else
                {
                    ComboAlert.SelectedIndex = 2;                                                       //15分钟后提醒
                }
            }
        }

        /// <summary>
        /// Only the custom entry (index 4) reacts: the combo is hidden and end date and time are
        /// shown, seeded one hour after the start (09:45 gives 10:45), with the start date alone
        /// when there is no start time, or empty when there is no start date. Presets leave the end
        /// fields untouched, because SaveTodoData derives preset ends from the start.
        /// </summary>
        private void ComboEnd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb.SelectedIndex == 4)
            {
                ComboEnd.Visibility = Visibility.Collapsed;
                if (StartDateTime != null && StartDateTime.HasValue)
                {
                    if (StartTimeValue != null && StartTimeValue.HasValue)
                    {
                        DateTime dT = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                          StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        EndDateTime = dT.AddHours(1);
                        TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        EndTimeValue = dT.AddHours(1);
                        TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                    }
                    else
                    {
                        EndDateTime = StartDateTime;
                        TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        EndTimeValue = null;
                        TxtEndTime.TbText.Text = string.Empty;
                    }
                }
                else
                {
                    EndDateTime = null;
                    EndTimeValue = null;
                    TbEndDate.TbText.Text = string.Empty;
                    TxtEndTime.TbText.Text = string.Empty;
                }
                TbEndDate.Visibility = Visibility.Visible;
                TxtEndTime.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Same popup handling as the other calendar pickers, seeded with EndDateTime.
        /// </summary>
        private void EndDate_ChooseClick(object sender, RoutedEventArgs e)
        {
            IsChooseClick = true;
            Window parentWnd = Window.GetWindow(TbEndDate);
            Point winPoint = TbEndDate.TransformToAncestor(parentWnd).Transform(new Point(0, 0));
            if (winTimeSelect != null && winTimeSelect.IsVisible == true)
            {
                winTimeSelect.Close();
            }
            if (winCalendarSelect == null)
            {
                winCalendarSelect = new WinCalendarSelect(EndDateTime);
            }
            else
            {
                if (winCalendarSelect.IsVisible == true)
                {
                    winCalendarSelect.Close();
                    winCalendarSelect = new WinCalendarSelect(EndDateTime);
                }
            }
            winCalendarSelect.Topmost = true;
            winCalendarSelect.Closed += delegate (object o1, EventArgs e1)
            {
                winCalendarSelect = null;
            };
            winCalendarSelect.Top = this.Top + winPoint.Y + 30;
            winCalendarSelect.Left = this.Left;
            winCalendarSelect.ChooseDate += EndDate_ChooseDate;
            winCalendarSelect.InitData();
            winCalendarSelect.Activate();
            winCalendarSelect.ShowDialog();
        }

        /// <summary>
        /// A chosen end date is compared with the start and both end borders turn red when it is
        /// earlier: by day for all-day items, by full date and time when both times exist,
        /// otherwise by the stored values as they are. All-day items also reset a custom reminder
        /// to the previous day of the start at 20:00, or select the 15-minute preset.
        /// </summary>
        private void EndDate_ChooseDate(object sender, RoutedEventArgs e)
        {
            WinCalendarSelect win = sender as WinCalendarSelect;
            EndDateTime = win.ChooseDateTime;
            if (EndDateTime != null && EndDateTime.HasValue)
            {
                TbEndDate.TextBd.BorderBrush = Brushes.White;
                TxtEndTime.TextBd.BorderBrush = Brushes.White;
                TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                if (AllDayChk.IsChecked == true)                                                        //全天
                {
                    if (StartDateTime != null && StartDateTime.HasValue)
                    {
                        DateTime dT_1 = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, 0, 0, 0);
                        DateTime dT_2 = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, 0, 0, 0);
                        if (dT_2 < dT_1)
                        {
                            TbEndDate.TextBd.BorderBrush = Brushes.Red;
                            TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                        }
                        else
                        {
                            TbEndDate.TextBd.BorderBrush = Brushes.White;
                            TxtEndTime.TextBd.BorderBrush = Brushes.White;
                        }
                    }
                    else
                    {
                        TbEndDate.TextBd.BorderBrush = Brushes.White;
                        TxtEndTime.TextBd.BorderBrush = Brushes.White;
                    }
                    if (ComboAlert.SelectedIndex == 6 || ComboAlert.Visibility == Visibility.Collapsed)
                    {
                        TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                        TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                        // This line reads StartDateTime.Value directly, so it assumes a start date
                        // is set.
                        RemindDateTime = StartDateTime.Value.AddDays(-1);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        RemindTimeValue = new DateTime(1970, 1, 1, 20, Convert.ToInt32(0), 0);
                        TxtRemindMeTime.TbText.Text = "20:00";
                        GdAlertDelete.Visibility = Visibility.Visible;
                        return;
                    }
                    ComboAlert.SelectedIndex = 2;                                                       //15分钟后提醒
                }
                else
                {
                    if (StartDateTime != null && StartDateTime.HasValue)
                    {
                        if (StartTimeValue != null && StartTimeValue.HasValue && EndTimeValue != null && EndTimeValue.HasValue)
                        {
                            DateTime dT_1 = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                          StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                            DateTime dT_2 = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day,
                                                          EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                            if (dT_2 < dT_1)
                            {
                                TbEndDate.TextBd.BorderBrush = Brushes.Red;
                                TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                            }
                        }
                        else
                        {
                            // Without both times, the stored EndDateTime and StartDateTime values
                            // are compared as they are, including whatever time of day each
                            // carries.
                            if (EndDateTime < StartDateTime)
                            {
                                TbEndDate.TextBd.BorderBrush = Brushes.Red;
                                TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as StartTime_ChooseClick, seeded with EndTimeValue.
        /// </summary>
        private void EndTime_ChooseClick(object sender, RoutedEventArgs e)
        {
            IsChooseClick = true;
            Window parentWnd = Window.GetWindow(TxtEndTime);
            Point winPoint = TxtEndTime.TransformToAncestor(parentWnd).Transform(new Point(0, 0));
            if (winCalendarSelect != null && winCalendarSelect.IsVisible == true)
            {
                winCalendarSelect.Close();
            }
            if (winTimeSelect == null)
            {
                winTimeSelect = new WinTimeSelect(EndTimeValue);
            }
            else
            {
                if (winTimeSelect.IsVisible == true)
                {
                    winTimeSelect.Close();
                    winTimeSelect = new WinTimeSelect(EndTimeValue);
                }
            }
            winTimeSelect.Topmost = true;
            winTimeSelect.Closed += delegate (object o1, EventArgs e1)
            {
                winTimeSelect = null;
            };
            winTimeSelect.Top = this.Top + winPoint.Y + 30;
            winTimeSelect.Left = this.Left;
            winTimeSelect.ChooseTimeClick += EndTime_ChooseTime;
            winTimeSelect.InitData();
            winTimeSelect.Activate();
            winTimeSelect.ShowDialog();
        }

        /// <summary>
        /// Shows the chosen end time and turns both end boxes red when start date plus time is
        /// after end date plus time; start 10:00 with end 09:30 on the same day turns them red. The
        /// reminder is not changed.
        /// </summary>
        private void EndTime_ChooseTime(object sender, RoutedEventArgs e)
        {
            WinTimeSelect win = sender as WinTimeSelect;
            EndTimeValue = win.ChooseTime;
            if (EndTimeValue != null && EndTimeValue.HasValue)
            {
                TbEndDate.TextBd.BorderBrush = Brushes.White;
                TxtEndTime.TextBd.BorderBrush = Brushes.White;
                TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                if (StartDateTime != null && StartDateTime.HasValue && StartTimeValue != null && StartTimeValue.HasValue
                    && EndDateTime != null && EndDateTime.HasValue)
                {
                    DateTime dT_1 = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                  StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                    DateTime dT_2 = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day,
                                                  EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                    if (dT_2 < dT_1)
                    {
                        TbEndDate.TextBd.BorderBrush = Brushes.Red;
                        TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                    }
                }
            }
        }

        /// <summary>
        /// Choosing custom hides the combo, shows the delete button and seeds the reminder from the
        /// first case that applies: a countdown target gives its previous day at 20:00, an all-day
        /// item the day before the start at 20:00, a timed start 15 minutes earlier, a start date
        /// alone the previous day at 23:45, otherwise empty boxes. Other indices change nothing
        /// here.
        /// </summary>
        private void ComboAlert_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb.SelectedIndex == 6)
            {
                TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                ComboAlert.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Visible;
                if (TargetDateTime != null && TargetDateTime.HasValue)
                {
                    TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                    TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                    RemindDateTime = TargetDateTime.Value.AddDays(-1);
                    TbRemindMeDate.TbText.Text = TargetDateTime.Value.AddDays(-1).ToString("yyyy-MM-dd");
                    RemindTimeValue = new DateTime(1970, 1, 1, 20, Convert.ToInt32(0), 0);
                    TxtRemindMeTime.TbText.Text = "20:00";
                }
                else if (AllDayChk.IsChecked == true)
                {
                    TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                    TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                    // This branch reads StartDateTime.Value directly, so an all-day item is
                    // assumed to have a start date.
                    RemindDateTime = StartDateTime.Value.AddDays(-1);
                    TbRemindMeDate.TbText.Text = StartDateTime.Value.AddDays(-1).ToString("yyyy-MM-dd");
                    RemindTimeValue = new DateTime(1970, 1, 1, 20, Convert.ToInt32(0), 0);
                    TxtRemindMeTime.TbText.Text = "20:00";
                }
                else if (StartDateTime != null && StartDateTime.HasValue)
                {
                    if (StartTimeValue != null && StartTimeValue.HasValue)
                    {
                        DateTime dT = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                   StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        RemindDateTime = dT.AddMinutes(-15);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        RemindTimeValue = dT.AddMinutes(-15);
                        TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
                    }
                    else
                    {
                        RemindDateTime = StartDateTime.Value.AddDays(-1);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        RemindTimeValue = new DateTime(1970, 1, 1, 23, 45, 0);
                        TxtRemindMeTime.TbText.Text = "23:45";
                    }
                }
                else
                {
                    RemindDateTime = null;
                    TbRemindMeDate.TbText.Text = string.Empty;
                    RemindTimeValue = null;
                    TxtRemindMeTime.TbText.Text = string.Empty;
                }
                TbRemindMeDate.Visibility = Visibility.Visible;
                TxtRemindMeTime.Visibility = Visibility.Visible;

            }
        }

        /// <summary>
        /// Same popup handling as the other calendar pickers, seeded with RemindDateTime.
        /// </summary>
        private void RemindDate_ChooseClick(object sender, RoutedEventArgs e)
        {
            IsChooseClick = true;
            Window parentWnd = Window.GetWindow(TbRemindMeDate);
            Point winPoint = TbRemindMeDate.TransformToAncestor(parentWnd).Transform(new Point(0, 0));
            if (winTimeSelect != null && winTimeSelect.IsVisible == true)
            {
                winTimeSelect.Close();
            }
            if (winCalendarSelect == null)
            {
                winCalendarSelect = new WinCalendarSelect(RemindDateTime);
            }
            else
            {
                if (winCalendarSelect.IsVisible == true)
                {
                    winCalendarSelect.Close();
                    winCalendarSelect = new WinCalendarSelect(RemindDateTime);
                }
            }
            winCalendarSelect.Topmost = true;
            winCalendarSelect.Closed += delegate (object o1, EventArgs e1)
            {
                winCalendarSelect = null;
            };
            winCalendarSelect.Top = this.Top + winPoint.Y + 30;
            winCalendarSelect.Left = this.Left;
            winCalendarSelect.ChooseDate += RemindDate_ChooseDate;
            winCalendarSelect.InitData();
            winCalendarSelect.Activate();
            winCalendarSelect.ShowDialog();
        }


        /// <summary>
        /// Only the date part of the chosen value is used when the reminder is saved.
        /// </summary>
        private void RemindDate_ChooseDate(object sender, RoutedEventArgs e)
        {
            WinCalendarSelect win = sender as WinCalendarSelect;
            RemindDateTime = win.ChooseDateTime;
            if (RemindDateTime != null && RemindDateTime.HasValue)
            {
                TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
            }
        }

        private void RemindTime_ChooseClick(object sender, RoutedEventArgs e)
        {
            IsChooseClick = true;
            Window parentWnd = Window.GetWindow(TxtRemindMeTime);
            Point winPoint = TxtRemindMeTime.TransformToAncestor(parentWnd).Transform(new Point(0, 0));
            if (winCalendarSelect != null && winCalendarSelect.IsVisible == true)
            {
                winCalendarSelect.Close();
            }
            if (winTimeSelect == null)
            {
                winTimeSelect = new WinTimeSelect(RemindTimeValue);
            }
            else
            {
                if (winTimeSelect.IsVisible == true)
                {
                    winTimeSelect.Close();
                    winTimeSelect = new WinTimeSelect(RemindTimeValue);
                }
            }
            winTimeSelect.Topmost = true;
            winTimeSelect.Closed += delegate (object o1, EventArgs e1)
            {
                winTimeSelect = null;
            };
            winTimeSelect.Top = this.Top + winPoint.Y + 30;
            winTimeSelect.Left = this.Left;
            winTimeSelect.ChooseTimeClick += RemindTime_ChooseTime;
            winTimeSelect.InitData();
            winTimeSelect.Activate();
            winTimeSelect.ShowDialog();
        }

        /// <summary>
        /// The picker's full value is stored, but only its hour and minute are saved.
        /// </summary>
        private void RemindTime_ChooseTime(object sender, RoutedEventArgs e)
        {
            WinTimeSelect win = sender as WinTimeSelect;
            RemindTimeValue = win.ChooseTime;
            if (RemindTimeValue != null && RemindTimeValue.HasValue)
            {
                TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
            }
        }

        /// <summary>
        /// Removes a custom reminder: values and texts are cleared and the combo comes back at
        /// "none".
        /// </summary>
        private void GdAlertDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsChooseClick = true;
            RemindDateTime = null;
            RemindTimeValue = null;
            TbRemindMeDate.TbText.Text = string.Empty;
            TxtRemindMeTime.TbText.Text = string.Empty;
            TbRemindMeDate.Visibility = Visibility.Collapsed;
            TxtRemindMeTime.Visibility = Visibility.Collapsed;
            GdAlertDelete.Visibility = Visibility.Collapsed;
            // On the anytime tab the rebuilt list offers only "none" and "custom", matching what
            // tab switching sets up.
            InitAlertComboBox(RepeatTabIndex == 0);
            ComboAlert.Visibility = Visibility.Visible;
        }
        //取消
        private void TbCancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //钟日期
            if (winCalendarSelect != null && winCalendarSelect.IsVisible == true)
            {
                // Cancel closes any open popup, then the window itself, without validating or
                // saving.
                winCalendarSelect.Close();
            }
            //钟时间
            if (winTimeSelect != null && winTimeSelect.IsVisible == true)
            {
                winTimeSelect.Close();
            }
            //重复规则
            if (winRepeatRule != null && winRepeatRule.IsVisible == true)
            {
                winRepeatRule.Close();
            }
            this.Visibility = Visibility.Collapsed;
            Close();
        }
        //储存
        private void TbSave_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Store validates first; on success it saves and closes the window, unlike
            // Window_Deactivated, which only hides it. On failure the window stays open with
            // invalid fields marked red, or is hidden when the content of a new item is empty.
            if (VerityPageInput() == true)
            {
                //保存待办数据
                SaveTodoData();
                IsLeave = true;
                this.Visibility = Visibility.Collapsed;
                Close();
            }
        }

        /// <summary>
        /// Checks every rule without stopping at the first failure, so all invalid fields are
        /// marked at once, and returns false if any rule fails. It only sets red borders; the
        /// handlers that later set a value turn the borders white again.
        /// </summary>
        private bool VerityPageInput()
        {
            bool isSave = true;
            //内容
            if (string.IsNullOrEmpty(TbContent.Text.Trim()) == true
                && string.IsNullOrEmpty(TbContent.Text.Trim()) == true)
            {
                // Empty content on a new item is treated as nothing to save: the window hides
                // quietly and false is returned. On an existing item the content watermark turns
                // red instead.
                if (modelList == null)
                {
                    IsLeave = true;
                    TbFocusBox.Focus();
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                    {
                        Keyboard.Focus(TbFocusBox);
                    }));
                    this.Visibility = Visibility.Hidden;
                    isSave = false;
                }
                else
                {
                    // The red watermark stays until InitPageUI re-applies the grey brush at the
                    // next initialization.
                    Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(TbContent, Brushes.Red);
                    isSave = false;
                }
            }
            // Custom tab, all-day: start and end dates are both required and the end must be on
            // the same or a later day than the start.
            if (RepeatTabIndex == 1)                                                                    //自定义
            {
                if (AllDayChk.IsChecked == true)                                                        //全天
                {
                    if (StartDateTime == null || StartDateTime.HasValue == false)
                    {
                        TbStartDate.TextBd.BorderBrush = Brushes.Red;
                        isSave = false;
                    }
                    if (EndDateTime == null || EndDateTime.HasValue == false)
                    {
                        TbEndDate.TextBd.BorderBrush = Brushes.Red;
                        isSave = false;
                    }
                    if (StartDateTime != null && StartDateTime.HasValue && EndDateTime != null && EndDateTime.HasValue)
                    {
                        DateTime dT_1 = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, 0, 0, 0);
                        DateTime dT_2 = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, 0, 0, 0);
                        if (dT_2 < dT_1)
                        {
                            TbEndDate.TextBd.BorderBrush = Brushes.Red;
                            TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                            isSave = false;
                        }
                    }
                }
                else
                {
                    if (StartDateTime == null || StartDateTime.HasValue == false)
                    {
                        TbStartDate.TextBd.BorderBrush = Brushes.Red;
                        isSave = false;
                    }
                    if (StartTimeValue == null || StartTimeValue.HasValue == false)
                    {
                        TxtStartTime.TextBd.BorderBrush = Brushes.Red;
                        isSave = false;
                    }
                    // Timed: start date and time are always required; end date and time are
                    // required only when the end is custom, meaning index 4 or a collapsed combo.
                    if (ComboEnd.SelectedIndex == 4 || ComboEnd.Visibility == Visibility.Collapsed)
                    {
                        if (EndDateTime == null || EndDateTime.HasValue == false)
                        {
                            TbEndDate.TextBd.BorderBrush = Brushes.Red;
                            isSave = false;
                        }
                        if (EndTimeValue == null || EndTimeValue.HasValue == false)
                        {
                            TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                            isSave = false;
                        }
                    }
                    // The full end instant must not precede the start; equal instants pass.
                    if (StartDateTime != null && StartDateTime.HasValue
                        && StartTimeValue != null && StartTimeValue.HasValue
                        && EndDateTime != null && EndDateTime.HasValue
                        && EndTimeValue != null && EndTimeValue.HasValue)
                    {
                        DateTime dT_1 = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                        StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        DateTime dT_2 = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day,
                                                      EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                        if (dT_2 < dT_1)
                        {
                            TbEndDate.TextBd.BorderBrush = Brushes.Red;
                            TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                            isSave = false;
                        }
                    }
                }
            }
            else if (RepeatTabIndex == 2)                                                               //     倒数日
            {
                // Countdown needs only a target date; the anytime tab has no date rules.
                if (TargetDateTime == null || TargetDateTime.HasValue == false)
                {
                    TbTargetDate.TextBd.BorderBrush = Brushes.Red;
                    isSave = false;
                }
            }

            // A custom or collapsed reminder needs both its date and its time; preset reminders
            // are always accepted.
            if (ComboAlert.SelectedIndex == 6 || ComboAlert.Visibility == Visibility.Collapsed)
            {
                if (RemindDateTime == null || RemindDateTime.HasValue == false)
                {
                    TbRemindMeDate.TextBd.BorderBrush = Brushes.Red;
                    isSave = false;
                }
                if (RemindTimeValue == null || RemindTimeValue.HasValue == false)
                {
                    TxtRemindMeTime.TextBd.BorderBrush = Brushes.Red;
                    isSave = false;
                }
            }
            return isSave;
        }

        /// <summary>
        /// A null modelList creates a new item with a new id; otherwise the stored values are
        /// compared field by field and the item is modified only when something changed. Both paths
        /// derive an anchor instant DateTime_1 from the tab and compute end and reminder strings
        /// from it. Callers run VerityPageInput first, so a timed item always has a start date and
        /// time here. Errors are logged, not thrown.
        /// </summary>
        private void SaveTodoData()
        {
            try
            {
                //获取页面的TAG列表
                List<string> tags = new List<string>();
                // Tags come from the checked chips in display order, stored as their keys.
                foreach (uBorderTextBlock item in TagWrap.Children)
                {
                    if (item.IsChecked == true)
                    {
                        tags.Add($"{item.Tag}");
                    }
                }
                if (modelList == null)
                {
                    modelList = new ModelList();
                    modelList.content = TbContent.Text.Trim();
                    modelList.tag_list = tags;
                    modelList.describe = DescribeText.Text.Trim();
                    modelList.position = LocationText.Text.Trim();
                    // DateTime_1 is the anchor that preset ends and preset reminders count from:
                    // now for anytime, the start instant for custom, midnight of the target for
                    // countdown.
                    DateTime? DateTime_1 = null;
                    switch (RepeatTabIndex)
                    {
                        case 0:                                                                     //随时
                            // A new anytime item gets only the all-day flag "0"; begin, end and
                            // target are not assigned.
                            modelList.list_all_day = "0";
                            DateTime_1 = CMethod.GetDateTimeNow();
                            break;
                        case 1:                                                                     //自定义
                            if (AllDayChk.IsChecked == true)
                            {
                                // All-day items are stored as "yyyy-MM-dd 00:00" to "yyyy-MM-dd
                                // 23:59", and the anchor is midnight of the start day.
                                modelList.list_all_day = "1";
                                if (StartDateTime != null && StartDateTime.HasValue)
                                {
                                    DateTime timeS = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, 0, 0, 0);
                                    DateTime_1 = timeS;
                                    modelList.list_begin_time = $"{StartDateTime.Value.ToString("yyyy-MM-dd")} 00:00";
                                }
                                if (EndDateTime != null && EndDateTime.HasValue)
                                {
                                    modelList.list_end_time = $"{EndDateTime.Value.ToString("yyyy-MM-dd")} 23:59";
                                }
                            }
                            else
                            {
                                modelList.list_all_day = "0";
                                if (StartDateTime != null && StartDateTime.HasValue
                                    && StartTimeValue != null && StartTimeValue.HasValue)
                                {
                                    DateTime timeS = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                                    StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                                    DateTime_1 = timeS;
                                    modelList.list_begin_time = $"{DateTime_1.Value.ToString("yyyy-MM-dd HH:mm")}";
                                }
                                // A collapsed end combo means an explicit end, combined from
                                // EndDateTime's date and EndTimeValue's hour and minute.
                                if (ComboEnd.Visibility == Visibility.Collapsed)
                                {
                                    if (EndDateTime != null && EndDateTime.HasValue
                                    && EndTimeValue != null && EndTimeValue.HasValue)
                                    {
                                        DateTime timeS = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day,
                                                        EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                                        modelList.list_end_time = $"{timeS.ToString("yyyy-MM-dd HH:mm")}";
                                        //判断是否是全天
                                        if (DateTime_1.Value.Year == timeS.Year
                                            && DateTime_1.Value.Month == timeS.Month
                                            && DateTime_1.Value.Day == timeS.Day
                                            && DateTime_1.Value.Hour == 0
                                            && DateTime_1.Value.Minute == 0
                                            && timeS.Hour == 23 && timeS.Minute == 59)
                                        {
                                            // Reached for a timed range from 00:00 to 23:59 on the
                                            // same day, which is saved as all-day; 00:00 to 23:58
                                            // stays timed.
                                            modelList.list_all_day = "1";
                                        }
                                    }
                                }
                                else
                                {
                                    // Preset ends count from the anchor: a start at 10:00 with
                                    // index 2 saves an end of 12:00, and a start at 23:30 with
                                    // index 1 saves 00:30 on the next day.
                                    switch (ComboEnd.SelectedIndex)
                                    {
                                        case 0:

                                            if (DateTime_1 != null && DateTime_1.HasValue)
                                            {
                                                modelList.list_end_time = $"{DateTime_1.Value.AddMinutes(15).ToString("yyyy-MM-dd HH:mm")}";
                                            }
                                            break;
                                        case 1:
                                            if (DateTime_1 != null && DateTime_1.HasValue)
                                            {
                                                modelList.list_end_time = $"{DateTime_1.Value.AddHours(1).ToString("yyyy-MM-dd HH:mm")}";
                                            }
                                            break;
                                        case 2:
                                            if (DateTime_1 != null && DateTime_1.HasValue)
                                            {
                                                modelList.list_end_time = $"{DateTime_1.Value.AddHours(2).ToString("yyyy-MM-dd HH:mm")}";
                                            }
                                            break;
                                        case 3:
                                            if (DateTime_1 != null && DateTime_1.HasValue)
                                            {
                                                modelList.list_end_time = $"{DateTime_1.Value.AddHours(3).ToString("yyyy-MM-dd HH:mm")}";
                                            }
                                            break;
                                        case 4:
                                            if (EndDateTime != null && EndDateTime.HasValue
                                            && EndTimeValue != null && EndTimeValue.HasValue)
                                            {
                                                DateTime timeS = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day,
                                                                    EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                                                modelList.list_end_time = $"{timeS.ToString("yyyy-MM-dd HH:mm")}";
                                                //判断是否是全天
                                                if (DateTime_1.Value.Year == timeS.Year
                                                    && DateTime_1.Value.Month == timeS.Month
                                                    && DateTime_1.Value.Day == timeS.Day
                                                    && DateTime_1.Value.Hour == 0
                                                    && DateTime_1.Value.Minute == 0
                                                    && timeS.Hour == 23 && timeS.Minute == 59)
                                                {
                                                    modelList.list_all_day = "1";
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                        case 2:                                                                     //自定义天
                            // Countdown items store the target date plus an all-day range on that
                            // day; target_date is the field InitPageData tests first when the item
                            // is reopened.
                            if (TargetDateTime != null && TargetDateTime.HasValue)
                            {
                                modelList.list_all_day = "1";
                                modelList.target_date = TargetDateTime.Value.ToString("yyyy-MM-dd");
                                modelList.list_begin_time = $"{TargetDateTime.Value.ToString("yyyy-MM-dd")} 00:00";
                                modelList.list_end_time = $"{TargetDateTime.Value.ToString("yyyy-MM-dd")} 23:59";
                                DateTime_1 = new DateTime(TargetDateTime.Value.Year, TargetDateTime.Value.Month, TargetDateTime.Value.Day, 0, 0, 0);
                            }
                            break;
                    }
                    // A collapsed combo means a custom reminder; its date and time are written
                    // separately from RemindDateTime and RemindTimeValue.
                    if (ComboAlert.Visibility == Visibility.Collapsed)
                    {
                        if (RemindDateTime != null && RemindDateTime.HasValue)
                        {
                            modelList.remind_date = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        }
                        if (RemindTimeValue != null && RemindTimeValue.HasValue)
                        {
                            modelList.remind_time = RemindTimeValue.Value.ToString("HH:mm");
                        }
                    }
                    else
                    {
                        // Presets count back from the anchor: with a start at 10:00, index 1 gives
                        // 09:55, 3 gives 09:30, 4 gives 09:00 and 5 the previous day at 10:00. For
                        // an all-day item the anchor is midnight, so index 2 gives the previous
                        // day at 23:45. Index 0 stores empty strings.
                        switch (ComboAlert.SelectedIndex)
                        {
                            case 0:
                                modelList.remind_date = string.Empty;
                                modelList.remind_time = string.Empty;
                                break;
                            case 1:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddMinutes(-5).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddMinutes(-5).ToString("HH:mm");
                                }
                                break;
                            case 2:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddMinutes(-15).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddMinutes(-15).ToString("HH:mm");
                                }
                                break;
                            case 3:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddMinutes(-30).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddMinutes(-30).ToString("HH:mm");
                                }
                                break;
                            case 4:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddHours(-1).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddHours(-1).ToString("HH:mm");
                                }
                                break;
                            case 5:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddDays(-1).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddDays(-1).ToString("HH:mm");
                                }
                                break;
                            case 6:
                                //自定义
                                if (RemindDateTime != null && RemindDateTime.HasValue)
                                {
                                    modelList.remind_date = RemindDateTime.Value.ToString("yyyy-MM-dd");
                                }
                                if (RemindTimeValue != null && RemindTimeValue.HasValue)
                                {
                                    modelList.remind_time = RemindTimeValue.Value.ToString("HH:mm");
                                }
                                break;
                        }
                    }
                    // Creation and modification times are set to the same instant.
                    modelList.modify_timeEx = modelList.create_timeEx = CMethod.GetDateTimeNow();
                    //生成唯一ID
                    modelList.list_id = CMethod.GetTimestampNewGuid(CString.Todo_Prefix);
                    modelList.state = 0;
                    CState.appData.appListData.CreateList(modelList);
                    //通知更新插件数据
                    CState.windowControl.RefreshPluginListData();
                    //通知更新日历待办
                    CState.windowControl.UpdateWinCalendarTodoList();
                    CState.windowControl.UpdateWinCalenderFilter();
                    CState.windowControl.RefreshPluginScheduleData();
                    // A job is added only when both reminder strings are non-empty; the "none"
                    // option leaves them empty.
                    if (string.IsNullOrEmpty(modelList.remind_date) == false && string.IsNullOrEmpty(modelList.remind_time) == false)
                    {
                        SchedulerCenter.Instance.AddScheduleJob(modelList);
                    }
                }
                else
                {
                    // isRefresh marks any saved change; isSchedule marks a changed reminder, which
                    // is the only case that re-adds the job.
                    bool isRefresh = false;
                    bool isSchedule = false;                                                                        //是否需要更新提醒作业
                    //判断标签是否有变
                    if (modelList.tag_list.Count == tags.Count)
                    {
                        // Tag comparison ignores order: old [a, b] against new [b, a] counts as
                        // unchanged, while a different count or any old tag missing from the new
                        // list replaces the whole list.
                        for (int i = 0; i < modelList.tag_list.Count; i++)
                        {
                            if (tags.Contains(modelList.tag_list[i]) == false)
                            {
                                modelList.tag_list = tags;
                                isRefresh = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        modelList.tag_list = tags;
                        isRefresh = true;
                    }
                    // If the item's id is missing from dicModelListAll the method returns here,
                    // after the tag assignment above but before any other field is written.
                    if (CState.appData.dicModelListAll.ContainsKey(modelList.list_id) == false)
                        return;
                    // modelListEx holds the stored values obtained through
                    // StringUtil.DeepCopyJson; every change test below compares against it, while
                    // new values are written to modelList.
                    ModelList modelListEx = StringUtil.DeepCopyJson(CState.appData.dicModelListAll[modelList.list_id]);
                    if (modelListEx.content != TbContent.Text.Trim())
                    {
                        isRefresh = true;
                        modelList.content = TbContent.Text.Trim();
                    }
                    if (modelListEx.describe != DescribeText.Text.Trim())
                    {
                        isRefresh = true;
                        modelList.describe = DescribeText.Text.Trim();
                    }
                    if (modelListEx.position != LocationText.Text.Trim())
                    {
                        isRefresh = true;
                        modelList.position = LocationText.Text.Trim();
                    }
                    DateTime? DateTime_1 = null;
                    switch (RepeatTabIndex)
                    {
                        // Unlike the create path, editing clears target, begin and end strings for
                        // anytime items, so old dates do not remain on an item moved to anytime.
                        case 0:                                                                     //随时
                            DateTime_1 = CMethod.GetDateTimeNow();
                            modelList.list_all_day = "0";
                            modelList.target_date = string.Empty;
                            modelList.list_begin_time = string.Empty;
                            modelList.list_end_time = string.Empty;
                            break;
                        case 1:                                                                     //自定义
                            if (AllDayChk.IsChecked == true)
                            {
                                modelList.list_all_day = "1";
                                // target_date is cleared on the custom tab, so an item moved off
                                // the countdown tab reopens on the custom tab.
                                modelList.target_date = string.Empty;
                                if (StartDateTime != null && StartDateTime.HasValue)
                                {
                                    DateTime timeS = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, 0, 0, 0);
                                    DateTime_1 = timeS;
                                    modelList.list_begin_time = $"{StartDateTime.Value.ToString("yyyy-MM-dd")} 00:00";
                                }
                                if (EndDateTime != null && EndDateTime.HasValue)
                                {
                                    modelList.list_end_time = $"{EndDateTime.Value.ToString("yyyy-MM-dd")} 23:59";
                                }
                            }
                            else
                            {
                                modelList.list_all_day = "0";
                                modelList.target_date = string.Empty;
                                if (StartDateTime != null && StartDateTime.HasValue
                                    && StartTimeValue != null && StartTimeValue.HasValue)
                                {
                                    DateTime timeS = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,
                                                                    StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                                    DateTime_1 = timeS;
                                    modelList.list_begin_time = $"{DateTime_1.Value.ToString("yyyy-MM-dd HH:mm")}";
                                }
                                if (ComboEnd.Visibility == Visibility.Collapsed)
                                {
                                    if (EndDateTime != null && EndDateTime.HasValue
                                        && EndTimeValue != null && EndTimeValue.HasValue)
                                    {
                                        DateTime timeS = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day,
                                                        EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                                        modelList.list_end_time = $"{timeS.ToString("yyyy-MM-dd HH:mm")}";
                                        //判断是否是全天
                                        if (DateTime_1.Value.Year == timeS.Year
                                            && DateTime_1.Value.Month == timeS.Month
                                            && DateTime_1.Value.Day == timeS.Day
                                            && DateTime_1.Value.Hour == 0
                                            && DateTime_1.Value.Minute == 0
                                            && timeS.Hour == 23 && timeS.Minute == 59)
                                        {
                                            modelList.list_all_day = "1";
                                        }
                                    }
                                }
                                else
                                {
                                    switch (ComboEnd.SelectedIndex)
                                    {
                                        case 0:
                                            if (DateTime_1 != null && DateTime_1.HasValue)
                                            {
                                                modelList.list_end_time = $"{DateTime_1.Value.AddMinutes(15).ToString("yyyy-MM-dd HH:mm")}";
                                            }
                                            break;
                                        case 1:
                                            if (DateTime_1 != null && DateTime_1.HasValue)
                                            {
                                                modelList.list_end_time = $"{DateTime_1.Value.AddHours(1).ToString("yyyy-MM-dd HH:mm")}";
                                            }
                                            break;
                                        case 2:
                                            if (DateTime_1 != null && DateTime_1.HasValue)
                                            {
                                                modelList.list_end_time = $"{DateTime_1.Value.AddHours(2).ToString("yyyy-MM-dd HH:mm")}";
                                            }
                                            break;
                                        case 3:
                                            if (DateTime_1 != null && DateTime_1.HasValue)
                                            {
                                                modelList.list_end_time = $"{DateTime_1.Value.AddHours(3).ToString("yyyy-MM-dd HH:mm")}";
                                            }
                                            break;
                                        case 4:
                                            if (EndDateTime != null && EndDateTime.HasValue
                                            && EndTimeValue != null && EndTimeValue.HasValue)
                                            {
                                                DateTime timeS = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day,
                                                                    EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                                                modelList.list_end_time = $"{timeS.ToString("yyyy-MM-dd HH:mm")}";
                                                //判断是否是全天
                                                if (DateTime_1.Value.Year == timeS.Year
                                                    && DateTime_1.Value.Month == timeS.Month
                                                    && DateTime_1.Value.Day == timeS.Day
                                                    && DateTime_1.Value.Hour == 0
                                                    && DateTime_1.Value.Minute == 0
                                                    && timeS.Hour == 23 && timeS.Minute == 59)
                                                {
                                                    modelList.list_all_day = "1";
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                        case 2:                                                                     //自定义天
                            if (TargetDateTime != null && TargetDateTime.HasValue)
                            {
                                modelList.list_all_day = "1";
                                modelList.target_date = TargetDateTime.Value.ToString("yyyy-MM-dd");
                                modelList.list_begin_time = $"{TargetDateTime.Value.ToString("yyyy-MM-dd")} 00:00";
                                modelList.list_end_time = $"{TargetDateTime.Value.ToString("yyyy-MM-dd")} 23:59";
                                DateTime_1 = new DateTime(TargetDateTime.Value.Year, TargetDateTime.Value.Month, TargetDateTime.Value.Day, 0, 0, 0);
                            }
                            break;
                    }

                    // The date fields are compared after being rewritten above; any difference
                    // marks the item as changed.
                    if (modelListEx.list_all_day != modelList.list_all_day)
                    {
                        isRefresh = true;
                    }
                    if (modelListEx.target_date != modelList.target_date)
                    {
                        isRefresh = true;
                    }
                    if (modelListEx.list_begin_time != modelList.list_begin_time)
                    {
                        isRefresh = true;
                    }
                    if (modelListEx.list_end_time != modelList.list_end_time)
                    {
                        isRefresh = true;
                    }
                    //设置提醒时间
                    if (ComboAlert.Visibility == Visibility.Collapsed)
                    {
                        // Reminder strings are built exactly as in the create path: custom values
                        // when the combo is collapsed, otherwise offsets from the anchor.
                        if (RemindDateTime != null && RemindDateTime.HasValue)
                        {
                            modelList.remind_date = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        }
                        if (RemindTimeValue != null && RemindTimeValue.HasValue)
                        {
                            modelList.remind_time = RemindTimeValue.Value.ToString("HH:mm");
                        }
                    }
                    else
                    {
                        switch (ComboAlert.SelectedIndex)
                        {
                            case 0:
                                modelList.remind_date = string.Empty;
                                modelList.remind_time = string.Empty;
                                break;
                            case 1:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddMinutes(-5).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddMinutes(-5).ToString("HH:mm");
                                }
                                break;
                            case 2:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddMinutes(-15).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddMinutes(-15).ToString("HH:mm");
                                }
                                break;
                            case 3:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddMinutes(-30).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddMinutes(-30).ToString("HH:mm");
                                }
                                break;
                            case 4:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddHours(-1).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddHours(-1).ToString("HH:mm");
                                }
                                break;
                            case 5:
                                if (DateTime_1 != null && DateTime_1.HasValue)
                                {
                                    modelList.remind_date = DateTime_1.Value.AddDays(-1).ToString("yyyy-MM-dd");
                                    modelList.remind_time = DateTime_1.Value.AddDays(-1).ToString("HH:mm");
                                }
                                break;
                            case 6:
                                //自定义
                                if (RemindDateTime != null && RemindDateTime.HasValue)
                                {
                                    modelList.remind_date = RemindDateTime.Value.ToString("yyyy-MM-dd");
                                }
                                if (RemindTimeValue != null && RemindTimeValue.HasValue)
                                {
                                    modelList.remind_time = RemindTimeValue.Value.ToString("HH:mm");
                                }
                                break;
                        }
                    }
                    // A changed reminder date or time marks both a refresh and a new scheduling.
                    if (modelListEx.remind_date != modelList.remind_date)
                    {
                        isRefresh = true;
                        isSchedule = true;
                    }
                    if (modelListEx.remind_time != modelList.remind_time)
                    {
                        isRefresh = true;
                        isSchedule = true;
                    }
                    // Nothing is written and no view is refreshed when none of the compared fields
                    // changed.
                    if (isRefresh == true)
                    {
                        CState.appData.appListData.ModifyList(modelList);
                        //通知更新插件数据
                        CState.windowControl.RefreshPluginListData();
                        //通知更新日历待办
                        CState.windowControl.UpdateWinCalendarTodoList();
                        CState.windowControl.UpdateWinCalenderFilter();
                        CState.windowControl.RefreshPluginScheduleData();
                        // A reminder cleared to empty strings sets isSchedule but adds no job
                        // here.
                        if (isSchedule == true && string.IsNullOrEmpty(modelList.remind_date) == false && string.IsNullOrEmpty(modelList.remind_time) == false)
                        {
                            SchedulerCenter.Instance.AddScheduleJob(modelList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("Todo Data Save", ex);
            }
        }
        #endregion
    }
}
