/*
 * Hosts a WPF dialog that edits one Ical.Net RecurrencePattern with daily, weekly, monthly and
 * yearly panels and an end date. On load it either fills the controls from a given pattern or
 * applies defaults based on the start date, which falls back to the current time. The helpers that
 * build the month and year option texts also store MonthWeek, MonthWeekNum and the lunar month and
 * day in fields, and Save reads those fields later. Save builds a new pattern from whichever unit
 * is checked, raises the bubbling CreateRepeatRuleEvent with the pattern and a describe text, and
 * then closes the window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ical.Net.DataTypes;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View
{
    public partial class WinRepeatRule : BaseWindow
    {
        /// <summary>
        /// Bubbling routed event raised by Save. Its arguments are RepeatRoutedEventArgs carrying
        /// the built pattern and the describe text, and parent elements subscribe through the
        /// CreateRepeatRule accessor.
        /// </summary>
        public static readonly RoutedEvent CreateRepeatRuleEvent = EventManager.RegisterRoutedEvent(
            nameof(CreateRepeatRuleEvent), RoutingStrategy.Bubble, typeof(EventHandler<CustomRoutedEventArgs>),
            typeof(WinRepeatRule));

        /// <summary>
        /// Calendar popup for the end date. Its Closed handler sets this field back to null, so the
        /// next request builds a new popup.
        /// </summary>
        private WinCalendarSelect winCalendarSelect;
        /// <summary>
        /// On entry, the pattern to edit, or null for a new rule. Save replaces it with the newly
        /// built pattern before raising the event.
        /// </summary>
        public RecurrencePattern pattern;

        /// <summary>
        /// Anchor date for every derived option. Window_Loaded sets it to the current time when
        /// none was passed in.
        /// </summary>
        private DateTime? StartDateTime;
        /// <summary>
        /// Monthly anchor: the day picked in the month grid, or the start date. Save uses only its
        /// Day, and only when neither the nth-weekday box nor the last-weekday box is checked.
        /// </summary>
        private DateTime? MonthDateTime;
        /// <summary>
        /// Week-of-month ordinal (1 to 5) of the start date, computed by GetMonthChkText and
        /// GetYearChkText and used as the BYDAY offset in Save.
        /// </summary>
        private int MonthWeekNum;
        /// <summary>
        /// Weekday of the start date, set through CreateMonthWeek whenever the month or year texts
        /// are rebuilt.
        /// </summary>
        private DayOfWeek MonthWeek;
        /// <summary>
        /// Lunar month and day of the start date, stored by SolarToLunar or SolarToLunarByEnglish
        /// when the year texts are built. Save writes them into ByMonth and ByMonthDay for lunar
        /// rules.
        /// </summary>
        private int ChineseDateMonth;
        private int ChineseDateDay;
        /// <summary>
        /// When true, the Daily and Weekly units are hidden and a new rule starts on the monthly
        /// panel.
        /// </summary>
        private bool IsHiddenDayWeek;
        private DateTime? EndDateTime;

        /// <summary>
        /// Routed-event wrapper, so callers can attach handlers with ordinary += syntax.
        /// </summary>
        public event RoutedEventHandler CreateRepeatRule
        {
            add => AddHandler(CreateRepeatRuleEvent, value);
            remove => RemoveHandler(CreateRepeatRuleEvent, value);
        }

        /// <summary>
        /// Only stores the arguments. The controls are filled in Window_Loaded, because the option
        /// texts depend on the start date being resolved first.
        /// </summary>
        public WinRepeatRule(DateTime? startDate = null, RecurrencePattern pattern = null, bool isHidden = false)
        {
            InitializeComponent();
            StartDateTime = startDate;
            IsHiddenDayWeek = isHidden;
            // A null argument leaves the field unchanged, so Window_Loaded treats the dialog as a
            // new rule.
            if (pattern != null) this.pattern = pattern;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs first so the end combo box and the texts exist before the init methods below
            // change visibility or selection.
            InitPageUI();
            // Falls back to the current time, so every later use of StartDateTime.Value in this
            // class finds a value.
            if (!StartDateTime.HasValue || StartDateTime == null) StartDateTime = CMethod.GetDateTimeNow();

            // With Day and Week collapsed, a new rule defaults to Monthly. An existing pattern is
            // still shown as stored.
            if (IsHiddenDayWeek)
            {
                TbDay.Visibility = Visibility.Collapsed;
                TbWeek.Visibility = Visibility.Collapsed;
                if (pattern == null)
                    InitTargetRepeatRule();
                else
                    InitRepeatRuleByFreq();
            }
            else
            {
                // A new rule defaults to Daily with interval 1. An existing pattern is loaded into
                // the controls.
                if (pattern == null)
                    InitRepeatRule();
                else
                    InitRepeatRuleByFreq();
            }
        }

        /// <summary>
        /// Assigns each label and button its text through a resource key, sets the calendar icon,
        /// and fills the end combo box.
        /// </summary>
        private void InitPageUI()
        {
            ResourceUtils.SetDynamicResourceKey(TbRepeatRule, TextBlock.TextProperty, "RepeatRuleText");
            TbEndDate.GdIcon.Background = GlobalGdiResources.GetBrush("icon_calendar");

            ResourceUtils.SetDynamicResourceKey(TbFrequencyText, TextBlock.TextProperty, "FrequencyText");
            ResourceUtils.SetDynamicResourceKey(TbEveryText, TextBlock.TextProperty, "EveryText");

            ResourceUtils.SetDynamicResourceKey(TbDay, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "StrDayShort");
            ResourceUtils.SetDynamicResourceKey(TbWeek, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "StrWeekShort");
            ResourceUtils.SetDynamicResourceKey(TbMonth, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "StrMonthShort");
            ResourceUtils.SetDynamicResourceKey(TbYear, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "StrYearShort");

            ResourceUtils.SetDynamicResourceKey(TbMonday, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "MondayText");
            ResourceUtils.SetDynamicResourceKey(TbTuesday, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "TuesdayText");
            ResourceUtils.SetDynamicResourceKey(TbWednesday, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "WednesdayText");
            ResourceUtils.SetDynamicResourceKey(TbThursday, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "ThursdayText");
            ResourceUtils.SetDynamicResourceKey(TbFriday, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "FridayText");
            ResourceUtils.SetDynamicResourceKey(TbSaturday, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "SaturdayText");
            ResourceUtils.SetDynamicResourceKey(TbSunday, LorroRix.ViewCtrl.uBorderSquareTextBlock.TextProperty, "SundayText");

            ResourceUtils.SetDynamicResourceKey(TbEndText, TextBlock.TextProperty, "EndText");
            ResourceUtils.SetDynamicResourceKey(TbCancel, LorroRix.ViewCtrl.uBorderTextBlock.TextProperty, "ButtonCancelText");
            ResourceUtils.SetDynamicResourceKey(TbSave, LorroRix.ViewCtrl.uBorderTextBlock.TextProperty, "ButtonStoreText");
            ResourceUtils.SetDynamicResourceKey(YearRuleTip, TextBlock.TextProperty, "RepeatYearRuleText");

            TbDay._IsCanChange = false;
            TbWeek._IsCanChange = false;
            TbMonth._IsCanChange = false;
            TbYear._IsCanChange = false;

            // Resets the end choice to the first entry (no end).
            InitEndComboBox();
        }

        /// <summary>
        /// Builds a two-item list: index 0 means no end date and index 1 means a custom date.
        /// ComboEnd_SelectionChanged and Save both depend on these index values.
        /// </summary>
        private void InitEndComboBox()
        {
            List<string> itemStr = new List<string>
            {
                ResourceUtils.GetResource("NeverEndText"),
                ResourceUtils.GetResource("CustomText")
            };
            ComboEnd.ItemsSource = itemStr;
            // Selecting index 0 also raises SelectionChanged, but that handler acts only on index
            // 1, so no picker opens here.
            ComboEnd.SelectedIndex = 0;
        }

        /// <summary>
        /// Default for a new rule: every 1 day.
        /// </summary>
        private void InitRepeatRule()
        {
            TbFreq.TbFreqNum.Text = "1";
            TbDay.IsCheck();
        }

        /// <summary>
        /// Default monthly setup used when Day and Week are hidden. The grid starts on the start
        /// date and both weekday boxes are cleared, so Save would emit ByMonthDay with the start
        /// day.
        /// </summary>
        private void InitTargetRepeatRule()
        {
            TbFreq.TbFreqNum.Text = "1";
            TbMonth.IsCheck();
            MonthDateTime = StartDateTime;
            MonthDateCtrl.CreateMonthDate(StartDateTime);
            WhichChk.IsChecked = false;
            LastChk.IsChecked = false;
            // Builds the nth-weekday and last-weekday texts and sets MonthWeek and MonthWeekNum
            // from the start date.
            GetMonthChkText();
            TbMonthDay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Maps a stored pattern back onto the controls: interval, end date, the unit button, and
        /// the sub-options of that unit. The weekday and ordinal texts are still derived from
        /// StartDateTime and not from the pattern's BYDAY.
        /// </summary>
        private void InitRepeatRuleByFreq()
        {
            RecurrencePattern pattern = this.pattern;
            TbFreq.TbFreqNum.Text = pattern.Interval.ToString();

            // A fresh RecurrencePattern leaves Until null, which is read here as
            // "no end"; Save leaves Until unset for the same meaning.
            if (pattern.Until != null)
            {
                EndDateTime = pattern.Until.Value;
                // A stored end date shows the date field instead of the combo. The combo's
                // SelectedIndex stays 0, so the end-before-start check in Save is skipped for this
                // loaded date.
                TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
                ComboEnd.Visibility = Visibility.Collapsed;
                TbEndDate.Visibility = Visibility.Visible;
            }
            else
            {
                ComboEnd.Visibility = Visibility.Visible;
                TbEndDate.Visibility = Visibility.Collapsed;
            }

            if (pattern.Frequency == Ical.Net.FrequencyType.Daily)
            {
                TbDay.IsCheck();
            }
            else if (pattern.Frequency == Ical.Net.FrequencyType.Weekly)
            {
                TbWeek.IsCheck();
                TbMonday.IsUnCheck();
                TbTuesday.IsUnCheck();
                TbWednesday.IsUnCheck();
                TbThursday.IsUnCheck();
                TbFriday.IsUnCheck();
                TbSaturday.IsUnCheck();
                TbSunday.IsUnCheck();
                // Clears all seven squares first, then checks one square for each BYDAY entry.
                // Offsets are ignored here because a weekly rule stores plain weekdays.
                foreach (var byDay in pattern.ByDay)
                {
                    if (byDay.DayOfWeek == DayOfWeek.Monday)
                        TbMonday.IsCheck();
                    else if (byDay.DayOfWeek == DayOfWeek.Tuesday)
                        TbTuesday.IsCheck();
                    else if (byDay.DayOfWeek == DayOfWeek.Wednesday)
                        TbWednesday.IsCheck();
                    else if (byDay.DayOfWeek == DayOfWeek.Thursday)
                        TbThursday.IsCheck();
                    else if (byDay.DayOfWeek == DayOfWeek.Friday)
                        TbFriday.IsCheck();
                    else if (byDay.DayOfWeek == DayOfWeek.Saturday)
                        TbSaturday.IsCheck();
                    else if (byDay.DayOfWeek == DayOfWeek.Sunday) TbSunday.IsCheck();
                }

                TbWeekDay.Visibility = Visibility.Visible;
            }
            else if (pattern.Frequency == Ical.Net.FrequencyType.Monthly)
            {
                // The grid starts on the start date unless the pattern has a BYMONTHDAY.
                TbMonth.IsCheck();
                MonthDateTime = StartDateTime;
                if (pattern.ByMonthDay != null && pattern.ByMonthDay.Count > 0)
                {
                    int day = pattern.ByMonthDay.First();
                    // Clamps the stored day to the length of the start month. For example, a
                    // stored 31 with a start date in April gives 30, so the DateTime constructor
                    // below cannot throw.
                    day = Math.Min(day, DateTime.DaysInMonth(StartDateTime.Value.Year, StartDateTime.Value.Month));
                    DateTime dt = new DateTime(StartDateTime.Value.Year, StartDateTime.Value.Month, day);
                    MonthDateTime = dt;
                }

                MonthDateCtrl.CreateMonthDate(MonthDateTime);
                GetMonthChkText();
                // A BYDAY entry means a weekday rule. The grid selection is cleared, and offset -1
                // selects the last-weekday box while any other offset selects the nth-weekday box.
                if (pattern.ByDay != null && pattern.ByDay.Count > 0)
                {
                    MonthDateCtrl.ClearChooseDate();
                    if (pattern.ByDay.First().Offset == -1)
                    {
                        LastChk.IsChecked = true;
                        WhichChk.IsChecked = false;
                    }
                    else
                    {
                        LastChk.IsChecked = false;
                        WhichChk.IsChecked = true;
                    }
                }
                else
                {
                    LastChk.IsChecked = false;
                    WhichChk.IsChecked = false;
                }

                TbMonthDay.Visibility = Visibility.Visible;
            }
            else if (pattern.Frequency == Ical.Net.FrequencyType.Yearly)
            {
                TbYear.IsCheck();
                GetYearChkText();
                // The ChineseDate parameter that Save writes marks a lunar rule. It is checked
                // first because such a rule also carries BYMONTHDAY, which would otherwise select
                // the plain date box.
                if (((CalendarDataType)pattern).Parameters.ContainsKey("ChineseDate"))
                {
                    DateChk.IsChecked = false;
                    DateWhichChk.IsChecked = false;
                    DateLastChk.IsChecked = false;
                    ChineseDateChk.IsChecked = true;
                }
                else if (pattern.ByMonthDay.Count > 0)
                {
                    // A plain yearly date rule: BYMONTH plus BYMONTHDAY, without the lunar marker.
                    DateChk.IsChecked = true;
                    DateWhichChk.IsChecked = false;
                    DateLastChk.IsChecked = false;
                    ChineseDateChk.IsChecked = false;
                }
                else if (pattern.ByDay != null && pattern.ByDay.Count > 0)
                {
                    // A yearly weekday rule. Offset -1 means the last such weekday of the month,
                    // and any other offset means the nth one.
                    if (pattern.ByDay.First().Offset == -1)
                    {
                        DateChk.IsChecked = false;
                        DateWhichChk.IsChecked = false;
                        DateLastChk.IsChecked = true;
                        ChineseDateChk.IsChecked = false;
                    }
                    else
                    {
                        DateChk.IsChecked = false;
                        DateWhichChk.IsChecked = true;
                        DateLastChk.IsChecked = false;
                        ChineseDateChk.IsChecked = false;
                    }
                }

                TbYearChk.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Handler shared by the four unit buttons. The clicked unit unchecks the other three,
        /// shows only its own panel, and resets the end choice to no end date with the end date
        /// cleared.
        /// </summary>
        private void FreqUnit_ChooseCheck(object sender, RoutedEventArgs e)
        {
            if (sender == TbDay)
            {
                TbWeek.IsUnCheck();
                TbMonth.IsUnCheck();
                TbYear.IsUnCheck();

                TbWeekDay.Visibility = Visibility.Collapsed;
                TbMonthDay.Visibility = Visibility.Collapsed;
                TbYearChk.Visibility = Visibility.Collapsed;

                // Switching units always discards a chosen end date. Save therefore sets Until
                // only if the user picks a date again after the switch.
                EndDateTime = null;
                InitEndComboBox();
                TbEndDate.TbText.Text = string.Empty;
                ComboEnd.Visibility = Visibility.Visible;
                TbEndDate.Visibility = Visibility.Collapsed;
            }
            else if (sender == TbWeek)
            {
                TbDay.IsUnCheck();
                TbMonth.IsUnCheck();
                TbYear.IsUnCheck();
                TbMonday.IsUnCheck();
                TbTuesday.IsUnCheck();
                TbWednesday.IsUnCheck();
                TbThursday.IsUnCheck();
                TbFriday.IsUnCheck();
                TbSaturday.IsUnCheck();
                TbSunday.IsUnCheck();

                // A new weekly rule starts with the start date's weekday checked. For example, a
                // start date on a Thursday (DayOfWeek value 4) checks TbThursday.
                DateTime curTime = CMethod.GetDateTimeNow();
                if (StartDateTime.HasValue && StartDateTime != null) curTime = StartDateTime.Value;

                switch ((int)curTime.DayOfWeek)
                {
                    case 0:
                        TbSunday.IsCheck();
                        break;
                    case 1:
                        TbMonday.IsCheck();
                        break;
                    case 2:
                        TbTuesday.IsCheck();
                        break;
                    case 3:
                        TbWednesday.IsCheck();
                        break;
                    case 4:
                        TbThursday.IsCheck();
                        break;
                    case 5:
                        TbFriday.IsCheck();
                        break;
                    case 6:
                        TbSaturday.IsCheck();
                        break;
                }

                TbWeekDay.Visibility = Visibility.Visible;
                TbMonthDay.Visibility = Visibility.Collapsed;
                TbYearChk.Visibility = Visibility.Collapsed;

                EndDateTime = null;
                InitEndComboBox();
                TbEndDate.TbText.Text = string.Empty;
                ComboEnd.Visibility = Visibility.Visible;
                TbEndDate.Visibility = Visibility.Collapsed;
            }
            else if (sender == TbMonth)
            {
                TbDay.IsUnCheck();
                TbWeek.IsUnCheck();
                TbYear.IsUnCheck();
                TbWeekDay.Visibility = Visibility.Collapsed;

                // The month panel is rebuilt from the start date, which discards any earlier grid
                // pick or weekday-box choice.
                MonthDateTime = StartDateTime;
                MonthDateCtrl.CreateMonthDate(StartDateTime);
                WhichChk.IsChecked = false;
                LastChk.IsChecked = false;
                GetMonthChkText();

                TbMonthDay.Visibility = Visibility.Visible;
                TbYearChk.Visibility = Visibility.Collapsed;

                EndDateTime = null;
                InitEndComboBox();
                TbEndDate.TbText.Text = string.Empty;
                ComboEnd.Visibility = Visibility.Visible;
                TbEndDate.Visibility = Visibility.Collapsed;
            }
            else if (sender == TbYear)
            {
                TbDay.IsUnCheck();
                TbWeek.IsUnCheck();
                TbMonth.IsUnCheck();
                TbWeekDay.Visibility = Visibility.Collapsed;
                TbMonthDay.Visibility = Visibility.Collapsed;

                // All four yearly options start unchecked. Save then adds only the frequency to
                // the pattern until the user picks one.
                DateChk.IsChecked = false;
                DateWhichChk.IsChecked = false;
                DateLastChk.IsChecked = false;
                ChineseDateChk.IsChecked = false;
                GetYearChkText();
                TbYearChk.Visibility = Visibility.Visible;

                EndDateTime = null;
                InitEndComboBox();
                TbEndDate.TbText.Text = string.Empty;
                ComboEnd.Visibility = Visibility.Visible;
                TbEndDate.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Derives the monthly texts from the start date. The ordinal is (Day - 1) / 7, so day 15
        /// gives 2, the third-weekday text, and MonthWeekNum 3. Days 29 to 31 give 4, which means
        /// the fifth occurrence.
        /// </summary>
        private void GetMonthChkText()
        {
            DateTime curTime = CMethod.GetDateTimeNow();
            if (StartDateTime.HasValue && StartDateTime != null) curTime = StartDateTime.Value;

            int week = (int)curTime.DayOfWeek;
            int num = (curTime.Day - 1) / 7;

            MonthWeekNum = num + 1;
            CreateMonthWeek(week);

            WhichChk.Text = GetChineseNumByWeekNum(num) + GetWeekTextByWeek(week);
            LastChk.Text = ResourceUtils.GetResource("TheLastText") + GetWeekTextByWeek(week);
        }

        /// <summary>
        /// Converts the 0-to-6 value of DayOfWeek back to the enum and stores it in MonthWeek.
        /// Values outside that range leave MonthWeek unchanged.
        /// </summary>
        private void CreateMonthWeek(int week)
        {
            switch (week)
            {
                case 0:
                    MonthWeek = DayOfWeek.Sunday;
                    break;
                case 1:
                    MonthWeek = DayOfWeek.Monday;
                    break;
                case 2:
                    MonthWeek = DayOfWeek.Tuesday;
                    break;
                case 3:
                    MonthWeek = DayOfWeek.Wednesday;
                    break;
                case 4:
                    MonthWeek = DayOfWeek.Thursday;
                    break;
                case 5:
                    MonthWeek = DayOfWeek.Friday;
                    break;
                case 6:
                    MonthWeek = DayOfWeek.Saturday;
                    break;
            }
        }

        /// <summary>
        /// Returns the localized weekday name for a 0-to-6 value of DayOfWeek (0 is Sunday). Any
        /// other value returns an empty string.
        /// </summary>
        private string GetWeekTextByWeek(int week)
        {
            switch (week)
            {
                case 0:
                    return ResourceUtils.GetResource("SundayText");
                case 1:
                    return ResourceUtils.GetResource("MondayText");
                case 2:
                    return ResourceUtils.GetResource("TuesdayText");
                case 3:
                    return ResourceUtils.GetResource("WednesdayText");
                case 4:
                    return ResourceUtils.GetResource("ThursdayText");
                case 5:
                    return ResourceUtils.GetResource("FridayText");
                case 6:
                    return ResourceUtils.GetResource("SaturdayText");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Returns the localized ordinal text for a zero-based week index. Indexes 0 to 6 have
        /// entries, although (Day - 1) / 7 can only give 0 to 4. Any other index returns an empty
        /// string.
        /// </summary>
        private string GetChineseNumByWeekNum(int num)
        {
            switch (num)
            {
                case 0:
                    return ResourceUtils.GetResource("WhichOneText");
                case 1:
                    return ResourceUtils.GetResource("WhichTwoText");
                case 2:
                    return ResourceUtils.GetResource("WhichThreeText");
                case 3:
                    return ResourceUtils.GetResource("WhichFourText");
                case 4:
                    return ResourceUtils.GetResource("WhichFiveText");
                case 5:
                    return ResourceUtils.GetResource("WhichSixText");
                case 6:
                    return ResourceUtils.GetResource("WhichSevenText");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// If no weekday square reports checked when this runs, the clicked square is checked
        /// again. This keeps the weekly BYDAY list from becoming empty.
        /// </summary>
        private void Week_ChooseCheck(object sender, RoutedEventArgs e)
        {
            LorroRix.ViewCtrl.uBorderSquareTextBlock[] squares = new[]
            { TbMonday, TbTuesday, TbWednesday, TbThursday, TbFriday, TbSaturday, TbSunday };
            var curBlock = sender as LorroRix.ViewCtrl.uBorderSquareTextBlock;
            bool isOK = true;
            foreach (var square in squares)
                if (square.IsChecked())
                    isOK = false;
            if (isOK) curBlock.IsCheck();
        }

        /// <summary>
        /// Picking a day in the month grid clears both weekday boxes, so Save falls through to
        /// BYMONTHDAY with the picked day.
        /// </summary>
        private void MonthDate_MonthDayClick(object sender, RoutedEventArgs e)
        {
            WhichChk.IsChecked = false;
            LastChk.IsChecked = false;
            MonthDateTime = MonthDateCtrl.ChooseDateTime;
        }

        /// <summary>
        /// Makes the two weekday boxes act like radio buttons. Clicking either box clears the grid
        /// selection, and clicking a box that is already checked leaves it checked.
        /// </summary>
        private void MonthRule_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LorroRix.ViewCtrl.uCheckBox[] checkBoxes = new[] { WhichChk, LastChk };
            var curCheckBox = sender as LorroRix.ViewCtrl.uCheckBox;
            if (checkBoxes.Contains(curCheckBox))
            {
                MonthDateCtrl.ClearChooseDate();
                if (!curCheckBox.IsChecked)
                {
                    curCheckBox.IsChecked = true;
                    foreach (var box in checkBoxes)
                        if (curCheckBox != box)
                            box.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Same derivation as GetMonthChkText, plus the month name, the plain date text and the
        /// lunar text. Building the lunar text also stores ChineseDateMonth and ChineseDateDay,
        /// which Save reads for lunar rules.
        /// </summary>
        private void GetYearChkText()
        {
            DateTime curTime = CMethod.GetDateTimeNow();
            if (StartDateTime.HasValue && StartDateTime != null) curTime = StartDateTime.Value;

            int week = (int)curTime.DayOfWeek;
            int num = (curTime.Day - 1) / 7;
            string month = GetMonthTextByDate(curTime);

            MonthWeekNum = num + 1;
            CreateMonthWeek(week);

            // When CState.sysLanguage is true, every text uses the 月/日 formats and the lunar text
            // in Chinese numerals. Otherwise the month goes after the weekday and the lunar date
            // is shown as digits.
            DateChk.Text = CState.sysLanguage ? curTime.ToString("MM月dd日") : curTime.ToString("MM-dd");

            if (CState.sysLanguage)
            {
                DateWhichChk.Text = month + GetChineseNumByWeekNum(num) + GetWeekTextByWeek(week);
                DateLastChk.Text = month + ResourceUtils.GetResource("TheLastText") + GetWeekTextByWeek(week);
                ChineseDateChk.Text = SolarToLunar(curTime) + ResourceUtils.GetResource("LunarAlarmText");
            }
            else
            {
                // In this branch, GetMonthTextByDate returns " of " plus the abbreviated month
                // name, so the texts end like "... of Mar".
                DateWhichChk.Text = GetChineseNumByWeekNum(num) + GetWeekTextByWeek(week) + month;
                DateLastChk.Text = ResourceUtils.GetResource("TheLastText") + GetWeekTextByWeek(week) + month;
                ChineseDateChk.Text = $"Lunar Calendar {SolarToLunarByEnglish(curTime)}";
            }

            // The lunar option is shown in both language branches.
            ChineseDateChk.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Converts a date to its lunar month and day with ChineseLunisolarCalendar, stores both in
        /// fields, and returns them as "month-day" digits. For example, lunar month 8, day 15
        /// returns "8-15".
        /// </summary>
        private string SolarToLunarByEnglish(DateTime dt)
        {
            ChineseLunisolarCalendar chineseCal = new ChineseLunisolarCalendar();
            int year = chineseCal.GetYear(dt);
            int chineseMonthLeap = chineseCal.GetLeapMonth(year);
            int month = chineseCal.GetMonth(dt);
            // GetMonth counts a leap month as its own month in the lunar year, so the leap month
            // and the months after it are shifted back by one. With a leap month value of 7, a
            // GetMonth result of 9 becomes 8 and the leap month 7 becomes 6.
            if (chineseMonthLeap > 0 && month >= chineseMonthLeap) month -= 1;
            ChineseDateMonth = month;
            int day = chineseCal.GetDayOfMonth(dt);
            ChineseDateDay = day;

            return $"{month.ToString()}-{day.ToString()}";
        }

        /// <summary>
        /// Same conversion and leap-month shift as SolarToLunarByEnglish, but the result is
        /// formatted with GetChineseDateNumber.
        /// </summary>
        private string SolarToLunar(DateTime dt)
        {
            ChineseLunisolarCalendar chineseCal = new ChineseLunisolarCalendar();
            int year = chineseCal.GetYear(dt);
            int chineseMonthLeap = chineseCal.GetLeapMonth(year);
            int month = chineseCal.GetMonth(dt);
            if (chineseMonthLeap > 0 && month >= chineseMonthLeap) month -= 1;
            // These fields are overwritten each time the year texts are rebuilt, so they always
            // follow the current start date.
            ChineseDateMonth = month;
            int day = chineseCal.GetDayOfMonth(dt);
            ChineseDateDay = day;

            return GetChineseDateNumber(month, day);
        }

        /// <summary>
        /// Builds the Chinese-numeral text for a lunar month and day. A month outside 1 to 12
        /// leaves the month part empty.
        /// </summary>
        private string GetChineseDateNumber(int month, int day)
        {
            string monthStr = string.Empty;
            string dayStr = string.Empty;
            switch (month)
            {
                case 1:
                    monthStr = "正月";
                    break;
                case 2:
                    monthStr = "二月";
                    break;
                case 3:
                    monthStr = "三月";
                    break;
                case 4:
                    monthStr = "四月";
                    break;
                case 5:
                    monthStr = "五月";
                    break;
                case 6:
                    monthStr = "六月";
                    break;
                case 7:
                    monthStr = "七月";
                    break;
                case 8:
                    monthStr = "八月";
                    break;
                case 9:
                    monthStr = "九月";
                    break;
                case 10:
                    monthStr = "十月";
                    break;
                case 11:
                    monthStr = "十一月";
                    break;
                case 12:
                    monthStr = "十二月";
                    break;
            }

            // The array is indexed directly by the day number. Index 0 is a placeholder, so valid
            // days 1 to 31 map to their own entries.
            string[] chineseDate = new[]
            {
                "零", "初一", "初二", "初三", "初四", "初五", "初六", "初七", "初八", "初九", "初十",
                "十一", "十二", "十三", "十四", "十五", "十六", "十七", "十八", "十九", "二十",
                "廿一", "廿二", "廿三", "廿四", "廿五", "廿六", "廿七", "廿八", "廿九", "三十", "三十一"
            };
            // A day outside 0 to 31 throws IndexOutOfRangeException.
            dayStr = chineseDate[day];
            return monthStr + dayStr;
        }

        /// <summary>
        /// Returns the month name for the yearly texts. The English branch uses the en-GB culture
        /// for a fixed three-letter abbreviation and adds a leading " of " so the name can follow
        /// the weekday text.
        /// </summary>
        private string GetMonthTextByDate(DateTime date)
        {
            if (CState.sysLanguage)
                return date.ToString("MM月");
            else
                return " of " + date.ToString("MMM", CultureInfo.CreateSpecificCulture("en-GB"));
        }

        /// <summary>
        /// Radio-button behavior for the four yearly options: clicking an unchecked box checks it
        /// and clears the other three, and clicking a checked box changes nothing.
        /// </summary>
        private void YearRule_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            LorroRix.ViewCtrl.uCheckBox[] checkBoxes = new[] { DateChk, DateWhichChk, DateLastChk, ChineseDateChk };
            var curCheckBox = sender as LorroRix.ViewCtrl.uCheckBox;
            if (checkBoxes.Contains(curCheckBox))
            {
                if (!curCheckBox.IsChecked)
                {
                    curCheckBox.IsChecked = true;
                    foreach (var box in checkBoxes)
                        if (curCheckBox != box)
                            box.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Index 1 (custom) swaps the combo for the date field and opens the picker at once. Index
        /// 0 needs no action because EndDateTime is already null after any reset.
        /// </summary>
        private void ComboEnd_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (((System.Windows.Controls.ComboBox)sender).SelectedIndex == 1)
            {
                ComboEnd.Visibility = Visibility.Collapsed;
                TbEndDate.Visibility = Visibility.Visible;

                EndDate_ChooseClick(sender, null);
            }
        }

        private void EndDate_ChooseClick(object sender, RoutedEventArgs e)
        {
            var myWindow = Window.GetWindow(TbEndDate);
            // Offset of the end-date field inside this window, used to place the popup just below
            // the field.
            var CtrlPoint = TbEndDate.TransformToAncestor(myWindow).Transform(new Point(0, 0));

            // A visible popup is closed and rebuilt, so it starts again from the current
            // EndDateTime.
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
            winCalendarSelect.Closed += (o1, e1) => { winCalendarSelect = null; };
            // Places the popup 30 units below the top of the field, aligned with this window's
            // left edge.
            winCalendarSelect.Top = this.Top + CtrlPoint.Y + 30;
            winCalendarSelect.Left = this.Left;
            winCalendarSelect.ChooseDate += new RoutedEventHandler(EndDate_ChooseDate);
            winCalendarSelect.InitData();
            winCalendarSelect.Activate();
            // ShowDialog blocks until the popup closes. Date picks arrive earlier, through
            // EndDate_ChooseDate.
            winCalendarSelect.ShowDialog();
        }

        /// <summary>
        /// Copies the picked date from the popup and shows it as yyyy-MM-dd. A null pick keeps the
        /// previous text.
        /// </summary>
        private void EndDate_ChooseDate(object sender, RoutedEventArgs e)
        {
            var curDate = sender as WinCalendarSelect;
            EndDateTime = curDate.ChooseDateTime;
            if (EndDateTime.HasValue && EndDateTime != null)
            {
                TbEndDate.TbText.Text = EndDateTime.Value.ToString("yyyy-MM-dd");
            }
        }

        /// <summary>
        /// Closes any open end-date popup first. No event is raised, so the caller receives no
        /// pattern.
        /// </summary>
        private void TbCancel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (winCalendarSelect != null && winCalendarSelect.IsVisible)
                winCalendarSelect.Close();
            this.Visibility = Visibility.Collapsed;
            Close();
        }

        /// <summary>
        /// Builds a new RecurrencePattern from the checked unit and its option, raises
        /// CreateRepeatRuleEvent, and closes the window. The end-date check is the only input that
        /// keeps the window open.
        /// </summary>
        private void TbSave_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Applies only while the combo's index is 1. For example, an end date equal to the
            // start date turns the end text red and returns without saving.
            if (ComboEnd.SelectedIndex == 1 && StartDateTime.HasValue && EndDateTime.HasValue && EndDateTime <= StartDateTime)
            {
                TbEndDate.TbText.Foreground = System.Windows.Media.Brushes.Red;
                return;
            }

            // A new object is created on every save, so fields set on the loaded pattern do not
            // carry over.
            pattern = new RecurrencePattern();
            string describe = string.Empty;

            // Convert.ToInt32 throws FormatException if the frequency text is not an integer.
            pattern.Interval = Convert.ToInt32(TbFreq.TbFreqNum.Text);
            // UNTIL is floating (wall-clock time): Ical.Net takes no zone on it.
            if (EndDateTime.HasValue && EndDateTime != null) pattern.Until = new CalDateTime(DateTime.SpecifyKind(EndDateTime.Value, DateTimeKind.Unspecified));

            // Exactly one unit button is expected to be checked. If none is, only Interval and
            // Until are set.
            if (TbDay.IsChecked())
            {
                pattern.Frequency = Ical.Net.FrequencyType.Daily;
            }
            else if (TbWeek.IsChecked())
            {
                pattern.Frequency = Ical.Net.FrequencyType.Weekly;
                pattern.ByDay = GetWeekByDay();
            }
            else if (TbMonth.IsChecked())
            {
                pattern.Frequency = Ical.Net.FrequencyType.Monthly;
                // Order of priority: nth weekday, then last weekday, then the grid day. For
                // example, a start date of the 15th on a Wednesday with the nth box checked gives
                // WeekDay(Wednesday, 3), the third Wednesday of each month.
                if (WhichChk.IsChecked)
                {
                    pattern.ByDay = new List<WeekDay>
                        { new WeekDay(MonthWeek, MonthWeekNum) };
                }
                else if (LastChk.IsChecked)
                {
                    // Offset -1 means the last occurrence of MonthWeek in the month.
                    pattern.ByDay = new List<WeekDay> { new WeekDay(MonthWeek, -1) };
                }
                else if (MonthDateTime.HasValue && MonthDateTime != null)
                {
                    // MonthDateTime always holds the start date or the grid pick, so this branch
                    // runs whenever neither weekday box is checked.
                    pattern.ByMonthDay = new List<int> { MonthDateTime.Value.Day };
                }
            }
            else if (TbYear.IsChecked())
            {
                pattern.Frequency = Ical.Net.FrequencyType.Yearly;
                // Only the yearly options set describe; every other unit leaves it empty. All four
                // options take the month from the start date, except the lunar one.
                if (DateChk.IsChecked)
                {
                    describe = DateChk.Text;
                    // The plain-date option repeats on the start date's month and day.
                    pattern.ByMonth = new List<int> { StartDateTime.Value.Month };
                    pattern.ByMonthDay = new List<int> { StartDateTime.Value.Day };
                }
                else if (DateWhichChk.IsChecked)
                {
                    describe = DateWhichChk.Text;
                    pattern.ByMonth = new List<int> { StartDateTime.Value.Month };
                    pattern.ByDay = new List<WeekDay>
                        { new WeekDay(MonthWeek, MonthWeekNum) };
                }
                else if (DateLastChk.IsChecked)
                {
                    describe = DateLastChk.Text;
                    pattern.ByMonth = new List<int> { StartDateTime.Value.Month };
                    pattern.ByDay = new List<WeekDay> { new WeekDay(MonthWeek, -1) };
                }
                else if (ChineseDateChk.IsChecked)
                {
                    // A lunar rule stores the lunar month and day in ByMonth and ByMonthDay, using
                    // the values saved when the year texts were built.
                    describe = ChineseDateChk.Text;
                    // This parameter is what InitRepeatRuleByFreq checks to recognize a lunar rule
                    // when the pattern is loaded again.
                    pattern.Parameters.Set("ChineseDate", "true");
                    pattern.ByMonth = new List<int> { ChineseDateMonth };
                    pattern.ByMonthDay = new List<int> { ChineseDateDay };
                }
            }

            // The event bubbles from this window, so handlers added through CreateRepeatRule, or
            // higher in the tree, receive it.
            var eventArg = new RepeatRoutedEventArgs(CreateRepeatRuleEvent, this);
            eventArg.pattern = pattern;
            eventArg.describe = describe;
            // Raised before Close, so handlers run while the window is still open.
            RaiseEvent(eventArg);
            Close();
        }

        /// <summary>
        /// Collects the checked weekday squares from Monday to Sunday as offset-free WeekDay
        /// entries, which is the BYDAY list for a weekly rule.
        /// </summary>
        private List<WeekDay> GetWeekByDay()
        {
            List<WeekDay> days = new List<WeekDay>();
            if (TbMonday.IsChecked()) days.Add(new WeekDay(DayOfWeek.Monday));
            if (TbTuesday.IsChecked()) days.Add(new WeekDay(DayOfWeek.Tuesday));
            if (TbWednesday.IsChecked()) days.Add(new WeekDay(DayOfWeek.Wednesday));
            if (TbThursday.IsChecked()) days.Add(new WeekDay(DayOfWeek.Thursday));
            if (TbFriday.IsChecked()) days.Add(new WeekDay(DayOfWeek.Friday));
            if (TbSaturday.IsChecked()) days.Add(new WeekDay(DayOfWeek.Saturday));
            if (TbSunday.IsChecked()) days.Add(new WeekDay(DayOfWeek.Sunday));
            return days;
        }
    }
}
