/*
 * Shows a small tab docked to one edge of the screen in place of a larger window:
 * SetSorptionLocation sizes and places the tab, fills in its caption and hides the larger window.
 * Moving the mouse onto the tab shows and activates that window again while hiding the tab. The
 * tab stays topmost, and closing it drops its reference to the larger window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace LorroRix.View
{
    /// <summary>
    /// WinSorption.xaml 的交互逻辑
    /// </summary>
    public partial class WinSorption : Window
    {
        /// <summary>
        /// The window that this tab replaces on screen; it is hidden while the tab shows and
        /// restored on mouse enter.
        /// </summary>
        private Window window;
        public WinSorption(Window win)
        {
            InitializeComponent();
            window = win;
            this.Topmost = true;
        }
 
        /// <summary>
        /// Hovering over the tab makes the stored window visible and activates it. The tab then
        /// hides itself, even if that fails or the reference has been cleared.
        /// </summary>
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                if (window != null)
                {
                    window.Visibility = Visibility.Visible;
                    window.Activate();
                }
            }
            catch
            {

            }
            this.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Clearing the reference makes a later mouse enter leave the stored window alone.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            window = null;
        }
        /// <summary>
        /// 设置吸附类型
        /// </summary>
        /// <param name="value">0为左，1为上，2为右，3为下</param>
        public void SetSorptionLocation(int value,double left,double top,string name)
        {

            // The monitor is chosen from the stored window's handle, so the tab lands on the same
            // screen as that window.
            var screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(window).Handle);

            double dpiRatio = 1.0;
            if (window != null)
            {
                var source = PresentationSource.FromVisual(window);
                if (source != null)
                {
                    // M11 is the horizontal scale from WPF units to device pixels, for example 1.5
                    // at 144 DPI; it stays 1.0 when the window has no presentation source yet.
                    dpiRatio = source.CompositionTarget.TransformToDevice.M11;
                }
            }
            // Screen reports its working area in device pixels, while Left and Top are in WPF
            // units, so each edge is divided by the ratio; a right edge of 1920 at ratio 1.5
            // becomes 1280.
            double screenLeft = screen.WorkingArea.Left / dpiRatio;
            double screenTop = screen.WorkingArea.Top / dpiRatio;
            double screenRight = screen.WorkingArea.Right / dpiRatio;
            double screenBottom = screen.WorkingArea.Bottom / dpiRatio;

            // Each case shows only its own grid and caption and places a strip against one edge.
            // Left and right get a 24 by 120 strip, top and bottom a 120 by 24 strip, each keeping
            // the passed left or top for the other axis. The stored window is then hidden; any
            // other value only looks up the screen.
            switch (value)
            {
                case 0:
                    this.Width = 24;
                    this.Height = 120;
                    GridLeft.Visibility = Visibility.Visible;
                    GridTop.Visibility = Visibility.Hidden;
                    GridRight.Visibility = Visibility.Hidden;
                    GridBottom.Visibility = Visibility.Hidden;
                    LeftName.Text = name;
                    this.Left = screenLeft;
                    this.Top = top;
                    this.Visibility = Visibility.Visible;
                    window.Visibility = Visibility.Hidden;



                    break;
                case 1:
                    this.Width = 120;
                    this.Height = 24;
                    GridLeft.Visibility = Visibility.Hidden;
                    GridTop.Visibility = Visibility.Visible;
                    GridRight.Visibility = Visibility.Hidden;
                    GridBottom.Visibility = Visibility.Hidden;
                    TopName.Text = name;
                    this.Left = left;
                    this.Top = screenTop;
                    this.Visibility = Visibility.Visible;
                    window.Visibility = Visibility.Hidden;


                    break;
                case 2:
                    this.Width = 24;
                    this.Height = 120;
                    GridLeft.Visibility = Visibility.Hidden;
                    GridTop.Visibility = Visibility.Hidden;
                    GridRight.Visibility = Visibility.Visible;
                    GridBottom.Visibility = Visibility.Hidden;
                    RightName.Text = name;
                    // Right and bottom tabs are pulled in by their own size so they sit inside the
                    // working area: with a right edge of 1280, the tab's Left is 1256.
                    this.Left = screenRight - this.Width;
                    this.Top = top;
                    this.Visibility = Visibility.Visible;
                    window.Visibility = Visibility.Hidden;
                    // Only the right case moves the stored window as well, flush against the right
                    // edge, so it reappears there when the tab is hovered.
                    window.Left = screenRight - window.Width;

                    break;
                case 3:
                    this.Width = 120;
                    this.Height = 24;
                    GridLeft.Visibility = Visibility.Hidden;
                    GridTop.Visibility = Visibility.Hidden;
                    GridRight.Visibility = Visibility.Hidden;
                    GridBottom.Visibility = Visibility.Visible;
                    BottomName.Text = name;
                    this.Left = left;
                    this.Top = screenBottom - this.Height;
                    this.Visibility = Visibility.Visible;
                    window.Visibility= Visibility.Hidden;
                    break;
            }

        }
        /// <summary>
        /// 设置是否显示
        /// </summary>
        /// <param name="visibility"></param>
        public void SetVisible(Visibility visibility)
        {
            this.Visibility = visibility;
        }
    }
}
