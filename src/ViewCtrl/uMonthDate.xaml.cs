/*
 * Builds a one-month grid of day cells for a given date and tracks which day the user picks.
 * CreateMonthDate rebuilds the grid, marks the given day as checked and stores it in
 * ChooseDateTime. Clicking a cell unchecks every other cell, copies the cell's date from its Tag
 * into ChooseDateTime and raises the bubbling MonthDayClick event, so a parent can read the new
 * date.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using OtherPro.ViewCtr;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uMonthDate.xaml 的交互逻辑
    /// </summary>
    public partial class uMonthDate : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Bubbling event raised by a day-cell click with this control as the source; listeners
        /// read ChooseDateTime after it fires.
        /// </summary>
        public static readonly RoutedEvent MonthDayClickEvent = EventManager.RegisterRoutedEvent("MonthDayClickEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public DateTime ChooseDateTime;
        public uMonthDate()
        {
            InitializeComponent();
        }

        public void CreateMonthDate(DateTime? dateTime)
        {
            // A null argument falls back to the current time from CMethod, so the grid then shows
            // the current month.
            DateTime mTime = CMethod.GetDateTimeNow();
            if (dateTime is DateTime aDt)
            {
                mTime = aDt;
            }
            ChooseDateTime = mTime;
            // Clearing first lets the method be called again to switch months without stacking old
            // cells.
            DateUniGd.Children.Clear();
            DateTime firstDate = new DateTime(mTime.Year, mTime.Month, 1);
            DateTime lastDate = firstDate.AddMonths(1).AddDays(-1);
            var RowNum = 0;
            // Counts seven-day steps from the 1st to the last day: a 31-day month hits 1, 8, 15,
            // 22 and 29 for 5 rows, and a 28-day month gets 4 rows.
            for (DateTime d = firstDate; d <= lastDate; d = d.AddDays(7))
            {
                RowNum++;
            };
            DateUniGd.Rows = RowNum;
            for (DateTime d = firstDate; d <= lastDate; d = d.AddDays(1))
            {
                uBorderTextBlockForDate BtDate = new uBorderTextBlockForDate()
                {
                    Text = d.Day.ToString(),
                    IsChecked = mTime.Year == d.Year && mTime.Month == d.Month && mTime.Day == d.Day,
                    Tag = d,
                    Cursor = Cursors.Hand,
                    Margin = new Thickness(3, 10, 0, 0),
                    Height = 24,
                    Width = 24
                };
                BtDate.PreviewMouseLeftButtonDown += (s, e) =>
                {
                    ClearChooseDate();
                    BtDate.IsChecked = true;
                    ChooseDateTime = (DateTime)BtDate.Tag;
                    RoutedEventArgs eventArgs = new RoutedEventArgs(MonthDayClickEvent, this);
                    this.RaiseEvent(eventArgs);
                };
                DateUniGd.Children.Add(BtDate);
            }
        }

        public event RoutedEventHandler MonthDayClick     // 新增一个MonthDayClick来对应前面定义的路由事件MonthDayClickEvent
        {
            add { this.AddHandler(MonthDayClickEvent, value); }
            remove { this.RemoveHandler(MonthDayClickEvent, value); }
        }
        public void ClearChooseDate()
        {
            foreach (var item in DateUniGd.Children)
            {
                if (item is uBorderTextBlockForDate dateItem)
                {
                    dateItem.IsChecked = false;
                }
            }
        }
    }
}
