/*
 * A WPF window that turns off resizing while the left mouse button is held down inside it, and
 * turns it back on when the button is released.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorroRix.View
{
    /// <summary>
    /// WinTagFloat.xaml 的交互逻辑
    /// </summary>
    public partial class WinTagFloat : Window
    {
        public WinTagFloat()
        {
            InitializeComponent();
            // Preview events tunnel from the window down, so this runs before child controls
            // handle the press.
            PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    ResizeMode = ResizeMode.NoResize;
                }
            };
            PreviewMouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                // Any NoResize mode at release becomes CanResize, whatever set it.
                if (ResizeMode == ResizeMode.NoResize)
                {
                    ResizeMode = ResizeMode.CanResize;
                }
            };
        }
    }
}
