/*
 * Lets the user pick a time of day from a grid of 24 hour cells and four quarter-hour labels, then
 * reports it through a bubbling routed event. The constructor sets the starting hour and minute,
 * either from a given time or by rounding the current time. InitData then writes the current label
 * and builds both grids from those two fields. Clicks on cells and labels update hour, currentMin
 * and the label, while the confirm area stores them in ChooseTime, raises the event and closes the
 * window. The window also closes itself when deactivated after its first deactivation, or when it
 * loses focus while visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Helper;
using LorroRix.Module;
using LorroRix.ViewCtrl;

namespace LorroRix.View
{
    /// <summary>
    /// WinTimeSelect.xaml 的交互逻辑
    /// </summary>
    public partial class WinTimeSelect : BaseWindow
    {
        /// <summary>
        /// Handlers attached through ChooseTimeClick receive this event when the confirm area is
        /// clicked; it carries no time value, so they read ChooseTime from the window.
        /// </summary>
        public static readonly RoutedEvent ChooseTimeEvent = EventManager.RegisterRoutedEvent("ChooseTimeEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));
        /// <summary>
        /// True until the first deactivation, which Window_Deactivated ignores instead of closing.
        /// </summary>
        private bool IsInitShow = true;
        private int hour;
        /// <summary>
        /// Minute kept as text, as shown in the labels, and parsed back with Convert.ToInt32 when
        /// highlighting or confirming.
        /// </summary>
        private string currentMin;
        public DateTime ChooseTime;
        public WinTimeSelect(DateTime? time=null)
        {
            InitializeComponent();
            IsInitShow = true;
            if (time == null &&time==null)
            {
                GetTime();
            }
            else
            {
                // A given time keeps its exact hour and minute; the minute is zero-padded, so 5
                // becomes "05", but it is not rounded to a quarter.
                hour = time.Value.Hour;
                currentMin = GetWholeHour(time.Value.Minute);
            }
            GdConfirm.Background = GlobalGdiResources.GetBrush("NConfirm");
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Topmost = true;
            InitPosition();
            // Focus is set at Background priority so it runs after loading and layout work, when
            // TbFocusBox can take keyboard focus.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                Keyboard.Focus(TbFocusBox);
            }));
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws when the left button is no longer pressed, so that error is
            // swallowed.
            try
            {
                this.DragMove();
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Must follow the constructor, which only sets hour and currentMin; this turns them into
        /// the label text, for example "9:00", and both grids.
        /// </summary>
        public void InitData()
        {

            TbCurrent.Text= hour.ToString() + ":" + currentMin;
            InitHourGrid();
            InitMinuteGrid();
        }

        public void ShowDialog()
        {
            InitPosition();
            this.Visibility = Visibility.Visible;
            base.ShowDialog();
        }
        /// <summary>
        /// 初始化窗口位置
        /// </summary>
        private void InitPosition()
        {
            double left = this.Left;
            double top = this.Top;
            // MonitorHelper adjusts left and top by reference using the window's Width and
            // ActualHeight, and the results are written back.
            MonitorHelper.ClampByPoint(ref left, ref top, this.Width, this.ActualHeight);

            this.Left = left;
            this.Top = top;
        }
        /// <summary>
        /// 获取当前时间
        /// </summary>
        private void GetTime()
        {

            DateTime dateTime = CMethod.GetDateTimeNow();//获取系统时间

            // Minutes 0 to 15 give the current hour at 00, 16 to 45 the next hour at 00, and 46 to
            // 59 the next hour at 30; so 10:20 gives 11:00 and 10:50 gives 11:30.
            var minV = dateTime.Minute;
            if (minV + 15 > 30 && minV + 15 <= 60)
            {
                // AddHours keeps the hour in range, so 23:50 wraps to hour 0.
                this.hour = (dateTime.AddHours(1)).Hour;
                this.currentMin = "00";
            }
            else if (minV > 45)
            {
                this.hour = (dateTime.AddHours(1)).Hour;
                this.currentMin = "30";
            }
            else if (minV > 15)
            {
                this.hour = dateTime.Hour;
                this.currentMin = "00";
            }
            else
            {
                this.hour = dateTime.Hour;
                this.currentMin = "00";
            }

        }

        private void InitHourGrid()
        {
            // One cell per hour from 0 to 23, labelled with two digits; the cell matching hour
            // starts selected, and every cell shares UTime_Click.
            for (int i = 0; i < 24; i++)
            {
                uTimeGrid uTimeGrid = new uTimeGrid();
                uTimeGrid.TbTime.Text = GetWholeHour(i); ;
                uTimeGrid.Click += UTime_Click;
                if (i == hour)
                {
                    uTimeGrid.IsChoose();
                }
                HourUniGd.Children.Add(uTimeGrid);
            }
        }

        private void InitMinuteGrid()
        {
            // Only a label for an exact quarter is highlighted; any other minute leaves all four
            // labels in their default color.
            if (Convert.ToInt32(currentMin) == 0)
            {
                TbZero.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 136, 8));
            }
            else if (Convert.ToInt32(currentMin) == 15)
            {

                TbOne.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 136, 8));
            }
            else if (Convert.ToInt32(currentMin) == 30)
            {
                TbThird.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 136, 8));
            }
            else if (Convert.ToInt32(currentMin) == 45)
            {
                TbFour.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 136, 8));

            }
        }

        private void UTime_Click(object sender, RoutedEventArgs e)
        {
            uTimeGrid grid = sender as uTimeGrid;
            // Every cell is cleared before the clicked one is marked, so only the clicked cell
            // stays selected.
            foreach (var item in HourUniGd.Children)
            {
                uTimeGrid gridt = item as uTimeGrid;
                gridt.ClearClick();
            }
            grid.IsChoose();
            // Cell text is two-digit, so "07" parses to 7.
            hour = Convert.ToInt32(grid.TbTime.Text);
            TbCurrent.Text = grid.TbTime.Text +":" + currentMin;
        }
        /// <summary>
        /// 获取整点时间
        /// </summary>
        /// <param name="hour"></param>
        /// <returns></returns>
        private string GetWholeHour(int hour)
        {
            if (hour < 10)
            {
                return "0" + hour;
            }
            else
            {
                return hour.ToString();
            }
        }
        private void Minute_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            // The label text itself becomes the minute, so it must parse as an integer when
            // confirming.
            this.currentMin = textBlock.Text;
            TbCurrent.Text = hour.ToString() + ":" + currentMin;
            // The clicked label gets the highlight brush and the other three turn white.
            if (sender == TbZero)
            {
                TbZero.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 136, 8));
                TbOne.Foreground = Brushes.White;
                TbThird.Foreground = Brushes.White;
                TbFour.Foreground = Brushes.White;
            }
            else if (sender == TbOne)
            {
                TbZero.Foreground = Brushes.White;
                TbOne.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 136, 8));
                TbThird.Foreground = Brushes.White;
                TbFour.Foreground = Brushes.White;

            }
            else if (sender == TbThird)
            {
                TbZero.Foreground = Brushes.White;
                TbOne.Foreground = Brushes.White;
                TbThird.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 136, 8));
                TbFour.Foreground = Brushes.White;

            }
            else if (sender == TbFour)
            {
                TbZero.Foreground = Brushes.White;
                TbOne.Foreground = Brushes.White;
                TbThird.Foreground = Brushes.White;
                TbFour.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 136, 8));

            }

        }
        public event RoutedEventHandler ChooseTimeClick
        {

            add { AddHandler(ChooseTimeEvent, value); }

            remove { RemoveHandler(ChooseTimeEvent, value); }
        }

        private void GdConfirm_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only hour and minute matter here: the date part is fixed and seconds are zero. The
            // DateTime constructor throws for an hour outside 0 to 23 or a minute outside 0 to 59.
            ChooseTime = new DateTime(1970,1,1, hour, Convert.ToInt32(currentMin), 0);
            var chooseEvent = new RoutedEventArgs(WinTimeSelect.ChooseTimeEvent, this);
            // The event is raised before Close, so handlers can read ChooseTime while the window
            // is still open.
            RaiseEvent(chooseEvent);

            this.Close();
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // The first deactivation only clears IsInitShow; any later one closes the window if it
            // is visible, so clicking elsewhere dismisses the picker.
            if (!IsInitShow&&this.IsVisible)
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

        /// <summary>
        /// Losing focus closes the window as well, but only while it is visible.
        /// </summary>
        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.IsVisible)
            {
               this.Close();
            }
          
        }
    }
}
