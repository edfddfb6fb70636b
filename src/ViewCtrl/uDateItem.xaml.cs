/*
 * Renders a single calendar day: the day number and, only in Chinese mode (CState.sysLanguage),
 * its lunar-calendar label. Callers fill it with SetContent and style it with IsNowDay,
 * IsNotClick, IsChoose or ClearClick. Once IsNotClick runs, the cell ignores selection styling and
 * mouse clicks for the rest of its life. Clicking an enabled cell turns it orange and raises the
 * bubbling Click event, with the cell itself as the source.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uDateItem.xaml 的交互逻辑
    /// </summary>
    public partial class uDateItem
    {
        /// <summary>
        /// Cleared by IsNotClick. No method here restores it to true.
        /// </summary>
        bool IsCanClick = true;

        public uDateItem()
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
            // ChineseLunisolarCalendar numbers a leap month as an extra month, 1 to 13 in a leap
            // year. Months at or after the leap position drop by one. If the leap month is at
            // position 7, positions 7 to 13 map to 6 to 12, so the leap month takes its base
            // month's name.
            if (leapMonth > 0 && sMonth >= leapMonth)
                sMonth--;
            var sDay = chineseCalendar.GetDayOfMonth(dt);

            return GetChineseDateNumber(sMonth, sDay);
        }

        private string GetChineseDateNumber(int month, int day)
        {
            // On lunar day 1 the label is the month name instead of a day name.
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

            // Lunar days run 1 to 30, used as the array index. Index 0 is unused, since day 1 has
            // already returned for every month from 1 to 12.
            return chineseNumber[day];
        }

        public void IsNowDay()
        {
            // Applies the orange highlight without checking IsCanClick.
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
            // A disabled cell stays grey instead of being reset to the dark background.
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
            // A disabled cell neither turns orange nor raises Click.
            if (!IsCanClick) return;
            MainBorder.Background = new SolidColorBrush(Color.FromArgb(255, 255, 136, 8));
            RoutedEventArgs newEventArgs = new RoutedEventArgs(uDateItem.DayGridClickEvent, this);
            this.RaiseEvent(newEventArgs);
        }


        #region 自定义事件
        public static readonly RoutedEvent DayGridClickEvent =
                EventManager.RegisterRoutedEvent("DayGridClickEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uDateItem));

        public event RoutedEventHandler Click
        {
            add { this.AddHandler(uDateItem.DayGridClickEvent, value); }
            remove { this.RemoveHandler(uDateItem.DayGridClickEvent, value); }
        }
        #endregion

    }
}
