/*
 * Provides a small tab that stands in for the main window while it is docked against a screen
 * edge. SetLocal picks the edge, sizes the tab, places it on the work area of the monitor under
 * the cursor and hides the main window. Moving the mouse onto the tab reverses this: the main
 * window is shown again and the tab is hidden.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace LorroRix
{
    /// <summary>
    /// 吸附
    /// </summary>
    public partial class frmSorption : Window
    {
        private Window fmain;
        public frmSorption(Window fmain)
        {
            InitializeComponent();
            this.fmain = fmain;
        }
        /// <summary>
        /// value picks the edge: 0 is left, 1 is top and 2 is right; any other value changes
        /// nothing. left is used only for the top edge, and top only for the left and right edges,
        /// so the tab keeps the main window's position along that edge.
        /// </summary>
        public void SetLocal(int value, double left, double top)
        {
            // The monitor is chosen from the cursor position rather than from the main window, so
            // with several screens the tab lands on the monitor the pointer is over.
            var sc = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y));
            // The work area is in physical pixels; Left and Top are device-independent units.
            Rect workArea = new Rect(sc.WorkingArea.X, sc.WorkingArea.Y, sc.WorkingArea.Width, sc.WorkingArea.Height);
            var source = PresentationSource.FromVisual(fmain);
            // If the main window has no presentation source, the rectangle stays in pixels. For
            // example, at 150% scaling a work area 1920 pixels wide becomes 1280 units.
            if (source != null && source.CompositionTarget != null)
                workArea.Transform(source.CompositionTarget.TransformFromDevice);
            switch (value)
            {
                case 0: //left
                    this.Width = 24;
                    this.Height = 120;
                    gridLeft.Visibility = Visibility.Visible;
                    gridTop.Visibility = Visibility.Hidden;
                    gridRight.Visibility = Visibility.Hidden;
                    this.Left = workArea.Left;
                    this.Top = top;
                    this.Visibility = Visibility.Visible;
                    fmain.Visibility = Visibility.Hidden;
                    break;
                case 1: //top
                    this.Width = 120;
                    this.Height = 24;
                    gridLeft.Visibility = Visibility.Hidden;
                    gridTop.Visibility = Visibility.Visible;
                    gridRight.Visibility = Visibility.Hidden;
                    this.Left = left;
                    this.Top = workArea.Top;
                    this.Visibility = Visibility.Visible;
                    fmain.Visibility = Visibility.Hidden;
                    break;
                case 2: //right
                    this.Width = 24;
                    this.Height = 120;
                    gridLeft.Visibility = Visibility.Hidden;
                    gridTop.Visibility = Visibility.Hidden;
                    gridRight.Visibility = Visibility.Visible;
                    // Width was set to 24 just above, so the tab's right side meets the right edge
                    // of the work area. For a work area 1280 units wide starting at 0, Left is
                    // 1256.
                    this.Left = workArea.Right - this.Width;
                    this.Top = top;
                    this.Visibility = Visibility.Visible;
                    fmain.Visibility = Visibility.Hidden;
                    break;
            }
        }
        public void SetVisible(Visibility v)
        {
            this.Visibility = v;
        }
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            // The main window is restored as soon as the pointer reaches the tab, and the tab then
            // hides itself.
            fmain.Visibility = Visibility.Visible;
            this.Visibility = Visibility.Hidden;
        }
    }
}
