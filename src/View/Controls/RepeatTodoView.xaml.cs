/*
 * Code-behind for a WPF form that creates or edits a repeating plan. It fills its controls from a
 * stored plan, from a conversation model or with defaults, and on commit writes the name, tags, a
 * JSON condition, a plan type and a recurrence rule back to the plan. Three tabs decide whether
 * the plan has no date, a start/end span or a single target date. Dates, times and reminders live
 * in nullable fields that popup pickers update through callbacks, and several handlers recompute
 * end and reminder defaults from them. Preset repeats become a rule string in selectFreq, while
 * the custom entry keeps the rule dialog's pattern in cutomPattern and customFreq.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Ical.Net.DataTypes;
using Newtonsoft.Json;
using Panuon.WPF.UI;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Controls
{
    public partial class RepeatTodoView : Base.BaseControl
    {
        /// <summary>
        /// Plan being edited. It is a new instance with plan_type 1 when no id is given or when it
        /// is built from a conversation; otherwise it is the entry looked up in the app's plan
        /// collection. Commit writes every field back into it before the plan is created or
        /// modified.
        /// </summary>
        private ModelPlan modelPlan;
        /// <summary>
        /// One toggle per tag in the app's tag collection, in that collection's enumeration order,
        /// rebuilt by InitTag. Each toggle's Tag holds the tag id, and commit turns the checked
        /// toggles back into tag_list.
        /// </summary>
        private uBorderTextBlock[] uArrayTag;
        /// <summary>
        /// Set to true only while LocationText is assigned from stored or conversation data, and
        /// reset right after the assignment.
        /// </summary>
        private bool ignoreTextChanged = false;
        /// <summary>
        /// While true, ComboRepeat_SelectionChanged returns at once. It is set around the
        /// programmatic selection of the custom entry, so loading a saved custom rule does not open
        /// the rule dialog.
        /// </summary>
        private bool ignoreSelectionChanged = false; // 添加标志位
        /// <summary>
        /// True when the dropdown opened with the custom entry already selected. WPF raises no
        /// SelectionChanged when the same item is picked again, so Popup_Closed uses this flag to
        /// re-run the selection handler and reopen the rule dialog. The handler sets it back to
        /// false in both of its branches.
        /// </summary>
        private bool isComboRepeatOpen=false;
        /// <summary>
        /// Popup date picker shared by the target, start, end and reminder date fields. Its Closed
        /// handler sets this field back to null, so a non-null value means a picker was created and
        /// has not closed yet.
        /// </summary>
        private WinCalendarSelect winCalendarSelect;
        /// <summary>
        /// Popup time picker shared by the start, end and reminder time fields. Like the date
        /// picker, it is reset to null when it closes.
        /// </summary>
        private WinTimeSelect winTimeSelect;
        /// <summary>
        /// Custom recurrence dialog opened from the custom repeat entry; reset to null when it
        /// closes.
        /// </summary>
        private WinRepeatRule winRepeatRule;

        /// <summary>
        /// Summary of the plan, taken with GetImportInfo when an existing plan is loaded. Commit
        /// compares a fresh summary against it and calls ModifyPlan only when the two differ. It
        /// stays empty for new plans, which are always created.
        /// </summary>
        private string repeatInfoBak = string.Empty;
        /// <summary>
        /// Repeat combo index last set by code or last handled by ComboRepeat_SelectionChanged.
        /// DropDownOpened checks it together with SelectedIndex, so only a custom entry that was
        /// already handled arms the reopen logic.
        /// </summary>
        private int comboRepeatIndex = -1;
        /// <summary>
        /// Chosen tab: 0 has no date, 1 has a start and an end, 2 has one target date.
        /// InitRepeatPattern, VerityPageInput, GetPlanCondition and GdAlertDelete read it to decide
        /// which date fields count. It is -1 until a data initializer sets it.
        /// </summary>
        private int RepeatTabIndex = -1;
        /// <summary>
        /// Top margin of 10 applied to the reminder panel whenever a tab or the default layout is
        /// set.
        /// </summary>
        private Thickness alertThickness = new Thickness(0, 10, 0, 0);

        /// <summary>
        /// Target date for tab 2; only its year, month and day are read.
        /// </summary>
        private DateTime? TargetDateTime = null;
        /// <summary>
        /// Start date for tab 1. Code that needs a full start combines its year, month and day with
        /// the hour and minute of StartTimeValue, with seconds set to 0.
        /// </summary>
        private DateTime? StartDateTime = null;
        /// <summary>
        /// Start time of day. Only Hour and Minute are read, so its date part may be anything, such
        /// as the date GetStartTime computes or a picker value. It is null while the all-day box is
        /// checked.
        /// </summary>
        private DateTime? StartTimeValue = null;
        /// <summary>
        /// End date for tab 1. It is combined with EndTimeValue in the same way as the start
        /// fields.
        /// </summary>
        private DateTime? EndDateTime = null;
        /// <summary>
        /// End time of day. Only Hour and Minute are read, and it is null when the end is all-day.
        /// </summary>
        private DateTime? EndTimeValue = null;
        /// <summary>
        /// Date of an explicit reminder. It is used whenever the reminder combo is hidden or set to
        /// custom.
        /// </summary>
        private DateTime? RemindDateTime = null;
        /// <summary>
        /// Time of an explicit reminder. Defaults built in this class carry a fixed date part,
        /// because only Hour and Minute are read, both at commit and in the HH:mm text.
        /// </summary>
        private DateTime? RemindTimeValue = null;
        /// <summary>
        /// Pattern of the custom rule. It is set by the rule dialog, or by matching a saved rule
        /// that fits no preset, and it is null whenever a preset is chosen. GetCustomRule renders
        /// it, and commit derives plan_type from its frequency.
        /// </summary>
        private RecurrencePattern cutomPattern = null;
        /// <summary>
        /// String form of the custom rule, saved as plan_rule when the custom entry is chosen.
        /// VerityPageInput rejects the custom entry while this is empty.
        /// </summary>
        private string customFreq = string.Empty;
        /// <summary>
        /// Rule string built by InitRepeatPattern for preset indexes 0 to 5. It is saved as
        /// plan_rule when one of those presets is chosen and cleared when the custom entry takes
        /// over.
        /// </summary>
        private string selectFreq = string.Empty;
        /// <summary>
        /// Opens the form for the plan with this id, or for a new plan when the id is null or
        /// empty. Layout runs first, giving RepeatTab its tab keys before the data code calls
        /// DefaultCheck on it.
        /// </summary>
        public RepeatTodoView(string planId)
        {
            InitializeComponent();
            InitPageLayout();
            InitData(planId);
        }
        /// <summary>
        /// Opens a new plan prefilled from a conversation model. Its content becomes the name, and
        /// its position, times, reminder and freq fill the other fields.
        /// </summary>
        public RepeatTodoView(ModelConversation model)
        {
            InitializeComponent();
            InitPageLayout();
            InitDataByConversation(model);
        }
        /// <summary>
        /// Sets localized texts, watermarks and icon brushes for every field, and gives RepeatTab
        /// its three tab resource keys. Section labels are tied to resource keys through
        /// SetDynamicResourceKey, while the other texts are read once with GetResource.
        /// </summary>
        public void InitPageLayout()
        {
            TbRepeatTodo.Text = ResourceUtils.GetResource("RepeatTodo");
            CommitGrid.Background = GlobalGdiResources.GetBrush("NConfirm");
            ReturnGrid.Background = GlobalGdiResources.GetBrush("NClose_Setting");
            TextBoxHelper.SetWatermark(TxtRepeatName, ResourceUtils.GetResource("RepeatNameWatermark"));
            TbViewRecommendTag.Text = ResourceUtils.GetResource("ChooseRecommendTagText");
            DescribeIcon.Background = GlobalGdiResources.GetBrush("describe");
            TextBoxHelper.SetWatermark(DescribeText, ResourceUtils.GetResource("DescribeWatermark"));
            LocationIcon.Background = GlobalGdiResources.GetBrush("location");
            TextBoxHelper.SetWatermark(LocationText, ResourceUtils.GetResource("LocationWatermark"));
            
            RepeatTab.InitData("RepeatTodoTab", "RepeatProgrammeTab", "RepeatCountdownDayTab");
            ResourceUtils.SetDynamicResourceKey(TbTargetText, TextBlock.TextProperty, "DateText");
            TbTargetDate.GdIcon.Background = GlobalGdiResources.GetBrush("icon_calendar");

            ResourceUtils.SetDynamicResourceKey(TbStartText, TextBlock.TextProperty, "StartText");
            TbStartDate.GdIcon.Background = GlobalGdiResources.GetBrush("icon_calendar");
            TxtStartTime.GdIcon.Background = GlobalGdiResources.GetBrush("time");
            AllDayChk.Text = ResourceUtils.GetResource("AllDayText");

            ResourceUtils.SetDynamicResourceKey(TbEndText, TextBlock.TextProperty, "EndText");
            TbEndDate.GdIcon.Background = GlobalGdiResources.GetBrush("icon_calendar");
            TxtEndTime.GdIcon.Background = GlobalGdiResources.GetBrush("time");

            ResourceUtils.SetDynamicResourceKey(TbAlertText, TextBlock.TextProperty, "RemindText");
            TbRemindMeDate.GdIcon.Background = GlobalGdiResources.GetBrush("icon_calendar");
            TxtRemindMeTime.GdIcon.Background = GlobalGdiResources.GetBrush("time");
            GdAlertDelete.Background = GlobalGdiResources.GetBrush("Ndel2");

            ResourceUtils.SetDynamicResourceKey(TbRepeatText, TextBlock.TextProperty, "RepeatText");

        }

        /// <summary>
        /// Teardown when the control unloads. Bindings are cleared first, then brushes and
        /// references are dropped, and the handler detaches itself so a later unload does not run
        /// it again.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            BindingOperations.ClearAllBindings(this);

            // 调用资源清理逻辑
            ReleaseResources();
            // 取消订阅
            this.Unloaded -= Window_Unloaded;

            // 告诉垃圾回收器不要再调用这个对象的 Finalize 方法
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Drops icon brushes, child control references, the plan, the tag array and the popup
        /// window fields. After it runs, named control fields such as RepeatTab and TbStartDate are
        /// null, so no handler that touches them may run afterwards.
        /// </summary>
        private void ReleaseResources()
        {
            CommitGrid.Background = null;
            ReturnGrid.Background = null;


            ReturnGrid.Background = null;
            LocationIcon.Background = null;
            LocationIcon.Background = null;

            TbStartDate.GdIcon.Background = null;
            TxtStartTime.GdIcon.Background = null;
            TbEndDate.GdIcon.Background = null;
            TxtEndTime.GdIcon.Background = null;
            TbRemindMeDate.GdIcon.Background = null;
            TxtRemindMeTime.GdIcon.Background = null;
            GdAlertDelete.Background = null;


            // Clearing these fields only removes this class's references; the controls themselves
            // stay in the visual tree.
            RepeatTab = null;
            TbTargetDate = null;
            TbStartDate = null;
            TxtStartTime = null;
            AllDayChk = null;
            TbEndDate = null;
            TxtEndTime = null;
            TbRemindMeDate = null;
            TxtRemindMeTime = null;

            //清理数据
            modelPlan = null;
            uArrayTag = null;

            winCalendarSelect = null;
            winTimeSelect = null;
            winRepeatRule = null;  
        }

        /// <summary>
        /// Clicking the control's background moves keyboard focus to TbFocusBox, taking it away
        /// from whichever text box had it.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TbFocusBox.Focus(); // 使用 TextBox 控件的 Focus() 方法
            // Focus is requested again at Background priority, so the request repeats after the
            // current mouse event has been processed.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                Keyboard.Focus(TbFocusBox); //重聚焦
            }));
        }
        /// <summary>
        /// Sets up the form for a new plan or loads an existing one. A new plan gets tab 0, a
        /// reminder combo showing only the no-reminder and custom entries, and the daily preset.
        /// </summary>
        private void InitData(string planId)
        {
            if (string.IsNullOrEmpty(planId))
            {
                // A fresh plan starts as type 1, the same type commit assigns to the daily preset.
                modelPlan = new ModelPlan() { plan_type = 1 };
                TxtRepeatName.Text = string.Empty;
                InitTag();
                DescribeText.Text = string.Empty;
                LocationText.Text = string.Empty;
                RepeatTabIndex = 0;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                SpAlert.Margin = alertThickness; // 设置属性值
                // True hides the relative reminder entries 1 to 5, leaving only no reminder and
                // custom selectable.
                InitAlertComboBox(true);
                GdAlertDelete.Visibility = Visibility.Collapsed;
                SpAlert.Visibility = Visibility.Visible;

                // The combo selects index 0, then selectFreq and the summary text are built for
                // that index. InitRepeatPattern has to run before commit can save a preset rule.
                InitRepeatComboBox();
                InitRepeatPattern(ComboRepeat.SelectedIndex);
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                SpRepeat.Visibility = Visibility.Visible;
                // Focus goes to the name box at once and again once the dispatcher reaches
                // Background priority.
                TxtRepeatName.Focus();
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    Keyboard.Focus(TxtRepeatName); //重聚焦
                }));
            }
            else
            {
                // Existing plans come from the shared plan collection keyed by id. InitPageData
                // then restores the conditions and the repeat rule from the plan's JSON and rule
                // string.
                modelPlan = CState.appData.listBingObsPlan[planId];
                TxtRepeatName.Text = modelPlan.plan_name;
                InitTag();
                InitPageData();
                // Snapshot that commit uses to skip ModifyPlan when nothing in the summary
                // changed.
                repeatInfoBak = modelPlan.GetImportInfo();
            }
        }
       
        /// <summary>
        /// Fills a new plan from a conversation. The tab depends on which fields parse: a target
        /// date gives tab 2, both begin and end times give tab 1, and anything else gives tab 0. A
        /// parsed remind_time becomes an explicit reminder; otherwise the reminder combo is
        /// rebuilt. Last, freq is matched against the repeat presets.
        /// </summary>
        public void InitDataByConversation(ModelConversation model)
        {
            modelPlan = new ModelPlan() { plan_type = 1 };
            TxtRepeatName.Text = model.content;
            InitTag();

            DescribeText.Text =string.Empty;
            ignoreTextChanged = true;
            LocationText.Text = model.position;
            ignoreTextChanged = false;

            // isDefault becomes true only for tab 0 and makes InitAlertComboBox hide the relative
            // reminder entries. isTodo becomes true only for tab 2 and makes InitRepeatComboBox
            // hide presets 0 to 3.
            bool isDefault = false;
            bool isTodo = false;

            //时间
            if (!string.IsNullOrEmpty(model.target_date) && DateTime.TryParse(model.target_date, out var targetDate))
            {
                RepeatTabIndex = 2;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                TargetDateTime = targetDate;
                TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                SpTargetDate.Visibility = Visibility.Visible;
                isDefault = false;
                isTodo = true;
            }
            else if (!string.IsNullOrEmpty(model.list_begin_time) && DateTime.TryParse(model.list_begin_time, out var startDate) && !string.IsNullOrEmpty(model.list_end_time) && DateTime.TryParse(model.list_end_time, out var endDate))
            {
                // Tab 1 needs both ends to parse; if either is missing or malformed, the model
                // falls through to tab 0.
                RepeatTabIndex = 1;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                isDefault = false;
                // A span that starts at 00:00:00 and ends at 23:59:59 counts as all-day, so only
                // dates are shown; a span from 09:00 to 10:30 instead keeps both times. The two
                // dates need not be the same day.
                if (startDate.Hour == 0 && startDate.Minute == 0 && startDate.Second == 0 && endDate.Hour == 23 && endDate.Minute == 59 && endDate.Second == 59)
                {
                    AllDayChk.IsChecked = true;
                    AllDayChk.Visibility = Visibility.Visible;
                    StartDateTime = startDate;
                    StartTimeValue = null;
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                    // Width 208 lets the date box take the place of the collapsed time box; the
                    // timed layout uses 120.
                    TbStartDate.Width = 208;
                    TxtStartTime.TbText.Text = string.Empty;
                    TxtStartTime.Visibility = Visibility.Collapsed;
                    EndDateTime = endDate;
                    EndTimeValue = null;
                    TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                    TbEndDate.Width = 208;
                    TxtEndTime.TbText.Text = string.Empty;
                    TbEndDate.Visibility = Visibility.Visible;
                    // A hidden ComboEnd means an explicit end date. VerityPageInput and
                    // GetPlanCondition treat a collapsed combo the same way as the custom end
                    // entry.
                    ComboEnd.Visibility = Visibility.Collapsed;
                    TxtEndTime.Visibility = Visibility.Collapsed;
                }
                else
                {
                    AllDayChk.IsChecked = false;
                    AllDayChk.Visibility = Visibility.Visible;
                    StartDateTime = startDate;
                    StartTimeValue = startDate;
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                    TxtStartTime.TbText.Text = StartTimeValue.Value.ToString("HH:mm");
                    EndDateTime = endDate;
                    EndTimeValue = endDate;
                    TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                    TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                    // Index 4 is the custom end entry, which matches the explicit end date and
                    // time being shown with the duration combo hidden.
                    ComboEnd.SelectedIndex = 4;
                    ComboEnd.Visibility = Visibility.Collapsed;
                    TbEndDate.Visibility = Visibility.Visible;
                    TxtEndTime.Visibility = Visibility.Visible;
                }
                SpStartEnd.Visibility = Visibility.Visible;
            }
            else
            {
                RepeatTabIndex = 0;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                // The no-date tab keeps the default reminder margin and later gets the reduced
                // reminder combo.
                SpAlert.Margin = alertThickness; // 设置属性值
                isDefault = true;
            }

            // One parsed value fills both reminder fields. The combo is hidden because
            // GetPlanCondition reads the explicit fields whenever ComboAlert is collapsed.
            if (!string.IsNullOrEmpty(model.remind_time) && DateTime.TryParse(model.remind_time, out var remindTime))
            {
                ComboAlert.Visibility = Visibility.Collapsed;
                RemindDateTime = remindTime;
                RemindTimeValue = remindTime;
                TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
                TbRemindMeDate.Visibility = Visibility.Visible;
                TxtRemindMeTime.Visibility = Visibility.Visible;

                GdAlertDelete.Visibility = Visibility.Visible;
                SpAlert.Visibility = Visibility.Visible;

            }
            else
            {
                RemindDateTime = null;
                RemindTimeValue = null;
                // With no reminder time, the combo is rebuilt at index 0, and the relative entries
                // are hidden only for tab 0.
                InitAlertComboBox(isDefault);
                ComboAlert.Visibility = Visibility.Visible;
                SpAlert.Visibility = Visibility.Visible;
            }
          
            // The repeat combo is built first, so parseConversationRule can then move the
            // selection to the matching preset or to custom. With a target date, the combo starts
            // at the monthly preset.
            InitRepeatComboBox(isTodo);
            parseConversationRule(model.freq);
            SpRepeat.Visibility = Visibility.Visible;
            // Same double focus request as for a new plan.
            TxtRepeatName.Focus();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                Keyboard.Focus(TxtRepeatName); //重聚焦
            }));
        }
        /// <summary>
        /// Maps a conversation rule string to a repeat combo entry. Presets are tested in combo
        /// order and the first match returns; any rule with Until set, or with by-lists the presets
        /// do not allow, ends as custom. Unlike InitRepeatRule, the yearly preset needs no plan
        /// type here, and no ChineseDate flag is added.
        /// </summary>
        private void parseConversationRule(string rule)
        {
            RecurrencePattern rulePattern = new RecurrencePattern(rule);
            // Index 0: daily with interval 1 and no end, for example a rule of
            // FREQ=DAILY;INTERVAL=1.
            if (rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Daily && rulePattern.Until == null)
            {
                ComboRepeat.SelectedIndex = 0;
                customFreq = string.Empty;
                cutomPattern = null;
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                InitRepeatPattern(ComboRepeat.SelectedIndex);
                ComboRepeat.Visibility = Visibility.Visible;
                return;
            }
            // Index 1: weekly with interval 1, no end, and a ByDay list that passes
            // IsWorkDayRepeat, for example BYDAY=MO,TU,WE,TH,FR.
            if (rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Weekly && IsWorkDayRepeat(rulePattern) && rulePattern.Until == null)
            {
                ComboRepeat.SelectedIndex = 1;
                customFreq = string.Empty;
                cutomPattern = null;
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                InitRepeatPattern(ComboRepeat.SelectedIndex);
                ComboRepeat.Visibility = Visibility.Visible;
                return;
            }
            // Index 2: weekly with interval 1, no ByDay list and no end.
            if (rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Weekly)
            {
                if (rulePattern.ByDay == null || rulePattern.ByDay.Count == 0)
                {
                    if (rulePattern.Until == null)
                    {
                        ComboRepeat.SelectedIndex = 2;
                        customFreq = string.Empty;
                        cutomPattern = null;
                        InitTbRepeatContent(ComboRepeat.SelectedIndex);
                        InitRepeatPattern(ComboRepeat.SelectedIndex);
                        ComboRepeat.Visibility = Visibility.Visible;
                        return;
                    }
                }
            }
            // Index 3: the same weekly shape with an interval of 2.
            if (rulePattern.Interval == 2 && rulePattern.Frequency == Ical.Net.FrequencyType.Weekly)
            {
                if (rulePattern.ByDay == null || rulePattern.ByDay.Count == 0)
                {
                    if (rulePattern.Until == null)
                    {
                        ComboRepeat.SelectedIndex = 3;
                        customFreq = string.Empty;
                        cutomPattern = null;
                        InitTbRepeatContent(ComboRepeat.SelectedIndex);
                        InitRepeatPattern(ComboRepeat.SelectedIndex);
                        ComboRepeat.Visibility = Visibility.Visible;
                        return;
                    }
                }
            }
            // Index 4: monthly with interval 1, neither ByDay nor ByMonthDay, and no end.
            if (rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Monthly)
            {
                if (rulePattern.ByDay == null || rulePattern.ByDay.Count == 0)
                {
                    if (rulePattern.ByMonthDay == null || rulePattern.ByMonthDay.Count == 0)
                    {
                        if (rulePattern.Until == null)
                        {
                            ComboRepeat.SelectedIndex = 4;
                            customFreq = string.Empty;
                            cutomPattern = null;
                            InitTbRepeatContent(ComboRepeat.SelectedIndex);
                            InitRepeatPattern(ComboRepeat.SelectedIndex);
                            ComboRepeat.Visibility = Visibility.Visible;
                            return;
                        }
                    }
                }
            }
            // Index 5: yearly with interval 1, no ByMonth, ByDay or ByMonthDay, and no end.
            if ( rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Yearly)
            {
                if (rulePattern.ByMonth == null || rulePattern.ByMonth.Count == 0)
                {
                    if (rulePattern.ByDay == null || rulePattern.ByDay.Count == 0)
                    {
                        if (rulePattern.ByMonthDay == null || rulePattern.ByMonthDay.Count == 0)
                        {
                            if (rulePattern.Until == null)
                            {
                                ComboRepeat.SelectedIndex = 5;
                                customFreq = string.Empty;
                                cutomPattern = null;
                                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                                InitRepeatPattern(ComboRepeat.SelectedIndex);
                                ComboRepeat.Visibility = Visibility.Visible;
                                return;
                            }
                        }
                    }
                }
            }

            // Custom fallback. ignoreSelectionChanged keeps the selection change from opening the
            // rule dialog, and comboRepeatIndex is set to 6 so that reopening the dropdown on this
            // entry can bring the dialog up later. The whole rule string is kept in customFreq,
            // and its parsed pattern in cutomPattern, for the summary and for commit.
            ignoreSelectionChanged = true;
            ComboRepeat.SelectedIndex = 6;
            comboRepeatIndex = 6;
            selectFreq = string.Empty;
            customFreq = rule;
            cutomPattern = rulePattern;
            InitTbRepeatContentForCustom();
            ignoreSelectionChanged = false;
            ComboRepeat.Visibility = Visibility.Visible;

        }
        /// <summary>
        /// Restores the form from the plan's JSON condition. Unlike the conversation path, all-day
        /// comes from the stored list_all_day flag, a begin time alone selects tab 1, start and end
        /// are parsed independently, and the reminder time is stored as an HH:mm string. With no
        /// condition, the form is set up like a new plan.
        /// </summary>
        private void InitPageData()
        {
            bool isTodo = false;

            if (string.IsNullOrEmpty(modelPlan.plan_condition))
            {
                DescribeText.Text = string.Empty;
                LocationText.Text = string.Empty;
                RepeatTabIndex = 0;
                RepeatTab.DefaultCheck(RepeatTabIndex);
                SpAlert.Margin = alertThickness; // 设置属性值
                InitAlertComboBox(true);
                GdAlertDelete.Visibility = Visibility.Collapsed;
                SpAlert.Visibility = Visibility.Visible;

                InitRepeatComboBox();
                InitRepeatPattern(ComboRepeat.SelectedIndex);
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                SpRepeat.Visibility = Visibility.Visible;
            }
            else
            {
                // plan_condition is the JSON that GetPlanCondition wrote on an earlier commit.
                ModelPlanCondition planConditionModel = JsonConvert.DeserializeObject<ModelPlanCondition>(modelPlan.plan_condition);
                DescribeText.Text = planConditionModel.describe;
                ignoreTextChanged = true;
                LocationText.Text = planConditionModel.position;
                ignoreTextChanged = false;
                //时间
                bool isDefault = false;
                if (!string.IsNullOrEmpty(planConditionModel.target_date) && DateTime.TryParse(planConditionModel.target_date, out var targetDate))
                {
                    RepeatTabIndex = 2;
                    RepeatTab.DefaultCheck(RepeatTabIndex);
                    TargetDateTime = targetDate;
                    TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                    SpTargetDate.Visibility = Visibility.Visible;
                    isDefault = false;
                    isTodo = true;
                }
                else if (!string.IsNullOrEmpty(planConditionModel.list_begin_time))
                {
                    RepeatTabIndex = 1;
                    RepeatTab.DefaultCheck(RepeatTabIndex);
                    isDefault = false;
                    // "1" is the all-day marker that GetPlanCondition writes; any other value
                    // gives the timed layout.
                    if (planConditionModel.list_all_day == "1")
                    {
                        AllDayChk.IsChecked = true;
                        AllDayChk.Visibility = Visibility.Visible;
                        if (DateTime.TryParse(planConditionModel.list_begin_time, out var startDate))
                        {
                            StartDateTime = startDate;
                            StartTimeValue = null;
                            TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                            TbStartDate.Width = 208;
                            TxtStartTime.TbText.Text = string.Empty;
                            TxtStartTime.Visibility = Visibility.Collapsed;
                        }
                        if (DateTime.TryParse(planConditionModel.list_end_time, out var endDate))
                        {
                            EndDateTime = endDate;
                            EndTimeValue = null;
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                            TbEndDate.Width = 208;
                            TxtEndTime.TbText.Text = string.Empty;
                            TbEndDate.Visibility = Visibility.Visible;
                            ComboEnd.Visibility = Visibility.Collapsed;
                            TxtEndTime.Visibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        AllDayChk.IsChecked = false;
                        AllDayChk.Visibility = Visibility.Visible;
                        if (DateTime.TryParse(planConditionModel.list_begin_time, out var startDate))
                        {
                            StartDateTime = startDate;
                            StartTimeValue = startDate;
                            TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                            TxtStartTime.TbText.Text = StartTimeValue.Value.ToString("HH:mm");
                        }
                        if (DateTime.TryParse(planConditionModel.list_end_time, out var endDate))
                        {
                            EndDateTime = endDate;
                            EndTimeValue = endDate;
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                            TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                            // Same explicit-end layout as in the conversation path: index 4 is the
                            // custom end entry, and the duration combo is hidden.
                            ComboEnd.SelectedIndex = 4;
                            ComboEnd.Visibility = Visibility.Collapsed;
                            TbEndDate.Visibility = Visibility.Visible;
                            TxtEndTime.Visibility = Visibility.Visible;
                        }
                    }
                    SpStartEnd.Visibility = Visibility.Visible;
                }
                else
                {
                    RepeatTabIndex = 0;
                    RepeatTab.DefaultCheck(RepeatTabIndex);
                    SpAlert.Margin = alertThickness; // 设置属性值
                    isDefault = true;
                }
                // An explicit reminder needs a remind_date that parses. remind_time is optional
                // and may leave the time field empty.
                if (!string.IsNullOrEmpty(planConditionModel.remind_date) && DateTime.TryParse(planConditionModel.remind_date, out var remindTime))
                {
                    ComboAlert.Visibility = Visibility.Collapsed;
                    RemindDateTime = remindTime;
                    TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                    if (!string.IsNullOrEmpty(planConditionModel.remind_time))
                    {
                        // The stored HH:mm text is parsed as a TimeSpan and added to a fixed date.
                        // For example, 20:00 gives hour 20 and minute 0, which is all that later
                        // code reads.
                        RemindTimeValue = new DateTime(1970, 01, 01) + TimeSpan.Parse(planConditionModel.remind_time);
                        TxtRemindMeTime.TbText.Text = planConditionModel.remind_time;
                    }
                    TbRemindMeDate.Visibility = Visibility.Visible;
                    TxtRemindMeTime.Visibility = Visibility.Visible;

                    GdAlertDelete.Visibility = Visibility.Visible;
                    SpAlert.Visibility = Visibility.Visible;

                }
                else
                {
                    RemindDateTime = null;
                    RemindTimeValue = null;
                    InitAlertComboBox(isDefault);
                    ComboAlert.Visibility = Visibility.Visible;
                    SpAlert.Visibility = Visibility.Visible;
                }
            }
            // The rule is restored only when a condition exists; the empty-condition branch above
            // already built the default daily preset.
            if (!string.IsNullOrEmpty(modelPlan.plan_condition))
            {
                InitRepeatRule(isTodo);
            }
        }
        /// <summary>
        /// Matches the saved rule against the presets in the same order as the combo. Anything that
        /// fits none is shown as custom. Every preset branch requires Until to be null, so a
        /// rule with an end date always falls to custom.
        /// </summary>
        private void InitRepeatRule(bool IsTargeDate = false)
        {
            // The combo is rebuilt first. With a target date, presets 0 to 3 are hidden and
            // monthly is preselected, and the early returns below keep that selection.
            InitRepeatComboBox(IsTargeDate);
            SpRepeat.Visibility = Visibility.Visible;
            // With no stored rule, the preselected entry stays and only its summary text is
            // written.
            if (string.IsNullOrEmpty(modelPlan.plan_rule))
            {
                selectFreq = string.Empty;
                customFreq = string.Empty;
                cutomPattern = null;
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                return;
            }
            if (string.IsNullOrEmpty(modelPlan.plan_condition))
            {
                customFreq = string.Empty;
                selectFreq= string.Empty;
                cutomPattern = null;
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                return;
            }

            // Parses the stored rule string. The checks below follow parseConversationRule, in
            // combo order.
            RecurrencePattern rulePattern = new RecurrencePattern(modelPlan.plan_rule);
            if (rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Daily && rulePattern.Until == null)
            {
                ComboRepeat.SelectedIndex = 0;
                customFreq = string.Empty;
                cutomPattern = null;
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                InitRepeatPattern(ComboRepeat.SelectedIndex);
                ComboRepeat.Visibility = Visibility.Visible;
                return;
            }
            if (rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Weekly && IsWorkDayRepeat(rulePattern) && rulePattern.Until == null)
            {
                ComboRepeat.SelectedIndex = 1;
                customFreq = string.Empty;
                cutomPattern = null;
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                InitRepeatPattern(ComboRepeat.SelectedIndex);
                ComboRepeat.Visibility = Visibility.Visible;
                return;
            }
            if (rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Weekly)
            {
                if (rulePattern.ByDay == null || rulePattern.ByDay.Count == 0)
                {
                    if (rulePattern.Until == null)
                    {
                        ComboRepeat.SelectedIndex = 2;
                        customFreq = string.Empty;
                        cutomPattern = null;
                        InitTbRepeatContent(ComboRepeat.SelectedIndex);
                        InitRepeatPattern(ComboRepeat.SelectedIndex);
                        ComboRepeat.Visibility = Visibility.Visible;
                        return;
                    }
                }
            }
            if (rulePattern.Interval == 2 && rulePattern.Frequency == Ical.Net.FrequencyType.Weekly)
            {
                if (rulePattern.ByDay == null || rulePattern.ByDay.Count == 0)
                {
                    if (rulePattern.Until == null)
                    {
                        ComboRepeat.SelectedIndex = 3;
                        customFreq = string.Empty;
                        cutomPattern = null;
                        InitTbRepeatContent(ComboRepeat.SelectedIndex);
                        InitRepeatPattern(ComboRepeat.SelectedIndex);
                        ComboRepeat.Visibility = Visibility.Visible;
                        return;
                    }
                }
            }
            if (rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Monthly)
            {
                if (rulePattern.ByDay == null || rulePattern.ByDay.Count == 0)
                {
                    if (rulePattern.ByMonthDay == null || rulePattern.ByMonthDay.Count == 0)
                    {
                        if (rulePattern.Until == null)
                        {
                            ComboRepeat.SelectedIndex = 4;
                            customFreq = string.Empty;
                            cutomPattern = null;
                            InitTbRepeatContent(ComboRepeat.SelectedIndex);
                            InitRepeatPattern(ComboRepeat.SelectedIndex);
                            ComboRepeat.Visibility = Visibility.Visible;
                            return;
                        }
                    }
                }
            }
            // The yearly preset is restored only for plans saved as type 4, the type commit gives
            // to index 5. Other yearly rules, such as type 5, fall through to custom.
            if (modelPlan.plan_type==4 && rulePattern.Interval == 1 && rulePattern.Frequency == Ical.Net.FrequencyType.Yearly)
            {
                if (rulePattern.ByMonth == null || rulePattern.ByMonth.Count == 0)
                {
                    if (rulePattern.ByDay == null || rulePattern.ByDay.Count == 0)
                    {
                        if (rulePattern.ByMonthDay == null || rulePattern.ByMonthDay.Count == 0)
                        {
                            if (rulePattern.Until == null)
                            {
                                ComboRepeat.SelectedIndex = 5;
                                customFreq = string.Empty;
                                cutomPattern = null;
                                InitTbRepeatContent(ComboRepeat.SelectedIndex);
                                InitRepeatPattern(ComboRepeat.SelectedIndex);
                                ComboRepeat.Visibility = Visibility.Visible;
                                return;
                            }
                        }
                    }
                }
            }
            // Type 5 is what commit stores for a yearly custom rule that carries the ChineseDate
            // parameter. Setting the parameter on the parsed pattern makes GetCustomRule render
            // the lunar text and lets a later commit save type 5 again.
            if (modelPlan.plan_type == 5)
            {
                rulePattern.Parameters.Set("ChineseDate", "true");
            }
            // Same custom fallback as in parseConversationRule; the stored rule string is kept
            // unchanged in customFreq.
            ignoreSelectionChanged = true;
            ComboRepeat.SelectedIndex = 6;
            comboRepeatIndex = 6;
            selectFreq = string.Empty;
            customFreq = modelPlan.plan_rule;
            cutomPattern = rulePattern;
            InitTbRepeatContentForCustom();
            ignoreSelectionChanged = false;
            ComboRepeat.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 判断是否为工作日规则
        /// </summary>
        /// <param name="rulePattern"></param>
        /// <returns></returns>
        private bool IsWorkDayRepeat(RecurrencePattern rulePattern)
        {
            // Returns true only when ByDay holds five Monday-to-Friday entries and no weekend day.
            // MO,TU,WE,TH,FR counts 5 and returns true. Adding SA returns false as soon as SA is
            // reached. MO,TU,WE,TH counts 4 and returns false, and an empty or null list returns
            // false at once.
            if (rulePattern.ByDay == null || rulePattern.ByDay.Count == 0)
            {
                return false;
            }
            IList<WeekDay> weekDays= rulePattern.ByDay;
            int count = 0;
            foreach(var dayOfWeek in weekDays)
            {
                if (dayOfWeek.DayOfWeek == DayOfWeek.Monday)
                {
                    count++;
                }
                else if (dayOfWeek.DayOfWeek == DayOfWeek.Tuesday)
                {
                    count++;
                }
                else if (dayOfWeek.DayOfWeek == DayOfWeek.Wednesday)
                {
                    count++;
                }
                else if (dayOfWeek.DayOfWeek == DayOfWeek.Thursday)
                {
                    count++;
                }
                else if (dayOfWeek.DayOfWeek == DayOfWeek.Friday)
                {
                    count++;
                }
                else if (dayOfWeek.DayOfWeek == DayOfWeek.Saturday)
                {
                    return false;
                }
                else if (dayOfWeek.DayOfWeek == DayOfWeek.Sunday)
                {
                    return false;
                }
            }
            if (count == 5)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 初始化标签列表
        /// </summary>
        private void InitTag()
        {
            // Rebuilds the tag toggles from scratch, so a second call replaces the previous
            // children and array. A toggle starts checked when the plan's tag_list contains its
            // tag id; when tag_list is null, none start checked.
            SpRecommend.Children.Clear();
            uArrayTag = new uBorderTextBlock[CState.appData.listBingObsTag.Count];
            int i = 0;
            foreach (KeyValuePair<string, ModelTag> item in CState.appData.listBingObsTag)
            {
                ModelTag modelTag = item.Value;
                // Tag keeps the tag id; commit formats it back into a string with interpolation
                // when it builds tag_list.
                uArrayTag[i] = new uBorderTextBlock()
                {
                    Height = 20,
                    CornerRadius = new CornerRadius(10),
                    Padding = new Thickness(9, 3, 9, 3),
                    Text = modelTag.tag_name,
                    FontSize = 12,
                    BorderThickness = new Thickness(1),
                    IsChecked = modelPlan.tag_list != null && modelPlan.tag_list.Contains(modelTag.tag_id),
                    IsCanClick = true,
                    Margin = new Thickness(0, 0, 12, 12),
                    Cursor = Cursors.Hand,
                    Tag = modelTag.tag_id
                };
                SpRecommend.Children.Add(uArrayTag[i]);
                i++;
            }
        }
        private void InitEndComboBox()
        {           
            // SetEndDateTime and GetPlanCondition rely on this index order: 0 to 3 mean 15
            // minutes, 1 hour, 2 hours and 3 hours after the start, and 4 is the custom end with
            // an explicit date and time.
            List<string> items = new List<string>
            {
                ResourceUtils.GetResource("LastsFifteenMinuteText"),
                ResourceUtils.GetResource("LastsOneHourText"),
                ResourceUtils.GetResource("LastsTwoHourText"),
                ResourceUtils.GetResource("LastsThreeHourText"),
                ResourceUtils.GetResource("CustomText")
            };
            ComboEnd.ItemsSource = items;
            // One hour after the start is the default duration.
            ComboEnd.SelectedIndex = 1;
        }
        private void InitAlertComboBox(bool IsTodo = false)
        {
            // Items are rebuilt on each call. GetPlanCondition relies on this index order: 0 is no
            // reminder; 1 to 5 remind 5, 15 and 30 minutes, 1 hour and 1 day before the anchor; 6
            // is custom, with an explicit date and time.
            ComboAlert.Items.Clear();
            ComboBoxItem comboBoxItem0 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem0, ContentControl.ContentProperty, "NotRemindText");
            ComboAlert.Items.Add(comboBoxItem0);

            ComboBoxItem comboBoxItem1 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem1, ContentControl.ContentProperty, "FiveMinuteText");
            ComboAlert.Items.Add(comboBoxItem1);

            ComboBoxItem comboBoxItem2 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem2, ContentControl.ContentProperty, "FifteenMinuteText");
            ComboAlert.Items.Add(comboBoxItem2);

            ComboBoxItem comboBoxItem3 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem3, ContentControl.ContentProperty, "ThirtyMinuteText");
            ComboAlert.Items.Add(comboBoxItem3);

            ComboBoxItem comboBoxItem4 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem4, ContentControl.ContentProperty, "OneHourText");
            ComboAlert.Items.Add(comboBoxItem4);

            ComboBoxItem comboBoxItem5 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem5, ContentControl.ContentProperty, "OneDayText");
            ComboAlert.Items.Add(comboBoxItem5);

            ComboBoxItem comboBoxItem6 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem6, ContentControl.ContentProperty, "CustomText");
            ComboAlert.Items.Add(comboBoxItem6);

            // Hiding entries 1 to 5 leaves only no reminder and custom selectable. The items still
            // exist, so the indexes do not shift.
            if (IsTodo)
            {
                (ComboAlert.Items[1] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboAlert.Items[2] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboAlert.Items[3] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboAlert.Items[4] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboAlert.Items[5] as ComboBoxItem).Visibility = Visibility.Collapsed;
            }
            // Every rebuild resets the choice to no reminder and hides the delete button, which
            // belongs to the explicit reminder fields.
            ComboAlert.SelectedIndex = 0;
            GdAlertDelete.Visibility = Visibility.Collapsed;
        }
        private void InitRepeatComboBox(bool IsTargetDate = false)
        {
            // Items are rebuilt on each call in the order every repeat helper relies on: 0 daily,
            // 1 Monday to Friday, 2 weekly, 3 every two weeks, 4 monthly, 5 yearly, 6 custom.
            // InitRepeatPattern, InitTbRepeatContent, the preset matchers and commit's plan_type
            // switch all use these indexes.
            ComboRepeat.Items.Clear();
            ComboBoxItem comboBoxItem0 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem0, ContentControl.ContentProperty, "DayRepeatText");
            ComboRepeat.Items.Add(comboBoxItem0);

            ComboBoxItem comboBoxItem1 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem1, ContentControl.ContentProperty, "WordDayRepeatText");
            ComboRepeat.Items.Add(comboBoxItem1);

            ComboBoxItem comboBoxItem2 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem2, ContentControl.ContentProperty, "WeekRepeatText");
            ComboRepeat.Items.Add(comboBoxItem2);

            ComboBoxItem comboBoxItem3 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem3, ContentControl.ContentProperty, "TwoWeekRepeatText");
            ComboRepeat.Items.Add(comboBoxItem3);

            ComboBoxItem comboBoxItem4 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem4, ContentControl.ContentProperty, "MonthRepeatText");
            ComboRepeat.Items.Add(comboBoxItem4);

            ComboBoxItem comboBoxItem5 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem5, ContentControl.ContentProperty, "YearRepeatText");
            ComboRepeat.Items.Add(comboBoxItem5);

            ComboBoxItem comboBoxItem6 = new ComboBoxItem();
            ResourceUtils.SetDynamicResourceKey(comboBoxItem6, ContentControl.ContentProperty, "CustomText");
            ComboRepeat.Items.Add(comboBoxItem6);
            // With a target date, only monthly, yearly and custom stay visible and monthly is
            // preselected; otherwise daily is preselected. In both cases comboRepeatIndex is kept
            // equal to the selection.
            if (IsTargetDate)
            {
                (ComboRepeat.Items[0] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboRepeat.Items[1] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboRepeat.Items[2] as ComboBoxItem).Visibility = Visibility.Collapsed;
                (ComboRepeat.Items[3] as ComboBoxItem).Visibility = Visibility.Collapsed;
                ComboRepeat.SelectedIndex = 4;
                comboRepeatIndex = 4;
            }
            else
            {
                ComboRepeat.SelectedIndex = 0;
                comboRepeatIndex = 0;
            }
        }
        /// <summary>
        /// 选择类型
        /// </summary>
        private void RepeatTab_TabChoose(object sender, RoutedEventArgs e)
        {
            // Switching tabs discards every date, time, reminder and custom rule choice and
            // rebuilds the dependent combos, so nothing from the previous tab reaches
            // GetPlanCondition.
            RepeatTabEventArgs Ragrs = e as RepeatTabEventArgs;
            RepeatTabIndex = Ragrs.tabIndex;
            switch (Ragrs.tabIndex)
            {
                // Tab 0: all date fields are cleared and hidden, the reduced reminder combo is
                // used, and the daily preset is selected.
                case 0:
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
                    SpAlert.Margin = alertThickness; // 设置属性值
                    SpAlert.Visibility = Visibility.Visible;
                    selectFreq = string.Empty;
                    customFreq = string.Empty;
                    cutomPattern = null;
                    InitRepeatComboBox(false);
                    InitRepeatPattern(ComboRepeat.SelectedIndex);
                    InitTbRepeatContent(ComboRepeat.SelectedIndex);
                    SpRepeat.Visibility = Visibility.Visible;
                    break;
                // Tab 1: the start date defaults to today and the start time to the next slot from
                // GetStartTime. The end uses the duration combo at one hour, and all reminder
                // entries are available.
                case 1:
                    TargetDateTime = null;
                    TbTargetDate.TbText.Text = string.Empty;
                    SpTargetDate.Visibility = Visibility.Collapsed;
                    StartDateTime = CMethod.GetDateTimeNow();
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                    GetStartTime();

                    AllDayChk.IsChecked = false;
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
                    SpAlert.Margin = alertThickness; // 设置属性值
                    SpAlert.Visibility = Visibility.Visible;
                    selectFreq = string.Empty;
                    customFreq = string.Empty;
                    cutomPattern = null;
                    InitRepeatComboBox();
                    InitRepeatPattern(ComboRepeat.SelectedIndex);
                    InitTbRepeatContent(ComboRepeat.SelectedIndex);
                    SpRepeat.Visibility = Visibility.Visible;
                    break;
                // Tab 2: the target date defaults to today. The repeat combo hides presets 0 to 3
                // and starts at monthly, whose rule InitRepeatPattern builds from the target day.
                case 2:
                    TargetDateTime = CMethod.GetDateTimeNow();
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

                    RemindDateTime = null;
                    RemindTimeValue = null;
                    TbRemindMeDate.TbText.Text = string.Empty;
                    TxtRemindMeTime.TbText.Text = string.Empty;
                    TbRemindMeDate.Visibility = Visibility.Collapsed;
                    TxtRemindMeTime.Visibility = Visibility.Collapsed;
                    GdAlertDelete.Visibility = Visibility.Collapsed;
                    InitAlertComboBox();
                    ComboAlert.Visibility = Visibility.Visible;
                    SpAlert.Margin = alertThickness; // 设置属性值
                    SpAlert.Visibility = Visibility.Visible;
                    selectFreq = string.Empty;
                    customFreq = string.Empty;
                    cutomPattern = null;
                    InitRepeatComboBox(true);
                    InitRepeatPattern(ComboRepeat.SelectedIndex);
                    InitTbRepeatContent(ComboRepeat.SelectedIndex);
                    SpRepeat.Visibility = Visibility.Visible;                   
                    break;
            }
        }
        #region "Target方法设定"
        /// <summary>
        /// TargetDate 日期选择
        /// </summary>	
        private void TargetDate_ChooseClick(object sender, RoutedEventArgs e)
        {
            // The picker is placed just below the field. Its top is the main view's top, plus the
            // field's offset within its window, plus 30; its left edge is a fixed 195 pixels from
            // the view's left edge.
            Window window = Window.GetWindow(TbTargetDate);
            Point relativePoint = TbTargetDate.TransformToAncestor(window).Transform(new Point(0, 0));

            // Only one picker is shown at a time, so a visible time picker is closed before the
            // date picker opens.
            if (winTimeSelect != null)
            {
                if (winTimeSelect.IsVisible)
                {
                    winTimeSelect.Close();
                }
            }

            // A new calendar is created when none exists, or when the existing one is visible and
            // has just been closed.
            if (winCalendarSelect == null)
            {
                winCalendarSelect = new WinCalendarSelect(TargetDateTime);
            }
            else if (winCalendarSelect.IsVisible)
            {
                winCalendarSelect.Close();
                winCalendarSelect = new WinCalendarSelect(TargetDateTime);
            }
            winCalendarSelect.Topmost = true;
            // Clearing the field on close lets the next click create a new picker.
            winCalendarSelect.Closed += (o1, e1) => winCalendarSelect = null;
            winCalendarSelect.Top = CState.windowControl.winView.Top + relativePoint.Y + 30;
            winCalendarSelect.Left = CState.windowControl.winView.Left + 145 + 30+ 20;
            winCalendarSelect.ChooseDate += TargetDate_ChooseDate;
            winCalendarSelect.InitData();
            winCalendarSelect.Activate();
            // ShowDialog blocks until the picker closes; the choice is delivered through the
            // ChooseDate handler wired above.
            winCalendarSelect.ShowDialog();

        }
        /// <summary>
        /// TargetDate 日期选择
        /// </summary>	
        private void TargetDate_ChooseDate(object sender, RoutedEventArgs e)
        {
            // Takes the picked date; a null choice leaves the previous text and reminder as they
            // are.
            WinCalendarSelect window = sender as WinCalendarSelect;
            TargetDateTime = window.ChooseDateTime;
            if (TargetDateTime.HasValue)
            {
                TbTargetDate.TbText.Text = TargetDateTime.Value.ToString("yyyy-MM-dd");
                //提醒时间
                InitAlertComboBox();
                // Picking a target date switches to an explicit reminder at 20:00 on the day
                // before. For a target on the 15th, the reminder is the 14th at 20:00.
                ComboAlert.Visibility = Visibility.Collapsed;
                TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                RemindDateTime = TargetDateTime.Value.AddDays(-1);
                TbRemindMeDate.TbText.Text = TargetDateTime.Value.AddDays(-1).ToString("yyyy-MM-dd");
                RemindTimeValue = new DateTime(1970, 01, 01, 20, Convert.ToInt32(0), 0);
                TxtRemindMeTime.TbText.Text = "20:00";
                GdAlertDelete.Visibility = Visibility.Visible;
                TbRemindMeDate.Visibility = Visibility.Visible;
                TxtRemindMeTime.Visibility = Visibility.Visible;
                // Weekly, monthly and yearly presets take their day from the target date, so the
                // rule and summary are rebuilt after it changes.
                InitRepeatPattern(ComboRepeat.SelectedIndex);
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
            }
        }
        #endregion

        #region "Start和End方法设定"

        /// <summary>
        /// Toggles the all-day box by hand, then reshapes the start, end, reminder and repeat
        /// fields around the new state.
        /// </summary>
        private void AllDayChk_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TbFocusBox.Focus(); // 使用 TextBox 控件的 Focus() 方法
            DateTime todayTime = CMethod.GetDateTimeNow();
            // IsChecked is flipped here, so the branches below see the new value.
            AllDayChk.IsChecked = !AllDayChk.IsChecked;
            if (AllDayChk.IsChecked ==true)
            {             
                if (StartDateTime.HasValue)
                {
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                }
                else
                {
                    // With no start yet, an all-day span starts tomorrow.
                    StartDateTime = todayTime.AddDays(1);
                    TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                }
                TbStartDate.Width = 208;
                TxtStartTime.Visibility = Visibility.Collapsed;

                TbEndDate.TextBd.BorderBrush = Brushes.White;
                TxtEndTime.TextBd.BorderBrush = Brushes.White;
                // An explicit end (the custom entry or a hidden combo) is kept unless its date
                // falls before the start date; in that case it moves to tomorrow. Comparing
                // midnights ignores times, so an end at 08:00 on the start day is still valid.
                if (ComboEnd.SelectedIndex == 4|| ComboEnd.Visibility==Visibility.Collapsed)//自定义
                {
                    if (EndDateTime.HasValue)
                    {
                        DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, 0,0,0);
                        DateTime edt = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, 0,0,0);
                        if (edt < sdt)
                        {
                            EndDateTime = todayTime.AddDays(1);
                            ComboEnd.Visibility = Visibility.Collapsed;
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                            TbEndDate.Width = 208;
                            TbEndDate.Visibility = Visibility.Visible;
                            TxtEndTime.Visibility = Visibility.Collapsed;
                        }
                        else
                        {
                            TbEndDate.Width = 208;
                            TbEndDate.Visibility = Visibility.Visible;
                            TxtEndTime.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    // Without an explicit end, a missing end is derived from the start using the
                    // chosen duration, then shown as a date only. For example, duration index 1
                    // gives an end one hour after the start.
                    if (!EndDateTime.HasValue)
                    {
                        if (StartDateTime.HasValue)
                        {
                            SetEndDateTime();
                        }
                        else
                        {
                            EndDateTime = todayTime.AddDays(1);
                        }
                    }
                    ComboEnd.Visibility = Visibility.Collapsed;
                    TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                    TbEndDate.Width = 208;
                    TbEndDate.Visibility = Visibility.Visible;
                    TxtEndTime.Visibility = Visibility.Collapsed;
                }

                // All-day always gets an explicit reminder at 20:00 on the day before the start.
                // StartDateTime is set by this point in every branch.
                InitAlertComboBox();
                ComboAlert.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Visible;
                TbRemindMeDate.Visibility = Visibility.Visible;
                TxtRemindMeTime.Visibility = Visibility.Visible;
                TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                RemindDateTime = StartDateTime.Value.AddDays(-1);
                TbRemindMeDate.TbText.Text = StartDateTime.Value.AddDays(-1).ToString("yyyy-MM-dd");
                RemindTimeValue = new DateTime(1970, 01, 01, 20, Convert.ToInt32(0), 0);
                TxtRemindMeTime.TbText.Text = "20:00";

                // The repeat combo is reset to its default preset, and the summary is rewritten
                // for it.
                InitRepeatComboBox();
                InitTbRepeatContent(ComboRepeat.SelectedIndex);
            }
            else
            {
                // Unchecking keeps the start date but clears its time. It drops the end, returns
                // to the one-hour duration combo, and replaces the explicit reminder with a
                // rebuilt reminder combo.
                if (StartDateTime.HasValue)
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

                // The repeat summary stays empty until another choice rewrites it.
                InitRepeatComboBox();
                TbRepeatContent.Text = string.Empty;
            }
        }
        private void SetEndDateTime()
        {
            // Applies ComboEnd's duration entry to the start. For example, a start at 09:30 with
            // index 2 gives 11:30. Index 4 (custom) and -1 leave EndDateTime unchanged.
            // StartDateTime must have a value.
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
        /// <summary>
        /// StartDate 日期选择
        /// </summary>	
        private void StartDate_ChooseClick(object sender, RoutedEventArgs e)
        {
            // Same placement and single-picker rule as the target date picker, seeded with the
            // current start date.
            Window window = Window.GetWindow(TbStartDate);
            Point relativePoint = TbStartDate.TransformToAncestor(window).Transform(new Point(0, 0));

            if (winTimeSelect != null)
            {
                if (winTimeSelect.IsVisible)
                {
                    winTimeSelect.Close();
                }
            }

            if (winCalendarSelect == null)
            {
                winCalendarSelect = new WinCalendarSelect(StartDateTime);
            }
            else if (winCalendarSelect.IsVisible)
            {
                winCalendarSelect.Close();
                winCalendarSelect = new WinCalendarSelect(StartDateTime);
            }
            winCalendarSelect.Topmost = true;
            winCalendarSelect.Closed += (o1, e1) => winCalendarSelect = null;
            winCalendarSelect.Top = CState.windowControl.winView.Top + relativePoint.Y + 30;
            winCalendarSelect.Left = CState.windowControl.winView.Left + 145 + 30 + 20;
            winCalendarSelect.ChooseDate += StartDate_ChooseDate;
            winCalendarSelect.InitData();
            winCalendarSelect.Activate();
            winCalendarSelect.ShowDialog();
        }
        /// <summary>
        /// StartDate 日期选择
        /// </summary>	
        private void StartDate_ChooseDate(object sender, RoutedEventArgs e)
        {
            // Takes the picked start date and re-derives the end and reminder from it; a null
            // choice changes nothing.
            WinCalendarSelect window = sender as WinCalendarSelect;
            StartDateTime = window.ChooseDateTime;
            if (StartDateTime.HasValue)
            {
                TbStartDate.TextBd.BorderBrush = Brushes.White;
                TbStartDate.TbText.Text = StartDateTime.Value.ToString("yyyy-MM-dd");
                //计算结束时间
                if (AllDayChk.IsChecked==true)
                {
                    // All-day: an unset end, or one whose date falls before the new start, becomes
                    // the start date itself.
                    if (!EndDateTime.HasValue)
                    {
                        EndDateTime = window.ChooseDateTime;
                        TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                    }
                    else if (EndDateTime.HasValue)
                    {
                        DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, 0,0,0);
                        DateTime edt = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, 0,0,0);
                        if (edt < sdt)
                        {
                            EndDateTime = window.ChooseDateTime;
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        }
                    }
                    //提醒时间
                    if (ComboAlert.SelectedIndex==6||ComboAlert.Visibility==Visibility.Collapsed)
                    {
                        // An explicit reminder is reset to 20:00 on the day before the start;
                        // otherwise the reminder combo moves to index 2, fifteen minutes before.
                        GdAlertDelete.Visibility = Visibility.Visible;
                        TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                        TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                        RemindDateTime = StartDateTime.Value.AddDays(-1);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        RemindTimeValue = new DateTime(1970, 01, 01, 20, Convert.ToInt32(0), 0);
                        TxtRemindMeTime.TbText.Text = "20:00";
                    }
                    else
                    {
                        ComboAlert.SelectedIndex = 2;
                    }
                    // Preset rules and the summary depend on the start date, so both are rebuilt.
                    InitRepeatPattern(ComboRepeat.SelectedIndex);
                    InitTbRepeatContent(ComboRepeat.SelectedIndex);
                }
                else
                {
                    // Timed: picking a date also replaces the start time with the next slot from
                    // the clock, through GetStartTime.
                    GetStartTime();

                    // With a custom end, the end becomes one hour after the combined start. A
                    // start at 23:30 gives an end at 00:30 on the next day, because AddHours
                    // carries the date.
                    if (ComboEnd.SelectedIndex == 4)//自定义
                    {
                        TbEndDate.TextBd.BorderBrush = Brushes.White;
                        TxtEndTime.TextBd.BorderBrush = Brushes.White;
                        if (StartTimeValue.HasValue)
                        {
                            DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                            EndDateTime = sdt.AddHours(1);
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                            EndTimeValue = sdt.AddHours(1);
                            TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                        }
                        else
                        {
                            EndDateTime = StartDateTime;
                            TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        }
                    }
                    //提醒时间
                    if (ComboAlert.SelectedIndex == 6 || ComboAlert.Visibility == Visibility.Collapsed)
                    {                 
                        // An explicit reminder moves to 15 minutes before the start: 09:00 gives
                        // 08:45, and 00:10 gives 23:55 on the previous day. Without a start time,
                        // it falls back to 23:45 on the day before.
                        if (StartTimeValue.HasValue)
                        {
                            GdAlertDelete.Visibility = Visibility.Visible;
                            TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                            TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                            DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                            RemindDateTime = sdt.AddMinutes(-15);
                            TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                            RemindTimeValue = sdt.AddMinutes(-15);
                            TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
                        }
                        else
                        {
                            GdAlertDelete.Visibility = Visibility.Visible;
                            TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                            TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                            RemindDateTime = StartDateTime.Value.AddDays(-1);
                            TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                            RemindTimeValue = new DateTime(1970, 01, 01,23,45, 0);
                            TxtRemindMeTime.TbText.Text = "23:45";
                        }
                    }
                    else
                    {
                        ComboAlert.SelectedIndex = 2;
                    }               
                    InitRepeatPattern(ComboRepeat.SelectedIndex);
                    InitTbRepeatContent(ComboRepeat.SelectedIndex);
                }
            }
        }
       
        /// <summary>
        /// 开始和结束日期结束时间的状态
        /// </summary>
        private void GetStartTime()
        {
            // Picks the first half-hour slot at least 15 minutes after the current clock time.
            // Minutes 0 to 15 give :30 of this hour (10:05 gives 10:30). Minutes 16 to 45 give the
            // next full hour (10:20 gives 11:00). Minutes 46 to 59 give :30 of the next hour
            // (10:50 gives 11:30). Near midnight the slot's date rolls over, but later code reads
            // only its hour and minute.
            DateTime now = CMethod.GetDateTimeNow();
            int nMin = now.Minute;
            if (nMin + 15 > 30 && nMin + 15 <= 60)
            {
                //取下一小时
                DateTime futureDateTime = now.AddHours(1);
                StartTimeValue = new DateTime(futureDateTime.Year, futureDateTime.Month, futureDateTime.Day, futureDateTime.Hour, 0, 0);
            }
            else if (nMin > 45)
            {
                //取下一小时
                DateTime futureDateTime = now.AddHours(1);
                StartTimeValue = new DateTime(futureDateTime.Year, futureDateTime.Month, futureDateTime.Day, futureDateTime.Hour, 30, 0);
            }
            else if (nMin > 15)
            {
                StartTimeValue = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
            }
            else
            {
                StartTimeValue = new DateTime(now.Year, now.Month, now.Day, now.Hour, 30, 0);
            }
            TxtStartTime.TextBd.BorderBrush = Brushes.White;
            TxtStartTime.TbText.Text = StartTimeValue.Value.ToString("HH:mm");
        }
        /// <summary>
        /// StartTime 时间选择
        /// </summary>	
        private void StartTime_ChooseClick(object sender, RoutedEventArgs e)
        {
            // Same pattern for the time picker: a visible date picker is closed first, and the
            // time picker is seeded with the current start time.
            Window window = Window.GetWindow(TxtStartTime);
            Point relativePoint = TxtStartTime.TransformToAncestor(window).Transform(new Point(0, 0));

            if (winCalendarSelect != null)
            {
                if (winCalendarSelect.IsVisible)
                {
                    winCalendarSelect.Close();
                }
            }
            if (winTimeSelect == null)
            {
                winTimeSelect = new WinTimeSelect(StartTimeValue);
            }
            else if (winTimeSelect.IsVisible)
            {
                winTimeSelect.Close();
                winTimeSelect = new WinTimeSelect(StartTimeValue);
            }
            winTimeSelect.Topmost = true;
            winTimeSelect.Closed += (o1, e1) => winTimeSelect = null;
            winTimeSelect.Top = CState.windowControl.winView.Top + relativePoint.Y + 30;
            winTimeSelect.Left = CState.windowControl.winView.Left + 145 + 30 + 20;
            winTimeSelect.ChooseTimeClick += StartTime_ChooseTime;
            winTimeSelect.InitData();
            winTimeSelect.Activate();
            winTimeSelect.ShowDialog();
        }
        /// <summary>
        /// StartTime 时间选择
        /// </summary>	
        private void StartTime_ChooseTime(object sender, RoutedEventArgs e)
        {
            // Takes the picked start time and re-derives the end and reminder; a null choice
            // changes nothing.
            WinTimeSelect window = sender as WinTimeSelect;
            StartTimeValue = window.ChooseTime;
            if (StartTimeValue.HasValue)
            {
                TxtStartTime.TextBd.BorderBrush = Brushes.White;
                TxtStartTime.TbText.Text = StartTimeValue.Value.ToString("HH:mm");
                //计算结束时间
                if (ComboEnd.SelectedIndex == 4)//自定义
                {
                    TbEndDate.TextBd.BorderBrush = Brushes.White;
                    TxtEndTime.TextBd.BorderBrush = Brushes.White;
                    // With a custom end, the end becomes the combined start plus one hour. Without
                    // a start date, only the end time moves; for example, 14:20 gives 15:20.
                    if (StartDateTime.HasValue)
                    {
                        DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);                       
                        EndDateTime = sdt.AddHours(1);
                        TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        EndTimeValue = StartTimeValue.Value.AddHours(1);
                        TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                    }
                    else
                    {
                        EndTimeValue = StartTimeValue.Value.AddHours(1);
                        TxtEndTime.TbText.Text = EndTimeValue.Value.ToString("HH:mm");
                    }
                }
                //提醒时间
                if (ComboAlert.SelectedIndex == 6 || ComboAlert.Visibility == Visibility.Collapsed)
                {
                    // Explicit reminder case: when a start date exists, the reminder moves to 15
                    // minutes before the combined start. In the else branch, the combo moves to
                    // index 2.
                    TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                    TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                    if (StartDateTime.HasValue)
                    {
                        DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        GdAlertDelete.Visibility = Visibility.Visible;
                        RemindDateTime = sdt.AddMinutes(-15);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        RemindTimeValue = sdt.AddMinutes(-15);
                        TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
                    }
                }
                else
                {
                    ComboAlert.SelectedIndex = 2;
                }
            }
        }
        private void ComboEnd_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the custom entry is handled here; durations 0 to 3 are applied from the combo
            // index by SetEndDateTime and at commit. Choosing custom hides the combo and shows
            // explicit end fields. They default to one hour after the combined start, to the start
            // date with no time when the start has no time, or to empty when there is no start.
            if (((ComboBox)sender).SelectedIndex == 4)
            {
                ComboEnd.Visibility = Visibility.Collapsed;
                if (StartDateTime.HasValue)
                {
                    if (StartTimeValue.HasValue) 
                    {
                        DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        EndDateTime = sdt.AddHours(1);
                        TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                        EndTimeValue = sdt.AddHours(1);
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
        /// EndDate 日期选择
        /// </summary>	
        private void EndDate_ChooseClick(object sender, RoutedEventArgs e)
        {
            // Same placement and single-picker rule, seeded with the current end date.
            Window window = Window.GetWindow(TbEndDate);
            Point relativePoint = TbEndDate.TransformToAncestor(window).Transform(new Point(0, 0));            
            if (winTimeSelect != null)
            {
                if (winTimeSelect.IsVisible)
                {
                    winTimeSelect.Close();
                }
            }
            if (winCalendarSelect == null)
            {
                winCalendarSelect = new WinCalendarSelect(EndDateTime);
            }
            else if (winCalendarSelect.IsVisible)
            {
                winCalendarSelect.Close();
                winCalendarSelect = new WinCalendarSelect(EndDateTime);
            }
            winCalendarSelect.Topmost = true;
            winCalendarSelect.Closed += (o1, e1) => winCalendarSelect = null;
            winCalendarSelect.Top = CState.windowControl.winView.Top + relativePoint.Y + 30;
            winCalendarSelect.Left = CState.windowControl.winView.Left + 145 + 30 + 20;
            winCalendarSelect.ChooseDate += EndDate_ChooseDate;
            winCalendarSelect.InitData();
            winCalendarSelect.Activate();
            winCalendarSelect.ShowDialog();
        }
        private void EndDate_ChooseDate(object sender, RoutedEventArgs e)
        {
            // Takes the picked end date and marks both end fields red when the end falls before
            // the start. The red border only warns; VerityPageInput repeats the check at commit. A
            // null choice changes nothing.
            WinCalendarSelect window = sender as WinCalendarSelect;
            EndDateTime = window.ChooseDateTime;
            if (EndDateTime.HasValue)
            {
                TbEndDate.TextBd.BorderBrush = Brushes.White;
                TxtEndTime.TextBd.BorderBrush = Brushes.White;
                TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                // All-day compares dates at midnight, so an end on the start day is valid.
                if (AllDayChk.IsChecked==true)
                {
                    //校验时间不能小于开始
                    if (StartDateTime.HasValue)
                    {
                        DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,0,0,0);
                        DateTime edt = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day,0,0,0);
                        if (edt < sdt)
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
                        TxtEndTime.TextBd.BorderBrush =Brushes.White;
                    }
                    //提醒时间
                    if (ComboAlert.SelectedIndex == 6 || ComboAlert.Visibility == Visibility.Collapsed)
                    {
                        // An explicit reminder is reset to 20:00 on the day before the start,
                        // which needs a start date here; otherwise the combo moves to index 2.
                        TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                        TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                        RemindDateTime = StartDateTime.Value.AddDays(-1);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        RemindTimeValue = new DateTime(1970, 01, 01, 20, Convert.ToInt32(0), 0);
                        TxtRemindMeTime.TbText.Text = "20:00";
                        GdAlertDelete.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ComboAlert.SelectedIndex = 2;
                    }
                }
                else
                {
                    //校验时间不能小于开始
                    if (StartDateTime.HasValue)
                    {
                        // When both times are known, the full start and end are compared.
                        // Otherwise the nullable dates are compared directly, including whatever
                        // time part they carry.
                        if (StartTimeValue.HasValue && EndTimeValue.HasValue)
                        {
                            DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                            DateTime edt = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                            if (edt < sdt)
                            {
                                TbEndDate.TextBd.BorderBrush = Brushes.Red;
                                TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                            }
                        }
                        else if (EndDateTime < StartDateTime)
                        {
                            TbEndDate.TextBd.BorderBrush = Brushes.Red;
                            TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                        }
                    }       
                }
            }
        }

        /// <summary>
        /// EndTime 时间选择
        /// </summary>	
        private void EndTime_ChooseClick(object sender, RoutedEventArgs e)
        {
            // Time picker for the end, seeded with the current end time; a visible date picker is
            // closed first.
            Window window = Window.GetWindow(TxtEndTime);
            Point relativePoint = TxtEndTime.TransformToAncestor(window).Transform(new Point(0, 0));
            if (winCalendarSelect != null)
            {
                if (winCalendarSelect.IsVisible)
                {
                    winCalendarSelect.Close();
                }
            }
            if (winTimeSelect == null)
            {
                winTimeSelect = new WinTimeSelect(EndTimeValue);
            }
            else if (winTimeSelect.IsVisible)
            {
                winTimeSelect.Close();
                winTimeSelect = new WinTimeSelect(EndTimeValue);
            }
            winTimeSelect.Topmost = true;
            winTimeSelect.Closed += (o1, e1) => winTimeSelect = null;
            winTimeSelect.Top = CState.windowControl.winView.Top + relativePoint.Y + 30;
            winTimeSelect.Left = CState.windowControl.winView.Left + 145 + 30 + 20;
            winTimeSelect.ChooseTimeClick += EndTime_ChooseTime;
            winTimeSelect.InitData();
            winTimeSelect.Activate();
            winTimeSelect.ShowDialog();
        }
        private void EndTime_ChooseTime(object sender, RoutedEventArgs e)
        {
            WinTimeSelect window = sender as WinTimeSelect;
            // Takes the picked end time. It is checked against the start only when the start date,
            // start time and end date are all set; otherwise the borders just turn white.
            EndTimeValue = window.ChooseTime;
            if (EndTimeValue.HasValue)
            {
                TbEndDate.TextBd.BorderBrush = Brushes.White;
                TxtEndTime.TextBd.BorderBrush = Brushes.White;
                TxtEndTime.TbText.Text=EndTimeValue.Value.ToString("HH:mm");
                //校验时间不能小于开始
                if (StartDateTime.HasValue && StartTimeValue.HasValue && EndDateTime.HasValue)
                {
                    DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,StartTimeValue.Value.Hour,StartTimeValue.Value.Minute, 0);
                    DateTime edt = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                    if (edt < sdt)
                    {
                        TbEndDate.TextBd.BorderBrush = Brushes.Red;
                        TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                    }
                }
            }
        }
        #endregion

        #region "Remind方法设定"
        private void ComboAlert_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the custom entry is handled. The combo is hidden, and explicit reminder fields
            // are shown with a default chosen in this order: a target date gives 20:00 the day
            // before; all-day gives 20:00 the day before the start; a timed start gives 15 minutes
            // before; a start with no time gives 23:45 the day before; no date leaves both fields
            // empty.
            if (((ComboBox)sender).SelectedIndex == 6)
            {
                TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                ComboAlert.Visibility = Visibility.Collapsed;
                GdAlertDelete.Visibility = Visibility.Visible;
                if (TargetDateTime.HasValue)
                {
                    TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                    TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                    RemindDateTime = TargetDateTime.Value.AddDays(-1);
                    TbRemindMeDate.TbText.Text = TargetDateTime.Value.AddDays(-1).ToString("yyyy-MM-dd"); ;
                    RemindTimeValue = new DateTime(1970, 01, 01, 20, Convert.ToInt32(0), 0);
                    TxtRemindMeTime.TbText.Text = "20:00";
                }
                else if (AllDayChk.IsChecked == true)
                {
                    TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                    TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                    // This branch reads StartDateTime.Value, so it relies on a start date being
                    // set along with the all-day box, as the all-day toggle does.
                    RemindDateTime = StartDateTime.Value.AddDays(-1);
                    TbRemindMeDate.TbText.Text = StartDateTime.Value.AddDays(-1).ToString("yyyy-MM-dd"); ;
                    RemindTimeValue = new DateTime(1970, 01, 01, 20, Convert.ToInt32(0), 0);
                    TxtRemindMeTime.TbText.Text = "20:00";

                }
                else if (StartDateTime.HasValue)
                {
                    if (StartTimeValue.HasValue)
                    {
                        DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        RemindDateTime = sdt.AddMinutes(-15);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        RemindTimeValue = sdt.AddMinutes(-15);
                        TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
                    }
                    else
                    {
                        RemindDateTime = StartDateTime.Value.AddDays(-1);
                        TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd"); ;
                        RemindTimeValue = new DateTime(1970, 01, 01, 23, 45, 0);
                        TxtRemindMeTime.TbText.Text = "23:45";
                    }
                }
                else
                {
                    RemindDateTime = null;
                    RemindTimeValue = null;
                    TbRemindMeDate.TbText.Text = string.Empty;
                    TxtRemindMeTime.TbText.Text = string.Empty;
                }
                TbRemindMeDate.Visibility = Visibility.Visible;
                TxtRemindMeTime.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// RemindDate 时间选择
        /// </summary>	
        private void RemindDate_ChooseClick(object sender, RoutedEventArgs e)
        {
            // Date picker for the explicit reminder, seeded with the current reminder date.
            Window window = Window.GetWindow(TbRemindMeDate);
            Point relativePoint = TbRemindMeDate.TransformToAncestor(window).Transform(new Point(0, 0));

            if (winTimeSelect != null)
            {
                if (winTimeSelect.IsVisible)
                {
                    winTimeSelect.Close();
                }
            }

            if (winCalendarSelect == null)
            {
                winCalendarSelect = new WinCalendarSelect(RemindDateTime);
            }
            else if (winCalendarSelect.IsVisible)
            {
                winCalendarSelect.Close();
                winCalendarSelect = new WinCalendarSelect(RemindDateTime);
            }
            winCalendarSelect.Topmost = true;
            winCalendarSelect.Closed += (o1, e1) => winCalendarSelect = null;
            winCalendarSelect.Top = CState.windowControl.winView.Top + relativePoint.Y + 30;
            winCalendarSelect.Left = CState.windowControl.winView.Left + 145 + 30 + 20;
            winCalendarSelect.ChooseDate += RemindDate_ChooseDate;
            winCalendarSelect.InitData();
            winCalendarSelect.Activate();
            winCalendarSelect.ShowDialog();
        }

        /// <summary>
        /// RemindDate 时间选择
        /// </summary>	
        private void RemindDate_ChooseDate(object sender, RoutedEventArgs e)
        {
            // Stores the picked reminder date; it is not checked against the start.
            WinCalendarSelect window = sender as WinCalendarSelect;
            RemindDateTime = window.ChooseDateTime;
            if (RemindDateTime.HasValue)
            {
                TbRemindMeDate.TextBd.BorderBrush = Brushes.White;
                TbRemindMeDate.TbText.Text = RemindDateTime.Value.ToString("yyyy-MM-dd");
            }
        }
        /// <summary>
        /// RemindTime 时间选择
        /// </summary>	
        private void RemindTime_ChooseClick(object sender, RoutedEventArgs e)
        {
            // Time picker for the explicit reminder, seeded with the current reminder time.
            Window window = Window.GetWindow(TxtRemindMeTime);
            Point relativePoint = TxtRemindMeTime.TransformToAncestor(window).Transform(new Point(0, 0));

            if (winCalendarSelect != null)
            {
                if (winCalendarSelect.IsVisible)
                {
                    winCalendarSelect.Close();
                }
            }

            if (winTimeSelect == null)
            {
                winTimeSelect = new WinTimeSelect(RemindTimeValue);
            }
            else if (winTimeSelect.IsVisible)
            {
                winTimeSelect.Close();
                winTimeSelect = new WinTimeSelect(RemindTimeValue);
            }
            winTimeSelect.Topmost = true;
            winTimeSelect.Closed += (o1, e1) => winTimeSelect = null;
            winTimeSelect.Top = CState.windowControl.winView.Top + relativePoint.Y + 30;
            winTimeSelect.Left = CState.windowControl.winView.Left + 145 + 30 + 20;
            winTimeSelect.ChooseTimeClick += RemindTime_ChooseTime;
            winTimeSelect.InitData();
            winTimeSelect.Activate();
            winTimeSelect.ShowDialog();
        }
        private void RemindTime_ChooseTime(object sender, RoutedEventArgs e)
        {
            // Stores the picked reminder time; a null choice keeps the old text.
            WinTimeSelect window = sender as WinTimeSelect;
            RemindTimeValue = window.ChooseTime;
            if (RemindTimeValue.HasValue)
            {
                TxtRemindMeTime.TextBd.BorderBrush = Brushes.White;
                TxtRemindMeTime.TbText.Text = RemindTimeValue.Value.ToString("HH:mm");
            }
        }
        private void GdAlertDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Removes the explicit reminder and returns to the reminder combo at no reminder. On
            // tab 0, the relative entries stay hidden.
            RemindDateTime = null;
            RemindTimeValue = null;
            TbRemindMeDate.TbText.Text = string.Empty;
            TxtRemindMeTime.TbText.Text = string.Empty;

            TbRemindMeDate.Visibility = Visibility.Collapsed;
            TxtRemindMeTime.Visibility = Visibility.Collapsed;
            GdAlertDelete.Visibility = Visibility.Collapsed;

            InitAlertComboBox(RepeatTabIndex==0);
            ComboAlert.Visibility = Visibility.Visible;
        }
        #endregion

        #region "Repeat方法设定"
        /// <summary>
        /// Arms the reopen path when the dropdown opens while the custom entry is both selected and
        /// already handled.
        /// </summary>
        private void ComboRepeat_DropDownOpened(object sender, EventArgs e)
        {
            // 获取当前选中项
            if (ComboRepeat.SelectedIndex == 6 && comboRepeatIndex == 6)
            {
                // 下拉框打开时选中相同项，强制检测点击事件
                isComboRepeatOpen = true;
                // 通过设计器相同的方式获取 Popup
                if (((ComboBox)sender).IsDropDownOpen == true)
                {
                    // 通过UI树查找 Popup
                    var popup = ComboRepeat.Template.FindName("PART_Popup", ComboRepeat) as Popup;
                    // PART_Popup is the standard name of the popup in a ComboBox template. When it
                    // is found, its Closed event is handled, so closing the dropdown can reopen
                    // the rule dialog.
                    if (popup != null)
                    {
                        popup.Closed += Popup_Closed;
                    }
                }
            }
        }
        /// <summary>
        /// Runs on every close of the dropdown popup once it is subscribed, but acts only while
        /// isComboRepeatOpen is set. The selection handler is passed null event args, which it does
        /// not read.
        /// </summary>
        private void Popup_Closed(object sender, EventArgs e)
        {
            if (isComboRepeatOpen == true)
            {
                ComboRepeat_SelectionChanged(ComboRepeat, null);
            }
        }

        /// <summary>
        /// Central repeat handler. The custom entry opens the modal rule dialog; any preset drops
        /// the custom rule and rebuilds selectFreq and the summary. An index of -1 matches no case
        /// in either helper, so selectFreq and the summary stay as they were.
        /// </summary>
        private void ComboRepeat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ignoreSelectionChanged) return; // 忽略SelectionChanged

            var comboBox = (ComboBox)sender;
            int index = comboBox.SelectedIndex;
            comboRepeatIndex = comboBox.SelectedIndex;//来区分是因为下拉界面返回的下拉操作，还是因为点击SelectionChanged进行的重复操作
            if (index==6)
            {               
                TbRepeatContent.Text = string.Empty;
                isComboRepeatOpen = false;
                Window window = Window.GetWindow(ComboRepeat);
                Point relativePoint = ComboRepeat.TransformToAncestor(window).Transform(new Point(0, 0));
                // The dialog is seeded with the target date if set, else the start date, else
                // null, and with the current custom pattern, which is null if there is none.
                // isTodo tells the dialog that the anchor is a target date.
                DateTime? sDateTime;
                sDateTime = null;
                bool isTodo = false;
                if (TargetDateTime.HasValue)
                {
                    sDateTime = TargetDateTime.Value;
                    isTodo = true;
                }
                else if (StartDateTime.HasValue)
                {
                    sDateTime = StartDateTime.Value;
                }
                if (winRepeatRule == null)
                {
                    winRepeatRule = new WinRepeatRule(sDateTime, cutomPattern, isTodo);
                }
                else if (winRepeatRule.IsVisible)
                {
                    winRepeatRule.Close();
                    winRepeatRule = new WinRepeatRule(sDateTime, cutomPattern, isTodo);
                }
                winRepeatRule.Topmost = true;
                // The dialog is owned by the main view and centered on it. Its result arrives
                // through CreateRepeatRule while ShowDialog blocks.
                winRepeatRule.Closed += (o1, e1) => winRepeatRule = null;
                winRepeatRule.Owner = CState.windowControl.winView;
                winRepeatRule.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                winRepeatRule.CreateRepeatRule += WinRepeatRule_CreateRepeatRule;
                winRepeatRule.Activate();
                winRepeatRule.ShowDialog();
            }
            else
            {
                customFreq = string.Empty;
                cutomPattern = null;
                // Choosing a preset always clears the red border that VerityPageInput sets for an
                // empty custom rule.
                ComboRepeat.BorderBrush = Brushes.White;
                InitRepeatPattern(index);
                InitTbRepeatContent(index);
                isComboRepeatOpen = false;
            }
          
        }
        /// <summary>
        /// 初始化重复组件逻辑
        /// </summary>
        /// <param name="index"></param>
        private void InitRepeatPattern(int index)
        {
            // Builds the preset rule for the given index and stores its string in selectFreq. The
            // anchor day depends on the tab: today on tab 0, the start date on tab 1, the target
            // date on tab 2. If tab 1 or 2 has no date yet, the by-lists stay empty. Index 6 and
            // -1 leave selectFreq unchanged.
            RecurrencePattern repeatPattern = new RecurrencePattern();
            int week = -1;
            switch (index)
            {
                case 0:
                    repeatPattern.Frequency = Ical.Net.FrequencyType.Daily;
                    repeatPattern.Interval = 1;
                    selectFreq = repeatPattern.ToString();
                    break;
                case 1:
                    repeatPattern.Frequency = Ical.Net.FrequencyType.Weekly;
                    repeatPattern.Interval = 1;
                    repeatPattern.ByDay = new List<WeekDay>(){new WeekDay(DayOfWeek.Monday), new WeekDay(DayOfWeek.Tuesday), new WeekDay(DayOfWeek.Wednesday), new WeekDay(DayOfWeek.Thursday), new WeekDay(DayOfWeek.Friday) };
                    selectFreq = repeatPattern.ToString();
                    break;
                case 2:
                    repeatPattern.Frequency = Ical.Net.FrequencyType.Weekly;
                    repeatPattern.Interval = 1;
                    if (RepeatTabIndex == 0)
                    {
                        // The cast and GetDayOfWeek map the .NET weekday number back to the same
                        // DayOfWeek, with 0 as Sunday; a Wednesday anchor gives a rule that lists
                        // only Wednesday.
                        week = (int)CMethod.GetDateTimeNow().DayOfWeek;
                        repeatPattern.ByDay = new List<WeekDay>() { new WeekDay(GetDayOfWeek(week)) };
                    }                   
                    else if (RepeatTabIndex == 1)
                    {
                        if (StartDateTime.HasValue)
                        {
                            week = (int)StartDateTime.Value.DayOfWeek;
                            repeatPattern.ByDay = new List<WeekDay>() { new WeekDay(GetDayOfWeek(week)) };
                        }
                    }
                    else if (RepeatTabIndex == 2)
                    {
                        if (TargetDateTime.HasValue)
                        {
                            week = (int)TargetDateTime.Value.DayOfWeek;
                            repeatPattern.ByDay = new List<WeekDay>() { new WeekDay(GetDayOfWeek(week)) };
                        }
                    }
                    selectFreq = repeatPattern.ToString();
                    break;
                case 3:
                    repeatPattern.Frequency = Ical.Net.FrequencyType.Weekly;
                    repeatPattern.Interval = 2;
                    if (RepeatTabIndex == 0)
                    {
                        week = (int)CMethod.GetDateTimeNow().DayOfWeek;
                        repeatPattern.ByDay = new List<WeekDay>() { new WeekDay(GetDayOfWeek(week)) };
                    }                    
                    else if (RepeatTabIndex == 1)
                    {
                        if (StartDateTime.HasValue)
                        {
                            week = (int)StartDateTime.Value.DayOfWeek;
                            repeatPattern.ByDay = new List<WeekDay>() { new WeekDay(GetDayOfWeek(week)) };
                        }
                    }
                    else if (RepeatTabIndex == 2)
                    {
                        if (TargetDateTime.HasValue)
                        {
                            week = (int)TargetDateTime.Value.DayOfWeek;
                            repeatPattern.ByDay = new List<WeekDay>() { new WeekDay(GetDayOfWeek(week)) };
                        }
                    }
                    selectFreq = repeatPattern.ToString();
                    break;
                case 4:
                    repeatPattern.Frequency = Ical.Net.FrequencyType.Monthly;
                    repeatPattern.Interval = 1;
                    if (RepeatTabIndex == 0)
                    {
                        // Monthly repeats on the anchor's day of month, so an anchor on the 31st
                        // gives ByMonthDay 31.
                        repeatPattern.ByMonthDay = new List<int>() { CMethod.GetDateTimeNow().Day };
                    }
                    else if (RepeatTabIndex == 1)
                    {
                        if (StartDateTime.HasValue)
                        {
                            repeatPattern.ByMonthDay = new List<int>() { StartDateTime.Value.Day };
                        }
                    }
                    else if (RepeatTabIndex == 2)
                    {
                        if (TargetDateTime.HasValue)
                        {
                            repeatPattern.ByMonthDay = new List<int>() { TargetDateTime.Value.Day };
                        }
                    }
                    selectFreq = repeatPattern.ToString();
                    break;
                case 5:
                    repeatPattern.Frequency = Ical.Net.FrequencyType.Yearly;
                    repeatPattern.Interval = 1;
                    if (RepeatTabIndex == 0)
                    {
                        // Yearly repeats on the anchor's month and day; for example, month 3 and
                        // day 7 give ByMonth 3 and ByMonthDay 7.
                        repeatPattern.ByMonth = new List<int>() { CMethod.GetDateTimeNow().Month };
                        repeatPattern.ByMonthDay = new List<int>() { CMethod.GetDateTimeNow().Day };
                    }
                    else if (RepeatTabIndex == 1)
                    {
                        if (StartDateTime.HasValue)
                        {
                            repeatPattern.ByMonth = new List<int>() { StartDateTime.Value.Month };
                            repeatPattern.ByMonthDay = new List<int>() { StartDateTime.Value.Day };
                        }
                    }
                    else if (RepeatTabIndex == 2 && TargetDateTime.HasValue)
                    {
                        repeatPattern.ByMonth = new List<int>() { TargetDateTime.Value.Month };
                        repeatPattern.ByMonthDay = new List<int>() { TargetDateTime.Value.Day };
                    }
                    selectFreq = repeatPattern.ToString();
                    break;
            }
        }
        private DayOfWeek GetDayOfWeek(int week)
        {
            // Maps 0 to 6 onto Sunday to Saturday, the same numbering DayOfWeek uses; any value
            // outside that range gives Sunday.
            switch (week)
            {
                case 0:
                    return DayOfWeek.Sunday;
                case 1:
                    return DayOfWeek.Monday;
                case 2:
                    return DayOfWeek.Tuesday;
                case 3:
                    return DayOfWeek.Wednesday;
                case 4:
                    return DayOfWeek.Thursday;
                case 5:
                    return DayOfWeek.Friday;
                case 6:
                    return DayOfWeek.Saturday;
                default:
                    return DayOfWeek.Sunday;
            }
        }
        /// <summary>
        /// 初始化 根据选择内容填充下层的文案
        /// </summary>
        private void InitTbRepeatContent(int index)
        {
            // Writes the readable summary under the repeat combo for the given index. The anchor
            // date is the target date, else the start date, else the current time. When
            // CState.sysLanguage is true the Chinese text is used; when it is false, the English
            // text.
            DateTime? sDateTime =CMethod.GetDateTimeNow();
            if (TargetDateTime.HasValue)
            {
                sDateTime = TargetDateTime.Value;
            }
            else if (StartDateTime.HasValue)
            {
                sDateTime = StartDateTime.Value;
            }

            switch (index)
            {
                case 0:
                    if (sDateTime.HasValue)
                    {
                        string Date = sDateTime.Value.ToString("yyyy-MM-dd");
                        if (CState.sysLanguage)
                        {
                            TbRepeatContent.Text = Date + "开始," + ResourceUtils.GetResource("DayRepeatText");
                        }
                        else
                        {
                            TbRepeatContent.Text = "Start from " + Date + "," + ResourceUtils.GetResource("DayRepeatText");
                        }
                    }
                    else
                    {
                        TbRepeatContent.Text = string.Empty;
                    }
                    break;
                case 1:
                    if (sDateTime.HasValue)
                    {
                        string Date = sDateTime.Value.ToString("yyyy-MM-dd");
                        if (CState.sysLanguage)
                        {
                            TbRepeatContent.Text = Date + "开始,每周周一,周二,周三,周四,周五重复";
                        }
                        else
                        {
                            TbRepeatContent.Text = "Start from " + Date + ",Repeat every week on Mon,Tues,Wed,Thur,Fri";
                        }
                    }
                    else
                    {
                        TbRepeatContent.Text = string.Empty;
                    }
                    break;
                case 2:
                    if (sDateTime.HasValue)
                    {
                        string Date = sDateTime.Value.ToString("yyyy-MM-dd");
                        if (CState.sysLanguage)
                        {
                            TbRepeatContent.Text = Date + "开始,每周" + GetWeekByDate(sDateTime.Value) + "重复";
                        }
                        else
                        {
                            TbRepeatContent.Text = "Start from " + Date + ",Repeat every week on " + GetWeekByDate(sDateTime.Value);
                        }
                    }
                    else
                    {
                        TbRepeatContent.Text = string.Empty;
                    }
                    break;
                case 3:
                    if (sDateTime.HasValue)
                    {
                        string Date = sDateTime.Value.ToString("yyyy-MM-dd");
                        if (CState.sysLanguage)
                        {
                            TbRepeatContent.Text = Date + "开始,每两周" + GetWeekByDate(sDateTime.Value) + "重复";
                        }
                        else
                        {
                            TbRepeatContent.Text = "Start from " + Date + ",Repeat every 2 weeks on " + GetWeekByDate(sDateTime.Value);
                        }
                    }
                    else
                    {
                        TbRepeatContent.Text = string.Empty;
                    }
                    break;
                case 4:
                    if (sDateTime.HasValue)
                    {
                        string Date = sDateTime.Value.ToString("yyyy-MM-dd");
                        // This value is the day of month with two digits, so day 5 is shown as 05.
                        string Month = sDateTime.Value.ToString("dd");
                        if (CState.sysLanguage)
                        {
                            TbRepeatContent.Text = Date + "开始,每月" + Month + "号重复";
                        }
                        else
                        {
                            TbRepeatContent.Text = "Start from " + Date + ",Repeat every month on the " + Month + "th";
                        }
                    }
                    else
                    {
                        TbRepeatContent.Text = string.Empty;
                    }
                    break;
                case 5:
                    if (sDateTime.HasValue)
                    {
                        string Date = sDateTime.Value.ToString("yyyy-MM-dd");                        
                        if (CState.sysLanguage)
                        {
                            string mmdd = sDateTime.Value.ToString("MM年dd日");
                            TbRepeatContent.Text = Date + "开始,每年" + mmdd + "重复";                        
                        }
                        else
                        {
                            // The English yearly text pads month and day with GetWholeTime, so
                            // month 3 and day 7 give 03-07.
                            int month= sDateTime.Value.Month;
                            int date = sDateTime.Value.Day;
                            TbRepeatContent.Text = "Start from " + Date + ",Repeat on "+GetWholeTime(month) + "-"+ GetWholeTime(date) + " every year";
                        }
                    }
                    else
                    {
                        TbRepeatContent.Text = string.Empty;
                    }
                    break;
                // The custom entry uses the pattern-based text instead.
                case 6:
                    InitTbRepeatContentForCustom();
                    break;
            }
        }
        /// <summary>
        /// 自定义重复录入的规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WinRepeatRule_CreateRepeatRule(object sender, RoutedEventArgs e)
        {
            // Receives the dialog's pattern. A non-null pattern becomes the custom rule: its
            // string goes into customFreq and the summary is rewritten. A null pattern clears the
            // rule and the summary but leaves the combo on custom, so VerityPageInput flags it at
            // commit.
            RepeatRoutedEventArgs repeatRoutedEventArgs = e as RepeatRoutedEventArgs;
            cutomPattern = repeatRoutedEventArgs.pattern;
            if (cutomPattern != null)
            {
                ComboRepeat.BorderBrush = Brushes.White;
                customFreq = cutomPattern.ToString();
                selectFreq = string.Empty;
                InitTbRepeatContentForCustom();
            }
            else
            {
                customFreq = string.Empty;
                selectFreq = string.Empty;
                TbRepeatContent.Text = string.Empty;
            }
        }
        /// <summary>
        /// InitTbRepeatContent ComboRepeat.SelectedIndex==6
        /// </summary>
        private void InitTbRepeatContentForCustom()
        {
            // Summary for the custom entry. The anchor is chosen as in InitTbRepeatContent and is
            // followed by GetCustomRule's text, which is empty when no pattern is set.
            DateTime? sDateTime = CMethod.GetDateTimeNow();
            if (TargetDateTime.HasValue)
            {
                sDateTime = TargetDateTime.Value;
            }
            else if (StartDateTime.HasValue)
            {
                sDateTime = StartDateTime.Value;
            }
            if (sDateTime.HasValue)
            {
                string text = GetCustomRule();
                string Date = sDateTime.Value.ToString("yyyy-MM-dd");
                if (CState.sysLanguage)
                {
                    TbRepeatContent.Text = Date + "开始," + text;
                }
                else
                {
                    TbRepeatContent.Text = "Start from " + Date + "," + text;
                }
            }
            else
            {
                TbRepeatContent.Text = string.Empty;
            }
        }
        private string GetCustomRule()
        {
            // Turns cutomPattern into readable text for the daily, weekly, monthly and yearly
            // frequencies. Any other frequency, or a missing by-list that a branch needs, gives an
            // empty string. An interval of 1 is left out of the text. An absent Until becomes
            // DateTime.MinValue, so a single comparison decides whether an end date is appended.
            string text = string.Empty;
            if (cutomPattern == null)
            {
                return text = string.Empty;
            }
            if (cutomPattern.Frequency == Ical.Net.FrequencyType.Daily)
            {
                string IntervalStr = cutomPattern.Interval == 1 ? string.Empty : cutomPattern.Interval.ToString();
                DateTime Until = cutomPattern.Until?.Value ?? DateTime.MinValue;
                if (CState.sysLanguage)
                {
                    text = "每" + IntervalStr + "日重复";
                    if (Until != DateTime.MinValue)
                    {
                        text = text + ", 直到" + Until.ToString("yyyy-MM-dd");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(IntervalStr))
                    {
                        text = "Repeat every " + IntervalStr + " day";
                    }
                    else
                    {
                        text = "Repeat every " + IntervalStr + " days";
                    }
                    if (Until != DateTime.MinValue)
                    {
                        text = text + " until "+Until.ToString("yyyy-MM-dd");
                    }
                }
            }
            else if (cutomPattern.Frequency == Ical.Net.FrequencyType.Weekly)
            {
                // The weekly text joins the day names from ParserWeekDay with commas, in the
                // dictionary's enumeration order, and trims the trailing comma.
                string IntervalStr = cutomPattern.Interval == 1 ? string.Empty : cutomPattern.Interval.ToString();
                DateTime Until = cutomPattern.Until?.Value ?? DateTime.MinValue;
                IList<WeekDay> byDays = cutomPattern.ByDay;
                Dictionary<int, string> weekHash = ParserWeekDay(byDays);
                string WeekStr=string.Empty;
                foreach (KeyValuePair<int, string> item in weekHash)
                {
                    WeekStr += item.Value;
                    WeekStr += ",";
                }
                if (WeekStr.Length > 0)
                {
                    WeekStr = WeekStr.Substring(0, WeekStr.Length - 1);;
                }
                if (CState.sysLanguage)
                {
                    text = "每" + IntervalStr + "周"+ WeekStr + "重复";
                    if (Until != DateTime.MinValue)
                    {
                        text = text + ", 直到" + Until.ToString("yyyy-MM-dd");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(IntervalStr))
                    {
                        text = "Repeat every " + IntervalStr+" week on " + WeekStr;
                    }
                    else
                    {
                        text = "Repeat every " + IntervalStr + " weeks on " + WeekStr;
                    }
                    if (Until != DateTime.MinValue)
                    {
                        text = text + " until " + Until.ToString("yyyy-MM-dd");
                    }
                }
            }
            else if (cutomPattern.Frequency == Ical.Net.FrequencyType.Monthly)
            {
                string IntervalStr = cutomPattern.Interval == 1 ? string.Empty : cutomPattern.Interval.ToString();
                DateTime Until = cutomPattern.Until?.Value ?? DateTime.MinValue;
                IList<WeekDay> byDays = cutomPattern.ByDay;
                // Monthly without ByDay uses the first ByMonthDay entry, so 15 gives the 15th.
                // With neither list, the text stays empty.
                if (byDays == null || byDays.Count == 0)
                {
                    IList<int> ByMonthDay = cutomPattern.ByMonthDay;
                    if (ByMonthDay != null && ByMonthDay.Count > 0)
                    {
                        int Date = ByMonthDay.First();
                        if (CState.sysLanguage)
                        {      
                            text = "每"+ IntervalStr + "月"+ Date.ToString() + "号重复";
                            if (Until != DateTime.MinValue)
                            {
                                text = text + ", 直到" + Until.ToString("yyyy-MM-dd");
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(IntervalStr))
                            {
                                text = "Repeat every " + IntervalStr + " month on the " + Date.ToString() + "th";
                            }
                            else
                            {
                                text = "Repeat every " + IntervalStr + " months on the " + Date.ToString() + "th";
                            }
                            if (Until != DateTime.MinValue)
                            {
                                text = text + " until " + Until.ToString("yyyy-MM-dd");
                            }
                        }
                    }
                }
                else
                {
                    // Monthly with ByDay uses only the first entry. Its Offset picks the week,
                    // with -1 meaning the last, and its weekday name comes from ParserWeekDay; an
                    // Offset of 2 on Tuesday gives the second-Tuesday wording. A missing Offset
                    // passes int.MinValue, which ConvertToChineseNumber turns into an empty
                    // string.
                    WeekDay byDay = (WeekDay)byDays.FirstOrDefault();
                    Dictionary<int, string> weekHash = ParserWeekDay(byDays);
                    int week = weekHash.Keys.FirstOrDefault();
                    string weekStr = weekHash[week];
                    if (CState.sysLanguage)
                    {
                        if (byDay.Offset == -1)
                        {
                            text = "每" + IntervalStr + "月最后一个" + weekStr + "重复";
                        }
                        else
                        {
                            text = "每" + IntervalStr + "月第" + ConvertToChineseNumber(byDay.Offset ?? int.MinValue) + "个" + weekStr + "重复";
                        }
                        if (Until != DateTime.MinValue)
                        {
                            text = text + ", 直到" + Until.ToString("yyyy-MM-dd");
                        }
                    }
                    else
                    {
                        if (byDay.Offset == -1)
                        {
                            if (string.IsNullOrEmpty(IntervalStr))
                            {
                                text = "Repeat on the last " + weekStr + " of each month";
                            }
                            else
                            {
                                text = "Repeat on the last " + weekStr + " of every " + IntervalStr + " months";
                            }
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(IntervalStr))
                            {
                                text = "Repeat on the " + byDay.Offset.ToString() + "th " + weekStr + " of each month";
                            }
                            else
                            {
                                text = "Repeat on the " + byDay.Offset.ToString() + "th " + weekStr + " of every " + IntervalStr + " months";
                            }  
                        }
                        if (Until != DateTime.MinValue)
                        {
                            text = text + " until " + Until.ToString("yyyy-MM-dd");
                        }
                    }
                }
            }
            else if (cutomPattern.Frequency == Ical.Net.FrequencyType.Yearly)
            {
                string IntervalStr = cutomPattern.Interval == 1 ? string.Empty : cutomPattern.Interval.ToString();
                DateTime Until = cutomPattern.Until?.Value ?? DateTime.MinValue;
                IList<int> ByMonth = cutomPattern.ByMonth;
                // Yearly text needs ByMonth. Its first month is combined with the first ByMonthDay
                // entry, or else with the first ByDay entry as an nth or last weekday of that
                // month. With no ByMonth, the text stays empty.
                if (ByMonth != null && ByMonth.Count > 0)
                {
                    int month = ByMonth.First();
                    IList<int> ByMonthDay = cutomPattern.ByMonthDay;
                    if (ByMonthDay != null && ByMonthDay.Count > 0)
                    {
                        int day = ByMonthDay.First();
                        // A ChineseDate parameter, which InitRepeatRule sets for type 5 plans,
                        // switches the text to lunar month and day names from
                        // GetChineseDateNumber.
                        if (cutomPattern.Parameters.ContainsKey("ChineseDate"))
                        {
                            if (CState.sysLanguage)
                            {
                                text = "每" + IntervalStr + "年农历" + GetChineseDateNumber(month, day) + "重复";
                                if (Until != DateTime.MinValue)
                                {
                                    text = text + ", 直到" + Until.ToString("yyyy-MM-dd");
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(IntervalStr))
                                {
                                    text = "Repeat on Lunar Calendar " + GetWholeTime(month) + "-" + GetWholeTime(day) + " every year";
                                }
                                else
                                {
                                    text = "Repeat on Lunar Calendar " + GetWholeTime(month) + "-" + GetWholeTime(day) + " every" + IntervalStr + " years";
                                }
                                if (Until != DateTime.MinValue)
                                {
                                    text = text + " until " + Until.ToString("yyyy-MM-dd");
                                }
                            }
                        }
                        else
                        {
                            if (CState.sysLanguage)
                            {
                                text = "每" + IntervalStr + "年" + GetWholeTime(month) + "月" + GetWholeTime(day) + "日重复";
                                if (Until != DateTime.MinValue)
                                {
                                    text = text + ", 直到" + Until.ToString("yyyy-MM-dd");
                                }
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(IntervalStr))
                                {
                                    text = "Repeat on " + GetWholeTime(month) + "-" + GetWholeTime(day) + " every year";
                                }
                                else
                                {
                                    text = "Repeat on " + GetWholeTime(month) + "-" + GetWholeTime(day) + " every" + IntervalStr + " years";
                                }
                                if (Until != DateTime.MinValue)
                                {
                                    text = text + " until " + Until.ToString("yyyy-MM-dd");
                                }
                            }
                        }
                    }
                    else
                    {
                        IList<WeekDay> ByDay = cutomPattern.ByDay;
                        if (ByDay != null && ByDay.Count > 0)
                        {
                            WeekDay byDay = (WeekDay)ByDay.FirstOrDefault();
                            Dictionary<int, string> weekHash = ParserWeekDay(byDays: ByDay);
                            int week = weekHash.Keys.FirstOrDefault();
                            string weekStr = weekHash[week];
                            if (CState.sysLanguage)
                            {
                                if (byDay.Offset == -1)
                                {
                                    text = "每" + IntervalStr + "年" + GetWholeTime(month) + "月最后一个" + weekStr + "重复";
                                }
                                else
                                {
                                    text = "每" + IntervalStr + "年" + GetWholeTime(month) + "月第" + ConvertToChineseNumber(byDay.Offset ?? int.MinValue) + "个" + weekStr + "重复";
                                }
                                if (Until != DateTime.MinValue)
                                {
                                    text = text + ", 直到" + Until.ToString("yyyy-MM-dd");
                                }
                            }
                            else
                            {
                                if (byDay.Offset == -1)
                                {
                                    if (string.IsNullOrEmpty(IntervalStr))
                                    {
                                        text = "Repeat on the last " + weekStr + " of every year";
                                    }
                                    else
                                    {
                                        text = "Repeat on the last " + weekStr + " of every " + IntervalStr + " years";
                                    }
                                }
                                else
                                {
                                    if (string.IsNullOrEmpty(IntervalStr))
                                    {
                                        text = "Repeat on the " + byDay.Offset.ToString() + "th " + weekStr + " of every year";
                                    }
                                    else
                                    {
                                        text = "Repeat on the " + byDay.Offset.ToString() + "th " + weekStr + " of every " + IntervalStr + " years";
                                    }
                                }
                                if (Until != DateTime.MinValue)
                                {
                                    text = text + " until " + Until.ToString("yyyy-MM-dd");
                                }
                            }
                        }
                    }
                }
            }
            return text;
        }
        private string GetWeekByDate(DateTime date)
        {
            // Returns the localized name of the date's weekday; the trailing empty string is
            // reached only for values outside the enum.
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return ResourceUtils.GetResource("SundayText");
                case DayOfWeek.Monday:
                    return ResourceUtils.GetResource("MondayText");
                case DayOfWeek.Tuesday:
                    return ResourceUtils.GetResource("TuesdayText");
                case DayOfWeek.Wednesday:
                    return ResourceUtils.GetResource("WednesdayText");
                case DayOfWeek.Thursday:
                    return ResourceUtils.GetResource("ThursdayText");
                case DayOfWeek.Friday:
                    return ResourceUtils.GetResource("FridayText");
                case DayOfWeek.Saturday:
                    return ResourceUtils.GetResource("SaturdayText");
            }
            return string.Empty;
        }
        private Dictionary<int, string> ParserWeekDay(IList<WeekDay> byDays)
        {
            // Maps each ByDay entry to a localized name, keyed 0 for Monday through 6 for Sunday.
            // Dictionary.Add throws if the same weekday appears twice in the list. A null list
            // gives an empty dictionary.
            Dictionary<int, string> hash = new Dictionary<int, string>();
            if (byDays == null)
            {
                return hash;
            }
            foreach(WeekDay item in byDays)
            {
                if (item.DayOfWeek == DayOfWeek.Monday)
                {
                    hash.Add(0, ResourceUtils.GetResource("MondayText"));
                }
                else if (item.DayOfWeek == DayOfWeek.Tuesday)
                {
                    hash.Add(1, ResourceUtils.GetResource("TuesdayText"));
                }
                else if (item.DayOfWeek == DayOfWeek.Wednesday)
                {
                    hash.Add(2, ResourceUtils.GetResource("WednesdayText"));
                }
                else if (item.DayOfWeek == DayOfWeek.Thursday)
                {
                    hash.Add(3, ResourceUtils.GetResource("ThursdayText"));
                }
                else if (item.DayOfWeek == DayOfWeek.Friday)
                {
                    hash.Add(4, ResourceUtils.GetResource("FridayText"));
                }
                else if (item.DayOfWeek == DayOfWeek.Saturday)
                {
                    hash.Add(5, ResourceUtils.GetResource("SaturdayText"));
                }
                else if (item.DayOfWeek == DayOfWeek.Sunday)
                {
                    hash.Add(6, ResourceUtils.GetResource("SundayText"));
                }
            }                                  
            return hash;
        }
        /// <summary>
        /// 将数字转换为大写中文数字，最大支持到万。
        /// </summary>
        /// <param name="number">需要转换的数字。</param>
        /// <returns>转换后的中文大写数字字符串。</returns>
        public string ConvertToChineseNumber(int number)
        {
            // Zero returns its numeral at once. Negative numbers skip the loop below and return an
            // empty string.
            if (number == 0) return "零";

            string[] digits = { "零", "一", "二", "三", "四", "五", "六", "七", "八", "九" };
            string[] places = { "", "十", "百", "千", "万" };
            string result = "";
            // Digits are read from the lowest upward and put in front of the result. For a
            // single-digit input, such as an nth-weekday offset of 3, placeIndex starts at 0, no
            // place name is added, and the result is just that digit's numeral.
            int placeIndex = number.ToString().Length - 1;  // 记录当前数位的位置索引

            while (number > 0)
            {
                int currentDigit = number % 10;
                if (currentDigit != 0)
                {
                    result = digits[currentDigit] + (placeIndex == 1 && currentDigit != 1 ? places[placeIndex] : "") + result;
                    placeIndex = 1;
                }
                else
                {
                    if (result != "")
                    {
                        result = digits[currentDigit] + result;
                    }
                    placeIndex++;
                }
                number /= 10;
            }
            return result;
        }
        private string GetChineseDateNumber(int month, int day)
        {
            // Builds a lunar-style date label from a month and a day. Months 1 to 12 have names,
            // and any other month gives an empty prefix. The day indexes a table of 32 entries, so
            // it must be between 0 and 31 or the lookup throws.
            string monthC= string.Empty;
            switch(month)
            {
                case 1:monthC = "正月";break;
                case 2: monthC = "二月"; break;
                case 3: monthC = "三月"; break;
                case 4: monthC = "四月"; break;
                case 5: monthC = "五月"; break;
                case 6: monthC = "六月"; break;
                case 7: monthC = "七月"; break;
                case 8: monthC = "八月"; break;
                case 9: monthC = "九月"; break;
                case 10: monthC = "十月"; break;
                case 11: monthC = "十一月"; break;
                case 12: monthC = "十二月"; break;
            }
            string[] days = new string[]{"零", "初一", "初二", "初三", "初四", "初五", "初六", "初七", "初八", "初九", "初十",
                "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十",
                "廿一", "廿二", "廿三", "廿四", "廿五", "廿六", "廿七", "廿八", "廿九","三十", "三十一"};
            string dataText = days[day];

            return monthC + dataText;
        }
        private string GetWholeTime(int time)
        {
            // Pads values below 10 with a leading zero: 7 gives 07, and 12 stays 12.
            if (time < 10)
            {
                return "0" + time.ToString(); 
            }
            else
            {
                return time.ToString();
            }
        }
        #endregion

        private void CommitRepeat_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Saves only when validation passes and the plan is still set. Name, tags and the JSON
            // condition are written first; then plan_type and plan_rule are chosen from the repeat
            // selection; finally the plan is created or modified.
            if (VerityPageInput()&& modelPlan!=null)//校验界面输入了的
            {
                // The modification time is refreshed on every commit that passes validation.
                modelPlan.modify_timeEx = CMethod.GetDateTimeNow();
                modelPlan.plan_name= TxtRepeatName.Text;              
                // The checked toggles become the tag list, with their Tag ids formatted as
                // strings.
                modelPlan.tag_list = uArrayTag.Where(item => item.IsChecked)
                                    .Select(item => $"{item.Tag}")
                                    .ToList();
                modelPlan.plan_condition = GetPlanCondition();
                // Preset indexes map to plan types: 0 is type 1, 1 to 3 are type 2, 4 is type 3
                // and 5 is type 4, and each saves selectFreq as the rule. The custom entry takes
                // its type from its frequency instead, and a yearly rule with ChineseDate is
                // stored as type 5.
                switch (ComboRepeat.SelectedIndex)
                {
                  
                    case 0:                       
                        modelPlan.plan_type = 1;
                        modelPlan.plan_rule= selectFreq;
                        break;
                    case 1:
                    case 2:
                    case 3:
                        modelPlan.plan_type = 2;
                        modelPlan.plan_rule = selectFreq;
                        break;
                    case 4:
                        modelPlan.plan_type = 3;
                        modelPlan.plan_rule = selectFreq;
                        break;
                    case 5:
                        modelPlan.plan_type = 4;
                        modelPlan.plan_rule = selectFreq;
                        break;
                    case 6:
                        // Without a pattern, the method returns without saving; the fields
                        // assigned above stay on the in-memory plan.
                        if (cutomPattern == null)
                        {
                            return;
                        }
                        // A custom frequency other than daily, weekly, monthly or yearly leaves
                        // plan_type and plan_rule as they were.
                        if (cutomPattern.Frequency == Ical.Net.FrequencyType.Daily)
                        {
                            modelPlan.plan_type = 1;
                            modelPlan.plan_rule = customFreq;
                        }
                        else if (cutomPattern.Frequency == Ical.Net.FrequencyType.Weekly)
                        {
                            modelPlan.plan_type = 2;
                            modelPlan.plan_rule = customFreq;
                        }
                        else if (cutomPattern.Frequency == Ical.Net.FrequencyType.Monthly)
                        {
                            modelPlan.plan_type = 3;
                            modelPlan.plan_rule = customFreq;
                        }
                        else if (cutomPattern.Frequency == Ical.Net.FrequencyType.Yearly)
                        {
                            if (cutomPattern.Parameters.ContainsKey("ChineseDate"))
                            {
                                modelPlan.plan_type = 5;
                            }
                            else
                            {
                                modelPlan.plan_type = 4;
                            }
                            modelPlan.plan_rule = customFreq;
                        }
                        break;
                }
                // Fresh summary, compared with the snapshot taken at load.
                string plan_condition = modelPlan.GetImportInfo();
                // A new plan gets state 1, a creation time and an id built with the plan prefix
                // before it is created.
                if (string.IsNullOrEmpty(modelPlan.plan_id))
                {
                    modelPlan.state = 1;
                    modelPlan.create_timeEx = CMethod.GetDateTimeNow();
                    modelPlan.plan_id = CMethod.GetTimestampNewGuid(CString.Plan_Prefix);
                    CState.appData.appPlanData.CreatePlan(modelPlan);
                }
                else if (!string.IsNullOrEmpty(modelPlan.plan_id)&&plan_condition!= repeatInfoBak)//避免内容没变更但是时间动了
                {                   
                    // An existing plan is modified only when its summary differs from
                    // repeatInfoBak. An unchanged plan skips ModifyPlan but still goes through the
                    // refresh steps below.
                    CState.appData.appPlanData.ModifyPlan(modelPlan);
                }
                // After each commit that passes validation, plan tasks are regenerated, the
                // calendar filter and plugin schedule are refreshed, and the view returns to the
                // repeat list.
                CState.appData.appPlanData.CreatePlanTask();
                CState.windowControl.UpdateWinCalenderFilter(false);
                CState.windowControl.RefreshPluginScheduleData();
                CState.windowControl.ShowRepeatSettingList();
            }
        }
        /// <summary>
        /// 校验录入信息完整性 true 通过 false 不通过
        /// </summary>
        /// <returns></returns>
        private bool VerityPageInput()
        {
            // Checks every rule instead of stopping at the first failure, so every offending field
            // is marked red in one pass. Red borders are not cleared here; the pickers reset them
            // to white when a value is chosen.
            bool isVerity = true;
            // A name that is blank or only whitespace fails and turns the name watermark red.
            if (string.IsNullOrEmpty(TxtRepeatName.Text.Trim()))
            {
                TextBoxHelper.SetWatermarkForeground(TxtRepeatName, Brushes.Red);
                isVerity = false;
            }
            // Tab 1 all-day needs both dates and an end date that is not before the start date.
            // Timed needs a start date and time, plus an end date and time when the end is
            // explicit, and an end that is not before the start. A duration end needs nothing
            // more.
            if (RepeatTabIndex == 1)
            {
                if (AllDayChk.IsChecked ==true)
                {
                    //不含时间
                    if (!StartDateTime.HasValue)
                    {
                        TbStartDate.TextBd.BorderBrush = Brushes.Red;
                        isVerity = false;
                    }
                    if (!EndDateTime.HasValue)
                    {
                        TbEndDate.TextBd.BorderBrush = Brushes.Red;
                        isVerity = false;
                    }
                    if (StartDateTime.HasValue && EndDateTime.HasValue)
                    {
                        DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day,0,0,0);
                        DateTime edt = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, 0, 0, 0);
                        if (edt < sdt)
                        {
                            TbEndDate.TextBd.BorderBrush = Brushes.Red;
                            TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                            isVerity = false;
                        }
                    }
                }
                else
                {
                    //含时间
                    if (!StartDateTime.HasValue)
                    {
                        TbStartDate.TextBd.BorderBrush = Brushes.Red;
                        isVerity = false;
                    }
                    if (!StartTimeValue.HasValue)
                    {
                        TxtStartTime.TextBd.BorderBrush = Brushes.Red;
                        isVerity = false;
                    }
                    // A hidden ComboEnd counts as an explicit end, the same as the custom entry.
                    if (ComboEnd.SelectedIndex == 4 || ComboEnd.Visibility == Visibility.Collapsed)
                    {
                        if (!EndDateTime.HasValue)
                        {
                            TbEndDate.TextBd.BorderBrush = Brushes.Red;
                            isVerity = false;
                        }
                        if (!EndTimeValue.HasValue)
                        {
                            TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                            isVerity = false;
                        }
                    }
                    // The full start and end are compared only when all four parts exist; for
                    // example, a start at 10:00 and an end at 09:45 on the same day fail.
                    if (StartDateTime.HasValue && StartDateTime.HasValue && StartTimeValue.HasValue && StartTimeValue.HasValue && EndDateTime.HasValue && EndDateTime.HasValue && EndTimeValue.HasValue && EndTimeValue.HasValue)
                    {
                        DateTime sdt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        DateTime edt = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                        if (edt < sdt)
                        {
                            TbEndDate.TextBd.BorderBrush = Brushes.Red;
                            TxtEndTime.TextBd.BorderBrush = Brushes.Red;
                            isVerity = false;
                        }
                    }
                }
            }
            else if (RepeatTabIndex == 2)
            {
                if (!TargetDateTime.HasValue)
                {
                    TbTargetDate.TextBd.BorderBrush = Brushes.Red;
                    isVerity = false;
                }
            }
            // An explicit reminder, meaning the custom entry or a hidden combo, needs both a date
            // and a time. Tab 0 needs only the name plus the reminder and custom-rule checks.
            if (ComboAlert.SelectedIndex == 6 || ComboAlert.Visibility == Visibility.Collapsed)
            {
                if (!RemindDateTime.HasValue)
                {
                    TbRemindMeDate.TextBd.BorderBrush = Brushes.Red;
                    isVerity = false;
                }
                if (!RemindTimeValue.HasValue)
                {
                    TxtRemindMeTime.TextBd.BorderBrush = Brushes.Red;
                    isVerity = false;
                }
            }
            // The custom repeat entry needs a rule string, either from the dialog or from the
            // stored rule.
            if (ComboRepeat.SelectedIndex == 6)
            {
                if (string.IsNullOrEmpty(customFreq))
                {
                    ComboRepeat.BorderBrush = Brushes.Red;
                    isVerity = false;
                }
            }
            return isVerity;
        }
        private string GetPlanCondition()
        {
            // Serializes describe, position, the tab's dates and the reminder to the JSON stored
            // as plan_condition, which InitPageData reads back. The local remindDateTime is the
            // anchor that relative reminders and durations count from. Commit calls this only
            // after VerityPageInput has passed, so on the timed tab the start date and time exist.
            ModelPlanCondition modelPlanCondition = new ModelPlanCondition();
            modelPlanCondition.describe = DescribeText.Text;
            modelPlanCondition.position = LocationText.Text;
            DateTime? remindDateTime = null;
            // Tab 0 has no dates, so the current time becomes the anchor for relative reminders.
            if (RepeatTabIndex == 0)
            {
                modelPlanCondition.list_all_day = "0";
                remindDateTime = CMethod.GetDateTimeNow();
            }
            if (RepeatTabIndex == 1)
            {
                if (AllDayChk.IsChecked == true)
                {
                    // All-day spans are stored as 00:00 on the start date to 23:59 on the end
                    // date, with the anchor at midnight of the start.
                    modelPlanCondition.list_all_day = "1";
                    if (StartDateTime.HasValue)
                    {
                        remindDateTime = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, 0, 0, 0);
                        modelPlanCondition.list_begin_time = StartDateTime.Value.ToString("yyyy-MM-dd") + " 00:00";
                    }
                    if (EndDateTime.HasValue)
                    {
                        modelPlanCondition.list_end_time = EndDateTime.Value.ToString("yyyy-MM-dd") + " 23:59";
                    }
                }
                else
                {
                    modelPlanCondition.list_all_day = "0";
                    if (StartDateTime.HasValue && StartTimeValue.HasValue)
                    {
                        remindDateTime = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, StartDateTime.Value.Day, StartTimeValue.Value.Hour, StartTimeValue.Value.Minute, 0);
                        modelPlanCondition.list_begin_time = remindDateTime.Value.ToString("yyyy-MM-dd HH:mm");
                    }

                    // A hidden ComboEnd and the custom entry both store the explicit end. A span
                    // from 00:00 to 23:59 on one day is marked all-day, so it reloads with the
                    // all-day layout.
                    if (ComboEnd.Visibility == Visibility.Collapsed)
                    {
                        if (EndDateTime.HasValue && EndTimeValue.HasValue)
                        {
                            DateTime end = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                            modelPlanCondition.list_end_time = end.ToString("yyyy-MM-dd HH:mm");
                            if (remindDateTime.Value.Year == end.Year && remindDateTime.Value.Month == end.Month && remindDateTime.Value.Day == end.Day && remindDateTime.Value.Hour == 0 && remindDateTime.Value.Minute == 0 && end.Hour == 23 && end.Minute == 59)
                            {
                                modelPlanCondition.list_all_day = "1";
                            }                          
                        }
                    }
                    else
                    {
                        // Duration entries add to the anchor; a start at 09:30 with index 1 stores
                        // 10:30 as the end.
                        switch (ComboEnd.SelectedIndex)
                        {
                            case 0:
                                if (remindDateTime.HasValue)
                                {
                                    modelPlanCondition.list_end_time = remindDateTime.Value.AddMinutes(15).ToString("yyyy-MM-dd HH:mm");
                                }
                                break;
                            case 1:
                                if (remindDateTime.HasValue)
                                {
                                    modelPlanCondition.list_end_time = remindDateTime.Value.AddHours(1).ToString("yyyy-MM-dd HH:mm");
                                }
                                break;
                            case 2:
                                if (remindDateTime.HasValue)
                                {
                                    modelPlanCondition.list_end_time = remindDateTime.Value.AddHours(2).ToString("yyyy-MM-dd HH:mm");
                                }
                                break;
                            case 3:
                                if (remindDateTime.HasValue)
                                {
                                    modelPlanCondition.list_end_time = remindDateTime.Value.AddHours(3).ToString("yyyy-MM-dd HH:mm");
                                }
                                break;
                            case 4:
                                if (EndDateTime.HasValue && EndTimeValue.HasValue)
                                {
                                    DateTime end = new DateTime(EndDateTime.Value.Year, EndDateTime.Value.Month, EndDateTime.Value.Day, EndTimeValue.Value.Hour, EndTimeValue.Value.Minute, 0);
                                    modelPlanCondition.list_end_time = end.ToString("yyyy-MM-dd HH:mm");
                                    if (remindDateTime.Value.Year == end.Year && remindDateTime.Value.Month == end.Month && remindDateTime.Value.Day == end.Day && remindDateTime.Value.Hour == 0 && remindDateTime.Value.Minute == 0 && end.Hour == 23 && end.Minute == 59)
                                    {
                                        modelPlanCondition.list_all_day = "1";
                                    }                                   
                                }
                                break;
                        }
                    }
                }
            }
            // Tab 2 stores the target date and a whole-day span on it, anchored at its midnight.
            if (RepeatTabIndex == 2 && TargetDateTime.HasValue)
            {
                modelPlanCondition.list_all_day = "1";
                modelPlanCondition.target_date = TargetDateTime.Value.ToString("yyyy-MM-dd");
                modelPlanCondition.list_begin_time = TargetDateTime.Value.ToString("yyyy-MM-dd") + " 00:00";
                modelPlanCondition.list_end_time = TargetDateTime.Value.ToString("yyyy-MM-dd") + " 23:59";
                remindDateTime = new DateTime(TargetDateTime.Value.Year, TargetDateTime.Value.Month, TargetDateTime.Value.Day, 0,0,0);
            }

            // A hidden reminder combo means explicit reminder fields, saved as yyyy-MM-dd and
            // HH:mm strings.
            if (ComboAlert.Visibility == Visibility.Collapsed)
            {
                if (RemindDateTime.HasValue)
                {
                    modelPlanCondition.remind_date = RemindDateTime.Value.ToString("yyyy-MM-dd");
                }
                if (RemindTimeValue.HasValue)
                {
                    modelPlanCondition.remind_time = RemindTimeValue.Value.ToString("HH:mm");
                }
            }
            else
            {
                // Relative reminders subtract from the anchor: index 2 with a 09:00 start gives
                // 08:45 that day, and index 5 on a target date gives 00:00 on the day before.
                // Index 0 stores empty strings.
                switch (ComboAlert.SelectedIndex)
                {
                    case 0:
                        modelPlanCondition.remind_date = string.Empty;
                        modelPlanCondition.remind_time = string.Empty;
                        break;
                    case 1:
                        if (remindDateTime.HasValue)
                        {
                            modelPlanCondition.remind_date = remindDateTime.Value.AddMinutes(-5).ToString("yyyy-MM-dd");
                            modelPlanCondition.remind_time = remindDateTime.Value.AddMinutes(-5).ToString("HH:mm");
                        }
                        break;
                    case 2:
                        if (remindDateTime.HasValue)
                        {
                            modelPlanCondition.remind_date = remindDateTime.Value.AddMinutes(-15).ToString("yyyy-MM-dd");
                            modelPlanCondition.remind_time = remindDateTime.Value.AddMinutes(-15).ToString("HH:mm");
                        }
                        break;
                    case 3:
                        if (remindDateTime.HasValue)
                        {
                            modelPlanCondition.remind_date = remindDateTime.Value.AddMinutes(-30).ToString("yyyy-MM-dd");
                            modelPlanCondition.remind_time = remindDateTime.Value.AddMinutes(-30).ToString("HH:mm");
                        }
                        break;
                    case 4:
                        if (remindDateTime.HasValue)
                        {
                            modelPlanCondition.remind_date = remindDateTime.Value.AddHours(-1).ToString("yyyy-MM-dd");
                            modelPlanCondition.remind_time = remindDateTime.Value.AddHours(-1).ToString("HH:mm");
                        }
                        break;
                    case 5:
                        if (remindDateTime.HasValue)
                        {
                            modelPlanCondition.remind_date = remindDateTime.Value.AddDays(-1).ToString("yyyy-MM-dd");
                            modelPlanCondition.remind_time = remindDateTime.Value.AddDays(-1).ToString("HH:mm");
                        }
                        break;
                    case 6:
                        if (RemindDateTime.HasValue)
                        {
                            modelPlanCondition.remind_date = RemindDateTime.Value.ToString("yyyy-MM-dd");
                        }
                        if (RemindTimeValue.HasValue)
                        {
                            modelPlanCondition.remind_time = RemindTimeValue.Value.ToString("HH:mm");
                        }
                        break;
                }
            }
            return JsonConvert.SerializeObject(modelPlanCondition);
        }
        /// <summary>
        /// Returns to the repeat list without saving anything.
        /// </summary>
        private void ReturnGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CState.windowControl.ShowRepeatSettingList();
        }
    }
}
