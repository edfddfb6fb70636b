/*
 * A form for entering a countdown item, made of a text and a date picked from a pop-up month
 * calendar, which it saves through CState.appData.appListData on commit. choose_date holds the
 * picked date (null when there is none) and DisplayDate holds the month the calendar shows. The
 * calendar handlers move DisplayDate, rebuild the grid through ShowDate, and set choose_date and
 * TbChoose when a day is clicked or the calendar is closed. OpenCalendar and CloseCalendar bubble
 * to the host when the pop-up opens or closes, and a resize to zero height resets the whole form.
 */
using Panuon.WPF.UI;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uCountdownInput.xaml 的交互逻辑
    /// </summary>
    public partial class uCountdownInput : UserControl
    {
        public uCountdownInput()
        {
            InitializeComponent();
            GdCalendar.Background = GlobalGdiResources.GetBrush("calendar");
            GdCommit.Background = GlobalGdiResources.GetBrush("NCommit");
            LeftGd.Background = GlobalGdiResources.GetBrush("cal_left");
            RightGd.Background = GlobalGdiResources.GetBrush("cal_right");
            GdClose.Background = GlobalGdiResources.GetBrush("NClose");
            // The date label starts as a localized prompt through a dynamic resource key. It
            // follows language changes until a date is written into Text, which replaces the
            // resource reference.
            TbChoose.SetDynamicResourceKey(TextBlock.TextProperty, "ChooseCalendarText");
            TextBoxHelper.SetWatermarkForeground(TxtContent, System.Windows.Media.Brushes.White);
            TextBoxHelper.SetWatermark(TxtContent, ResourceUtils.GetResource("TodoContentWatermark"));
        }
        #region 路由事件
        public static readonly RoutedEvent OpenCalendarEvent = EventManager.RegisterRoutedEvent("OpenCalendar", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler OpenCalendar
        {
            add { this.AddHandler(OpenCalendarEvent, value); }
            remove { this.RemoveHandler(OpenCalendarEvent, value); }
        }
        public static readonly RoutedEvent CloseCalendarEvent = EventManager.RegisterRoutedEvent("CloseCalendar", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler CloseCalendar
        {
            add { this.AddHandler(CloseCalendarEvent, value); }
            remove { this.RemoveHandler(CloseCalendarEvent, value); }
        }
        public static readonly RoutedEvent CloseCountdownInpputEvent = EventManager.RegisterRoutedEvent("CloseCountdownInpput", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        public event RoutedEventHandler CloseCountdownInpput
        {
            add { this.AddHandler(CloseCountdownInpputEvent, value); }
            remove { this.RemoveHandler(CloseCountdownInpputEvent, value); }
        }
        #endregion

        /// <summary>
        /// Lets the host set the date from outside. It fills choose_date and TbChoose as a day
        /// click does, but it neither closes the calendar nor raises an event. The white foreground
        /// clears the red that a failed commit may have set.
        /// </summary>
        public void UpdateChooseDate(DateTime dateTime)
        {
            choose_date = dateTime;
            TbChoose.Foreground = System.Windows.Media.Brushes.White;
            TbChoose.Text = dateTime.ToString("yyyy-MM-dd");
        }

        private void uCountdownInput_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A height of zero is treated as the form being hidden. The text, watermark colour,
            // date label and picked date are reset and the calendar is collapsed, so the next
            // showing starts empty.
            if (e.NewSize.Height == 0)
            {
                TxtContent.Text = string.Empty;
                TextBoxHelper.SetWatermarkForeground(TxtContent, System.Windows.Media.Brushes.White);
                TbChoose.Foreground = System.Windows.Media.Brushes.White;
                TbChoose.SetDynamicResourceKey(TextBlock.TextProperty, "ChooseCalendarText");
                TextBoxHelper.SetWatermark(TxtContent, ResourceUtils.GetResource("TodoContentWatermark"));
                choose_date = null;
                GdChooseCalendar.Visibility = Visibility.Collapsed;
                // Moving focus to dummyButton and clearing the focused element in TxtContent's
                // focus scope takes the caret out of the text box before it is disabled. This
                // keeps it from holding keyboard focus while it is hidden.
                dummyButton.Focus();
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(TxtContent), null);
                TxtContent.IsEnabled = false;
            }
            else
            {
                // When shown again, the text box is re-enabled, but focus is still moved away so
                // that it does not take the keyboard on its own.
                TextBoxHelper.SetWatermark(TxtContent, ResourceUtils.GetResource("TodoContentWatermark"));
                TxtContent.IsEnabled = true;
                dummyButton.Focus();
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(TxtContent), null);
            }            
        }

        #region 日历
        /// <summary>
        /// The month the calendar grid shows. ShowDate uses only its year and month.
        /// </summary>
        private DateTime DisplayDate;
        /// <summary>
        /// The picked date, where null means none. Commit rejects null, and GdClose replaces it
        /// with DisplayDate.
        /// </summary>
        private DateTime? choose_date;
        private void ChooseCalendar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // With no date picked, the calendar opens on the current month from
            // CMethod.GetDateTimeNow; otherwise it opens on the month of the picked date.
            // TbCurrent shows "yyyy年MM月" when CState.sysLanguage is true and "yyyy-MM" otherwise.
            if (choose_date == null)
            {
                DisplayDate = CMethod.GetDateTimeNow();
                TbCurrent.Text = CState.sysLanguage ? DisplayDate.ToString("yyyy年MM月") : DisplayDate.ToString("yyyy-MM");
                ShowDate(DisplayDate);
            }
            else if (choose_date != null && choose_date.HasValue)
            {
                DisplayDate = choose_date.Value;
                TbCurrent.Text = CState.sysLanguage ? DisplayDate.ToString("yyyy年MM月") : DisplayDate.ToString("yyyy-MM");
                ShowDate(DisplayDate);
            }
            // The weekday header is cleared and rebuilt on each opening, so the cells do not pile
            // up.
            SetDateHeader();
            GdChooseCalendar.Visibility = Visibility.Visible;
            RoutedEventArgs eventArgs = new RoutedEventArgs(OpenCalendarEvent, this);
            RaiseEvent(eventArgs);
            // Marking the event handled stops the mouse click from bubbling on to parent elements.
            e.Handled = true;
        }

        /// <summary>
        /// Adds seven header cells, Monday first, to match ShowDate, where each row starts on a
        /// Monday. The order of the Add calls sets the columns, not the variable names.
        /// </summary>
        private void SetDateHeader()
        {
            DateHeaderUniGd.Children.Clear();
            uDateHeader door4 = new uDateHeader();
            door4.SetDynamicResourceKey(uDateHeader.TextProperty, "MondayText");
            uDateHeader door5 = new uDateHeader();
            door5.SetDynamicResourceKey(uDateHeader.TextProperty, "TuesdayText");
            uDateHeader door6 = new uDateHeader();
            door6.SetDynamicResourceKey(uDateHeader.TextProperty, "WednesdayText");
            uDateHeader door7 = new uDateHeader();
            door7.SetDynamicResourceKey(uDateHeader.TextProperty, "ThursdayText");
            uDateHeader door8 = new uDateHeader();
            door8.SetDynamicResourceKey(uDateHeader.TextProperty, "FridayText");
            uDateHeader door1 = new uDateHeader();
            door1.SetDynamicResourceKey(uDateHeader.TextProperty, "SaturdayText");
            uDateHeader door2 = new uDateHeader();
            door2.SetDynamicResourceKey(uDateHeader.TextProperty, "SundayText");
            DateHeaderUniGd.Children.Add(door4);
            DateHeaderUniGd.Children.Add(door5);
            DateHeaderUniGd.Children.Add(door6);
            DateHeaderUniGd.Children.Add(door7);
            DateHeaderUniGd.Children.Add(door8);
            DateHeaderUniGd.Children.Add(door1);
            DateHeaderUniGd.Children.Add(door2);
        }

        /// <summary>
        /// The month drawn comes from the DisplayDate field, so callers set DisplayDate before
        /// calling.
        /// </summary>
        public void ShowDate(DateTime dtNow)
        {
            DateUniGd.Children.Clear();

            DateTime first = new DateTime(DisplayDate.Year, DisplayDate.Month, 1);
            DateTime last = first.AddMonths(1).AddDays(-1);

            int iWeek = (int)first.DayOfWeek;
            int lWeek = (int)last.DayOfWeek;

            // DayOfWeek counts Sunday as 0, so the shift back to Monday is 6 days for Sunday and
            // DayOfWeek - 1 otherwise, and the end is pushed forward to the next Sunday. Example:
            // if the 1st is a Wednesday (3), the start goes back 2 days; if the last day is a
            // Friday (5), the end moves forward 2 days.
            DateTime startDate = first.AddDays(0 - (iWeek == 0 ? 6 : iWeek - 1));
            DateTime endDate = last.AddDays(lWeek == 0 ? 0 : 7 - lWeek);

            // Counts weeks by stepping seven days from startDate while the date is on or before
            // endDate. Because the span runs in whole Monday-to-Sunday weeks, a 35-day span gives
            // steps at 0, 7, 14, 21 and 28, which is 5 rows.
            int rows = 0;
            for (DateTime i = startDate; i <= endDate; i = i.AddDays(7))
            {
                rows += 1;
            }

            DateUniGd.Rows = rows;

            for (DateTime i = startDate; i <= endDate; i = i.AddDays(1))
            {
                uDateItem uDate = new uDateItem();
                uDate.SetContent(i);
                uDate.Tag = i;
                uDate.Margin = new System.Windows.Thickness(0, 5, 5, 5);
                // Every cell gets UDate_Click. The grid is cleared on each rebuild, so the old
                // cells are dropped along with their handlers.
                uDate.Click += UDate_Click;
                DateTime dateTimeNow = CMethod.GetDateTimeNow();
                // Today is checked first, so a day from a neighbouring month that is today gets
                // IsNowDay rather than IsNotClick. Other days before first or after last get
                // IsNotClick.
                if (i.Year == dateTimeNow.Year && i.Month == dateTimeNow.Month && i.Day == dateTimeNow.Day)
                {
                    uDate.IsNowDay();
                }
                else if (i < first)
                {
                    uDate.IsNotClick();
                }
                else if (i > last)
                {
                    uDate.IsNotClick();
                }
                // A res of 0 draws a 2-pixel green border, a res of 1 draws an orange one, and any
                // other value draws no border.
                holidayResult holidayResult = new CMethod().IsHoliday(i);
                if (holidayResult.res == 0)
                {
                    uDate.MainBorder.BorderThickness = new System.Windows.Thickness(2);
                    uDate.MainBorder.BorderBrush = (System.Windows.Media.Brush)ColorHelper.GetBrush("#45D900");
                }
                else if (holidayResult.res == 1)
                {
                    uDate.MainBorder.BorderThickness = new System.Windows.Thickness(2);
                    uDate.MainBorder.BorderBrush = (System.Windows.Media.Brush)ColorHelper.GetBrush("#FF8800");
                }
                else
                {
                    uDate.MainBorder.BorderThickness = new System.Windows.Thickness(0);
                    uDate.MainBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;
                }
                DateUniGd.Children.Add(uDate);
            }
        }

        private void UDate_Click(object sender, RoutedEventArgs e)
        {
            // Tag holds the cell's DateTime, set in ShowDate. The as-cast expects this handler to
            // be attached only to uDateItem cells.
            uDateItem dateItem = sender as uDateItem;
            choose_date = (DateTime)dateItem.Tag;
            // Writes the date as yyyy-MM-dd, the same text Commit later passes on, then closes the
            // calendar and tells the host.
            TbChoose.Text = choose_date.Value.ToString("yyyy-MM-dd");
            GdChooseCalendar.Visibility = Visibility.Collapsed;
            RoutedEventArgs eventArgs = new RoutedEventArgs(CloseCalendarEvent, this);
            RaiseEvent(eventArgs);
            e.Handled = true;
        }

        private void LeftGd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Month steps change only DisplayDate, and choose_date stays as it was until a day is
            // clicked. AddMonths clamps the day to the target month's length, which does not
            // matter to ShowDate.
            DisplayDate = DisplayDate.AddMonths(-1);
            TbCurrent.Text = CState.sysLanguage ? DisplayDate.ToString("yyyy年MM月") : DisplayDate.ToString("yyyy-MM");
            ShowDate(DisplayDate);
        }

        private void RightGd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DisplayDate = DisplayDate.AddMonths(1);
            TbCurrent.Text = CState.sysLanguage ? DisplayDate.ToString("yyyy年MM月") : DisplayDate.ToString("yyyy-MM");
            ShowDate(DisplayDate);
        }

        private void GdClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Closing without a pick takes DisplayDate as the chosen date. On first opening that
            // is the current date and time; after month steps, it keeps the same day number,
            // clamped by AddMonths. TbChoose shows only the date part.
            if (choose_date == null)
            {
                choose_date = DisplayDate;
                TbChoose.Text = DisplayDate.ToString("yyyy-MM-dd");
            }
            GdChooseCalendar.Visibility = Visibility.Collapsed;
            RoutedEventArgs eventArgs = new RoutedEventArgs(CloseCalendarEvent, this);
            RaiseEvent(eventArgs);
            e.Handled = true;
        }
        #endregion

        private void Commit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Text that is blank or only whitespace is cleared and the watermark turned red.
            // Either check returns before anything is saved.
            if (string.IsNullOrEmpty(TxtContent.Text.Trim()))
            {
                TxtContent.Text = string.Empty;
                TextBoxHelper.SetWatermarkForeground(TxtContent, System.Windows.Media.Brushes.Red);
                e.Handled = true;
                return;
            }

            // A missing date turns the date label red instead, and the typed text is kept.
            if (choose_date == null)
            {
                TbChoose.Foreground = System.Windows.Media.Brushes.Red;
                e.Handled = true;
                return;
            }

            // The trimmed text and TbChoose.Text, not choose_date, go to CreateCountdownList, so
            // the saved date is the yyyy-MM-dd text. The host's plugin list and calendar filter
            // are then refreshed.
            CState.appData.appListData.CreateCountdownList(TxtContent.Text.Trim(), TbChoose.Text);
            CState.windowControl.RefreshPluginListData();
            CState.windowControl.UpdateWinCalenderFilter(false);
            // After saving, the text and date are cleared and the label goes back to its prompt
            // resource, ready for the next item.
            TxtContent.Text = string.Empty;
            choose_date = null;
            TbChoose.SetDynamicResourceKey(TextBlock.TextProperty, "ChooseCalendarText");
            e.Handled = true;
        }
    }
}
