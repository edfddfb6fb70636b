/*
 * Shows one month as a Monday-first grid of clickable day cells, with a title that also serves as
 * the navigation state. CreateMonth rebuilds everything. It clears the panel, pads the first week
 * with blanks and creates one cell per day. It marks today, the selected day and any days before
 * an earliest allowed date, then stores the cells in uDays. Clicking the left or right area parses
 * the title back into a month and rebuilds one month earlier or later, passing targetDateTime
 * again. A day click updates SelectedDate, clears other checked cells and raises the bubbling
 * EventDayClick from this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uDate.xaml 的交互逻辑
    /// </summary>
    public partial class uDate : UserControl
    {

        //当前月份的日期控件
        private OtherPro.ViewCtr.uBorderTextBlockForDate[] uDays;

        /// <summary>
        /// Set by a click on a checked day cell. CreateMonth pre-checks the matching cell only when
        /// this date falls in the month being built.
        /// </summary>
        public DateTime? SelectedDate = null;
        public DateTime DisplayMonth;

        /// <summary>
        /// Written only when CreateMonth receives a targetDate, and a later null argument does not
        /// clear it. The month arrows pass it back so the limit survives navigation.
        /// </summary>
        public DateTime? targetDateTime = null;//可选的最早日期

        public uDate()
        {
            InitializeComponent();

            gridLeft.Background = Module.GlobalGdiResources.GetBrush("NDateLeft");
            gridRight.Background = Module.GlobalGdiResources.GetBrush("NDateRight");

            // Builds the current month with no earliest-date limit.
            CreateMonth(DateTime.Now);
        }

        public void CreateMonth(DateTime? dtRef1, DateTime? targetDate = null)
        {
            // A null reference month falls back to the current month.
            DateTime dtRef = DateTime.Now;
            if (dtRef1.HasValue)
            {
                dtRef = dtRef1.Value;
            }

            //清空日期内容
            uniformDate.Children.Clear();
            //设置当前年月
            tbDateMonthTitle.Text = CState.sysLanguage ? dtRef.ToString("yyyy年MM月") : dtRef.ToString("yyyy-MM");

            //获取第一天与最后一天
            DateTime firstdt = new DateTime(dtRef.Year, dtRef.Month, 1);
            // lastDt.Day is the month length. For February 2024, March 1 minus one day gives the
            // 29th, so 29 cells are created.
            DateTime lastDt = firstdt.AddMonths(1).AddDays(-1);

            //获取一个月的第一天与最后一天占用几行
            int row = 1;
            for (DateTime dtNow = firstdt; dtNow < lastDt; dtNow = dtNow.AddDays(7))
            {
                if (dtNow < lastDt)
                {
                    row++;
                }
            }
            //配置日期panel行列
            uniformDate.Columns = 7;
            uniformDate.Rows = row + 1;

            // Six rows of seven cells cover the largest case. A 31-day month starting on Sunday
            // needs 6 blanks plus 31 days, which is 37 cells.
            uniformDate.Rows = 6;

            //插入头部周几
            string[] weekStrs = CState.weekdaysZhSimple;
            if (CState.sysLanguage == false)
            {
                weekStrs = new string[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
            }
            TextBlock[] textBlocks = new TextBlock[] { weekTitle0, weekTitle1, weekTitle2, weekTitle3, weekTitle4, weekTitle5, weekTitle6 };
            // Fills the seven header cells in Monday-to-Sunday order. The loop runs over weekStrs,
            // so that array must hold no more than seven entries.
            for (int i = 0; i < weekStrs.Length; i++)
            {
                textBlocks[i].Text = weekStrs[i];
            }

            //补齐第一周前面几天
            int dx = (int)firstdt.DayOfWeek;
            if (dx == 0) dx = 7;//得到第一天是星期几 若是0为周日则计为7

            // Adds dx - 1 blank cells so day 1 lands in its weekday column. A month starting on
            // Wednesday (dx 3) gets 2 blanks, and one starting on Sunday gets 6.
            for (int i = 1; i < dx; i++)
            {
                uniformDate.Children.Add(new TextBlock { Text = "" });
            }

            OtherPro.ViewCtr.uBorderTextBlockForDate[] uDayTemp = new OtherPro.ViewCtr.uBorderTextBlockForDate[lastDt.Day];

            //插入
            for (int i = 1; i <= lastDt.Day; i++)
            {
                // A cell starts checked only when SelectedDate is in the same year and month as
                // dtRef and on this day.
                OtherPro.ViewCtr.uBorderTextBlockForDate uBorderTextBlockForDate = new OtherPro.ViewCtr.uBorderTextBlockForDate
                {
                    Text = i.ToString(),
                    IsChecked = SelectedDate.HasValue && SelectedDate.Value.Year == dtRef.Year && SelectedDate.Value.Month == dtRef.Month ? (SelectedDate.Value.Day == i) : false,
                    Tag = i.ToString(),
                    Cursor = Cursors.Hand
                };
                // Today is marked in orange only when the cell is not already checked, so the
                // checked look is not overwritten.
                if (lastDt.Year == Common.CMethod.GetDateTimeNow().Year && lastDt.Month == Common.CMethod.GetDateTimeNow().Month && i == Common.CMethod.GetDateTimeNow().Day)
                {
                    uBorderTextBlockForDate.IsNowDay = true;
                    if (uBorderTextBlockForDate.IsChecked == false)
                    {
                        uBorderTextBlockForDate.FontBrush = Common.ColorHelper.GetBrush("#FF8000");
                        uBorderTextBlockForDate.DateBorderBrush = Common.ColorHelper.GetBrush("#FF8000");
                    }
                }

                //可选时间之内点击
                if (targetDate.HasValue)
                {
                    targetDateTime = targetDate;
                    // Days earlier than targetDate are greyed and made unclickable. The three
                    // branches compare year, then month, then day, and ignore time of day. With
                    // targetDate 10 May 2024, showing May 2024 disables days 1 to 9, and showing
                    // April 2024 disables every day.
                    DateTime sdt = new DateTime(lastDt.Year, lastDt.Month, i);
                    if (targetDate.Value.Year > sdt.Year)
                    {
                        uBorderTextBlockForDate.FontBrush = Common.ColorHelper.GetBrush("#999999");
                        uBorderTextBlockForDate.DateBorderBrush = Common.ColorHelper.GetBrush("#999999");
                        uBorderTextBlockForDate.IsCanClick = false;
                    }
                    else if (targetDate.Value.Year == sdt.Year && targetDate.Value.Month > sdt.Month)
                    {
                        uBorderTextBlockForDate.FontBrush = Common.ColorHelper.GetBrush("#999999");
                        uBorderTextBlockForDate.DateBorderBrush = Common.ColorHelper.GetBrush("#999999");
                        uBorderTextBlockForDate.IsCanClick = false;
                    }
                    else if (targetDate.Value.Year == sdt.Year && targetDate.Value.Month == sdt.Month && targetDate.Value.Day > sdt.Day)
                    {
                        uBorderTextBlockForDate.FontBrush = Common.ColorHelper.GetBrush("#999999");
                        uBorderTextBlockForDate.DateBorderBrush = Common.ColorHelper.GetBrush("#999999");
                        uBorderTextBlockForDate.IsCanClick = false;
                    }
                }

                //事件
                uBorderTextBlockForDate.PreviewMouseLeftButtonDown += (s, e) =>
                {
                    // Disabled cells return here: no selection change and no event.
                    if (uBorderTextBlockForDate.IsCanClick == false)
                    {
                        return;
                    }
                    // Only a cell that reads as checked when this handler runs becomes
                    // SelectedDate. Every other checked cell in uDays is then unchecked, leaving
                    // this one as the only checked cell.
                    if (uBorderTextBlockForDate.IsChecked == true)
                    {
                        // The date is rebuilt from the dtRef captured for this month plus the
                        // cell's day text.
                        SelectedDate = new DateTime(dtRef.Year, dtRef.Month, Convert.ToInt32(uBorderTextBlockForDate.Text));

                        for (int j = 0; j < uDays.Length; j++)
                        {
                            if (uDays[j] != uBorderTextBlockForDate && uDays[j].IsChecked == true)
                            {
                                uDays[j].IsChecked = false;
                            }
                        }
                    }

                    // Raised with this control as source on every click of an enabled cell,
                    // whether or not the cell ended up checked. Handlers read SelectedDate for the
                    // value.
                    RoutedEventArgs newEventArgs = new RoutedEventArgs(uDate.EventDayClickEvent, this);
                    this.RaiseEvent(newEventArgs);
                };
                uDayTemp[i - 1] = uBorderTextBlockForDate;

                uniformDate.Children.Add(uBorderTextBlockForDate);
            }

            // Stored only after all cells exist, so click handlers see the whole month.
            uDays = uDayTemp;
        }

        public string CheckDateStr
        {
            // The month arrows parse this text, so writing something unparsable stops navigation.
            get { return tbDateMonthTitle.Text; }
            set { tbDateMonthTitle.Text = value; }
        }

        /// <summary>
        /// Checks the cell whose day text equals day and unchecks the rest. SelectedDate is left
        /// unchanged.
        /// </summary>
        public void CheckDay(string day)
        {
            foreach (var item in uniformDate.Children)
            {
                if (item is OtherPro.ViewCtr.uBorderTextBlockForDate)
                {
                    OtherPro.ViewCtr.uBorderTextBlockForDate uC = (item as OtherPro.ViewCtr.uBorderTextBlockForDate);
                    if (uC.Text == day)
                    {
                        uC.IsChecked = true;
                    }
                    else
                    {
                        uC.IsChecked = false;
                    }
                }
            }
        }

        /// <summary>
        /// Unchecks every day cell. SelectedDate keeps its value.
        /// </summary>
        public void unCheckDay()
        {
            foreach (var item in uniformDate.Children)
            {
                if (item is OtherPro.ViewCtr.uBorderTextBlockForDate)
                {
                    (item as OtherPro.ViewCtr.uBorderTextBlockForDate).IsChecked = false;
                }
            }
        }

        /// <summary>
        /// 取消今天的选中状态
        /// </summary>
        public void unCheckToday()
        {
            DateTime dt = Common.CMethod.GetDateTimeNow();
            foreach (var item in uniformDate.Children)
            {
                if (item is OtherPro.ViewCtr.uBorderTextBlockForDate)
                {
                    OtherPro.ViewCtr.uBorderTextBlockForDate uC = (item as OtherPro.ViewCtr.uBorderTextBlockForDate);
                    // Matches on the day number only. If today is the 15th, the 15th is unchecked
                    // in whichever month is shown.
                    if (uC.Text == dt.Day.ToString())
                    {
                        uC.IsChecked = false;
                    }
                }
            }
        }


        /// <summary>
        /// Shared handler for the two arrow areas. The month comes from parsing the title, and a
        /// failed parse makes the click do nothing.
        /// </summary>
        private void grids_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == gridLeft)
            {
                DateTime dt;
                if (DateTime.TryParse(tbDateMonthTitle.Text, out dt))
                {
                    // The parsed title gives a date inside the shown month. Moving it one month
                    // and rebuilding keeps the earliest-date limit through targetDateTime.
                    DateTime da = dt.AddMonths(-1);
                    CreateMonth(da, targetDateTime);
                }
            }
            else if (sender == gridRight)
            {
                DateTime dt;
                if (DateTime.TryParse(tbDateMonthTitle.Text, out dt))
                {
                    DateTime da = dt.AddMonths(1);
                    CreateMonth(da, targetDateTime);
                }
            }
        }


        #region 自定义事件
        /// <summary>
        /// A bubbling routed event, so containers can handle day clicks without holding a reference
        /// to this control.
        /// </summary>
        public static readonly RoutedEvent EventDayClickEvent =
                EventManager.RegisterRoutedEvent("EventDayClickEvent", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(uDate));

        public event RoutedEventHandler EventDayClick
        {
            add { this.AddHandler(uDate.EventDayClickEvent, value); }
            remove { this.RemoveHandler(uDate.EventDayClickEvent, value); }
        }
        #endregion
    }
}
