/*
 * Shows a scrolling notice text and, when a link is supplied, opens that link on click.
 * SetNoticeData restarts the animation from 220, stores the link and shows a hand cursor only when
 * a link exists; while the stored link is empty, the click handler does nothing.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uNoticeBar.xaml 的交互逻辑
    /// </summary>
    public partial class uNoticeBar : UserControl
    {
        string linkUrl = string.Empty;

        public uNoticeBar()
        {
            InitializeComponent();
        }

        public void SetNoticeData(string content, string url = null)
        {
            doubleAni.From = 220;
            scrollingTextBlock.Text = content;
            if (string.IsNullOrEmpty(url))
            {
                linkUrl = string.Empty;
                scrollingTextBlock.Cursor = Cursors.Arrow;
            }
            else
            {
                linkUrl = url;
                scrollingTextBlock.Cursor = Cursors.Hand;
            }
        }

        private void scrollingTextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(linkUrl))
            {
                var psi = new ProcessStartInfo(linkUrl)
                {
                    UseShellExecute = true
                };
                // UseShellExecute makes the shell open the link with its default handler, such as
                // a browser for a web address.
                Process.Start(psi);
            }
        }
    }
}
