/*
 * Shows a month grid in a pop-up window and reports the day the user clicks through the bubbling
 * ChooseDate routed event, leaving that day in ChooseDateTime. The constructor sets the starting
 * date and the weekday headers, and the caller then runs InitData, which picks the month and
 * builds the grid through ShowDate. The arrow handlers move DisplayDate by one month and rebuild
 * the grid. Clicking a day cell, losing focus, or any deactivation after the first one closes the
 * window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Helper;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View
{
    /// <summary>
    /// WinCalendarSelect.xaml 的交互逻辑
    /// </summary>
    public partial class WinCalendarSelect : BaseWindow
    {
        /// <summary>
        /// Handlers get plain RoutedEventArgs whose source is this window, so they read the picked
        /// date from ChooseDateTime.
        /// </summary>
        public static readonly RoutedEvent ChooseDateEvent = EventManager.RegisterRoutedEvent("ChooseDateEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler ChooseDate
        {
            add { this.AddHandler(ChooseDateEvent, value); }
            remove { this.RemoveHandler(ChooseDateEvent, value); }
        }

        /// <summary>
        /// Starts true so that the first Deactivated event is ignored, and Window_Deactivated
        /// clears it at that point.
        /// </summary>
        private bool IsInitShow;
        /// <summary>
        /// Month shown in the grid, of which only the year and month are used. It is kept apart
        /// from ChooseDateTime so that paging leaves the chosen date unchanged.
        /// </summary>
        private DateTime DisplayDate;
        public DateTime ChooseDateTime;

        public WinCalendarSelect(DateTime? chooseDate = null)
        {
            InitializeComponent();
            IsInitShow = true;
            if (chooseDate == null && !chooseDate.HasValue)
            {
                ChooseDateTime = CMethod.GetDateTimeNow();
            }
            else
            {
                ChooseDateTime = chooseDate.Value;
            }
            LeftGd.Background = GlobalGdiResources.GetBrush("cal_left");
            RightGd.Background = GlobalGdiResources.GetBrush("cal_right");
            ResourceUtils.SetDynamicResourceKey(TbSunday, TextBlock.TextProperty, "SundayText");
            ResourceUtils.SetDynamicResourceKey(TbMonday, TextBlock.TextProperty, "MondayText");
            ResourceUtils.SetDynamicResourceKey(TbTuesday, TextBlock.TextProperty, "TuesdayText");
            ResourceUtils.SetDynamicResourceKey(TbWednesday, TextBlock.TextProperty, "WednesdayText");
            ResourceUtils.SetDynamicResourceKey(TbThursday, TextBlock.TextProperty, "ThursdayText");
            ResourceUtils.SetDynamicResourceKey(TbFriday, TextBlock.TextProperty, "FridayText");
            ResourceUtils.SetDynamicResourceKey(TbSaturday, TextBlock.TextProperty, "SaturdayText");
        }

        /*
         * 基础方法
         */
        #region 
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Topmost = true;
            InitPosition();
            // Focus is queued at Background priority so it runs after the pending loading work has
            // finished.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                System.Windows.Input.Keyboard.Focus(TbFocusBox);
            }));
        }


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is no longer pressed, and those exceptions are
            // swallowed.
            try
            {
                this.DragMove();
            }
            catch (Exception){}
        }

        /// <summary>
        /// 窗口关闭
        /// </summary>
        public void Window_Closed(object sender, EventArgs e)
        {
            System.Windows.Data.BindingOperations.ClearAllBindings(this);

            ReleaseResources();
            this.Loaded -= Window_Loaded;
            this.LostFocus -= Window_LostFocus;
            this.MouseLeave -= Window_MouseLeave;
            this.Deactivated -= Window_Deactivated;
            this.MouseLeftButtonDown -= Window_MouseLeftButtonDown;
            this.Closed -= Window_Closed;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 释放资源占用
        /// </summary>
        private void ReleaseResources()
        {

        }
        #endregion

        /*
        * 功能方法
        */
        #region 
        /// <summary>
        /// 初始化数据
        /// </summary>
        public void InitData()
        {
            // InitYearMonth must run first because ShowDate reads DisplayDate to pick the month.
            InitYearMonth();
            ShowDate(ChooseDateTime);
        }

        public void ShowDialog()
        {
            InitPosition();
            this.Visibility = Visibility.Visible;
            base.ShowDialog();
        }

        private void InitPosition()
        {
            double tempLeft = this.Left;
            double tempTop = this.Top;
            // The current Left and Top are passed by reference with the window's width and actual
            // height, and the adjusted values are written back.
            MonitorHelper.ClampByPoint(ref tempLeft, ref tempTop, this.Width, this.ActualHeight);
            this.Left = tempLeft;
            this.Top = tempTop;
        }
        #endregion

        /*
         * 控件事件
         */
        #region 

        /// <summary>
        /// 初始化年月
        /// </summary>
        private void InitYearMonth()
        {
            DisplayDate = ChooseDateTime;
            TbCurrent.Text = CState.sysLanguage ? DisplayDate.ToString("yyyy年MM月") : DisplayDate.ToString("yyyy-MM");
        }

        /// <summary>
        /// Rebuilds the grid as whole Monday-to-Sunday weeks covering DisplayDate's month, padded
        /// with days from the neighbouring months. dtNow only decides which cell is highlighted.
        /// </summary>
        public void ShowDate(DateTime dtNow)
        {
            DateUniGd.Children.Clear();

            DateTime firstDay = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);
            DateTime lastDay = firstDay.AddMonths(1).AddDays(-1);

            // DayOfWeek counts Sunday as 0, so 1 - index steps back to that week's Monday, and a
            // month starting on Sunday needs -6 instead. Example: a 31-day month starting on
            // Wednesday (3) begins 2 days early, ends on Friday (5), runs 2 days past its end, and
            // gives 35 cells.
            int todayIndexWeek = (int)firstDay.DayOfWeek;
            int endIndexWeek = (int)lastDay.DayOfWeek;
            DateTime dtStart = firstDay.AddDays(1 - todayIndexWeek);
            if (todayIndexWeek == 0)
            {
                dtStart = firstDay.AddDays(-6);
            }
            DateTime dtEnd = lastDay.AddDays(7 - endIndexWeek);
            if (endIndexWeek == 0)
            {
                dtEnd = lastDay;
            }

            // One row for each 7-day step from dtStart, so the 35-cell example gives 5 rows.
            int totalRow = 0;
            for (DateTime day = dtStart; day <= dtEnd; day = day.AddDays(7))
            {
                totalRow++;
            }
            DateUniGd.Rows = totalRow;
            for (DateTime day = dtStart; day <= dtEnd; day = day.AddDays(1))
            {
                uDateGrid gd = new uDateGrid();
                gd.SetContent(day);
                gd.Tag = day;
                gd.Margin = new Thickness(0, 5, 5, 5);
                gd.Click += UDate_Click;
                // Comparing the date fields ignores dtNow's time of day. A matching padding day is
                // still marked, because this test comes before the out-of-month checks.
                if (day.Year == dtNow.Year && day.Month == dtNow.Month && day.Day == dtNow.Day)
                {
                    gd.IsNowDay();
                }
                else if (day < firstDay)
                {
                    gd.IsNotClick();
                }
                else if (day > lastDay)
                {
                    gd.IsNotClick();
                }
                // Result codes 0 and 1 each get their own 2-pixel border colour, and any other
                // code gets no border.
                holidayResult res = new CMethod().IsHoliday(day);
                if (res.res == 0)
                {
                    gd.MainBorder.BorderThickness = new Thickness(2);
                    gd.MainBorder.BorderBrush = ColorHelper.GetBrush("#45D900");
                }
                else if (res.res == 1)
                {
                    gd.MainBorder.BorderThickness = new Thickness(2);
                    gd.MainBorder.BorderBrush = ColorHelper.GetBrush("#FF8800");
                }
                else
                {
                    gd.MainBorder.BorderThickness = new Thickness(0);
                    gd.MainBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;
                }

                DateUniGd.Children.Add(gd);
            }
        }

        /// <summary>
        /// 点击选择日期
        /// </summary>
        private void UDate_Click(object sender, RoutedEventArgs e)
        {
            uDateGrid all = sender as uDateGrid;
            // The date is stored before raising the event so that handlers reading ChooseDateTime
            // see the clicked day.
            ChooseDateTime = (DateTime)all.Tag;

            RoutedEventArgs newEventArgs = new RoutedEventArgs(WinCalendarSelect.ChooseDateEvent, this);
            this.RaiseEvent(newEventArgs);

            this.Close();
        }

        /// <summary>
        /// 点击左边箭头更换上一个月
        /// </summary>
        private void LeftGd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // AddMonths clamps the day, for example turning the 31st into the 30th. ShowDate uses
            // only the year and month, so the grid is unaffected.
            DisplayDate = DisplayDate.AddMonths(-1);
            TbCurrent.Text = CState.sysLanguage ? DisplayDate.ToString("yyyy年MM月") : DisplayDate.ToString("yyyy-MM");
            ShowDate(ChooseDateTime);
        }

        /// <summary>
        /// 点击右边箭头更换下一个月
        /// </summary>
        private void RightGd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DisplayDate = DisplayDate.AddMonths(1);
            TbCurrent.Text = CState.sysLanguage ? DisplayDate.ToString("yyyy年MM月") : DisplayDate.ToString("yyyy-MM");
            ShowDate(ChooseDateTime);
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Later deactivations close the window while it is visible, and any exception from
            // Close is ignored.
            if (!IsInitShow && this.IsVisible)
            {
                try
                {
                    this.Close();
                }
                catch 
                {

                }
            }
            else
            {
                IsInitShow = false;
            }
        }

        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible)
                this.Close();
        }
        #endregion
    }
}
