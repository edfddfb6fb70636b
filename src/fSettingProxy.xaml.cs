/*
 * Lets the user pick one of three proxy modes: none, the proxy returned by
 * ProxyHelper.GetIERegeditProxy, or an address and port they type in. Clicking a check box makes
 * it the only checked one, records the mode in flag and shows the input canvas only for the typed
 * option. The confirm handler turns flag into a proxy string for ProxyHelper.InternetSetOption and
 * then hides the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Helper;

namespace LorroRix
{
    /// <summary>
    /// fSettingProxy.xaml 的交互逻辑
    /// </summary>
    public partial class fSettingProxy : Window
    {
        /// <summary>
        /// Mode read by btnsClick: 0 none, 1 registry proxy, 2 typed. It starts at 0, so confirming
        /// before any click passes an empty string.
        /// </summary>
        public int flag = 0;
        public fSettingProxy()
        {
            InitializeComponent();
        }

        private void myChkClick(object sender, MouseButtonEventArgs e)
        {
            myCheckBox[] radios = new[] { mychkNone, mychkIE, mychkUser };
            var target = sender as myCheckBox;
            // Unchecks every box except the sender, so the three boxes act like radio buttons.
            foreach (var radio in radios)
            {
                if (target == radio)
                {
                    target.IsChecked = true;
                    continue;
                }
                radio.IsChecked = false;
            }

            if (sender == this.mychkNone)
            {
                flag = 0;
                canvas.Visibility = Visibility.Hidden;
            }
            if (sender == this.mychkIE)
            {
                flag = 1;
                canvas.Visibility = Visibility.Hidden;
            }
            if (sender == this.mychkUser)
            {
                flag = 2;
                canvas.Visibility = Visibility.Visible;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            try
            {
                // DragMove throws if the left button is not held down, and that exception is
                // swallowed.
                this.DragMove();
            }
            catch (Exception ex)
            {
            }
        }

        private void btnsClick(object sender, RoutedEventArgs e)
        {
            switch (flag)
            {
                case 0:
                    ProxyHelper.InternetSetOption(string.Empty);
                    break;
                case 1:
                    var proxy = ProxyHelper.GetIERegeditProxy();
                    // When no proxy is found, InternetSetOption is not called and the current
                    // setting is left as it is.
                    if (proxy.Item1)
                    {
                        ProxyHelper.InternetSetOption(proxy.Item2);
                    }
                    break;
                case 2:
                    var url = (tboxUrl.Text ?? string.Empty).Trim();
                    var port = (tboxPort.Text ?? string.Empty).Trim();
                    ProxyHelper.InternetSetOption(string.IsNullOrEmpty(url) ? string.Empty : (string.IsNullOrEmpty(port) ? url : url + ":" + port));
                    break;
            }
            // Hide keeps the instance, so flag and the typed text are still there if the window is
            // shown again.
            this.Hide();
        }
    }
}
