/*
 * Draws one day cell: the day number and, when CState.sysLanguage is true, a lunar label from
 * ChineseLunisolarCalendar. The owner calls SetContent, then IsNowDay, IsNotClick, IsChoose or
 * ClearClick to style the cell. IsNotClick clears a flag, after which selection styling and clicks
 * do nothing. A click on an enabled cell highlights it and raises the bubbling Click event with
 * the cell as source.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uDateGrid.xaml 的交互逻辑
    /// </summary>
    public partial class uDateGrid
    {
        /// <summary>
        /// Only IsNotClick changes this, and nothing here sets it back to true.
        /// </summary>
        bool IsCanClick = true;
        public uDateGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 给日期赋值
        /// </summary>
        /// <param name="dt"></param>
        public void SetContent(DateTime dt)
        {
            TbDateNum.Text = dt.Day.ToString();
            TbDateZh.Text = CState.sysLanguage ? SolarToLunar(dt) : string.Empty;
        }
        private string SolarToLunar(DateTime dt)
        {
            var chineseCalendar = new System.Globalization.ChineseLunisolarCalendar();

            var sYear = chineseCalendar.GetYear(dt);
            var leapMonth = chineseCalendar.GetLeapMonth(sYear);
            var sMonth = chineseCalendar.GetMonth(dt);
            // GetMonth counts a leap month as a month of its own, giving 1 to 13, so months from
            // the leap position on are shifted down by one. With a leap month at position 5,
            // months 5 to 13 become 4 to 12, and the leap month shows its base month's name.
            if (leapMonth > 0 && sMonth >= leapMonth)
                sMonth--;
            var sDay = chineseCalendar.GetDayOfMonth(dt);

            return GetChineseDateNumber(sMonth, sDay);
        }

        private string GetChineseDateNumber(int month, int day)
        {
            // The first day of a lunar month shows the month name instead of a day label.
            if (day == 1)
            {
                switch (month)
                {
                    case 1:
                        return "正月";
                    case 2:
                        return "二月";
                    case 3:
                        return "三月";
                    case 4:
                        return "四月";
                    case 5:
                        return "五月";
                    case 6:
                        return "六月";
                    case 7:
                        return "七月";
                    case 8:
                        return "八月";
                    case 9:
                        return "九月";
                    case 10:
                        return "十月";
                    case 11:
                        return "冬月";
                    case 12:
                        return "腊月";
                }
            }


            string[] chineseNumber = {"零","初一", "初二", "初三", "初四", "初五",
              "初六", "初七", "初八", "初九", "初十", "十一", "十二", "十三", "十四",
              "十五", "十六", "十七", "十八", "十九", "二十", "廿一", "廿二", "廿三", "廿四", "廿五", "廿六", "廿七", "廿八", "廿九", "三十","三十一"};

            // Indexed directly by lunar day, 1 to 30. Entry 0 is never reached, because day 1
            // returns above for months 1 to 12.
            return chineseNumber[day];
        }

        public void IsNowDay()
        {
            // Highlights today even when the cell is disabled.
            MainBorder.Background = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        }

        public void IsNotClick()
        {
            IsCanClick = false;
            TbDateNum.Foreground = Common.ColorHelper.GetBrush("#666666");
            TbDateZh.Foreground = Common.ColorHelper.GetBrush("#666666");
            MainBorder.Cursor = Cursors.Arrow;
        }

        public void ClearClick()
        {
            // Disabled cells keep their grey look and are not reset.
            if (!IsCanClick) return;
            MainBorder.Background = Common.ColorHelper.GetBrush("#333333");
        }

        public void IsChoose()
        {
            if (!IsCanClick) return;
            MainBorder.Background = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
        }

        public void MainBorder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Disabled cells neither highlight nor raise Click.
            if (!IsCanClick) return;
            MainBorder.Background = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
            RoutedEventArgs newEventArgs = new RoutedEventArgs(uDateGrid.DayGridClickEvent, this);
            this.RaiseEvent(newEventArgs);
        }


        #region 自定义事件
        public static readonly RoutedEvent DayGridClickEvent =
                EventManager.RegisterRoutedEvent("DayGridClickEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uDateGrid));

        public event RoutedEventHandler Click
        {
            add { this.AddHandler(uDateGrid.DayGridClickEvent, value); }
            remove { this.RemoveHandler(uDateGrid.DayGridClickEvent, value); }
        }
        #endregion

    }
}
