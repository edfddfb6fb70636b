/*
 * Shows the details of one list entry: its content, an optional remind text, and begin and end
 * times formatted as month-day hour:minute. Show fills the fields and makes the window visible, so
 * one window can be reused for different items.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Model;

namespace LorroRix.View
{
    /// <summary>
    /// WinCalendarTips.xaml 的交互逻辑
    /// </summary>
    public partial class WinCalendarTips : Window
    {
        public WinCalendarTips()
        {
            InitializeComponent();

            // Resizing is switched off while the left button is held and restored on release.
            this.PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                    this.ResizeMode = ResizeMode.NoResize;
            };

            this.PreviewMouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                if (this.ResizeMode == ResizeMode.NoResize)
                    this.ResizeMode = ResizeMode.CanResize;
            };
        }

        /// <summary>
        /// A null item changes nothing and leaves the window as it was.
        /// </summary>
        public void Show(ModelList item)
        {
           if(item!= null)
           {
                taskContent.Text = item.content;
                // The remind panel is hidden when remindText is null or empty.
                if (String.IsNullOrEmpty(item.remindText))
                    remindPanel.Visibility = Visibility.Collapsed;
                else
                {
                    remindPanel.Visibility = Visibility.Visible;
                    remindTb.Text = item.remindText;
                }
                
                // The begin and end texts are cleared when a time is missing, so an earlier
                // item's time does not show.
                if(item.begin_time != null)
                {
                    if(item.begin_time != null)
                    {
                        // Example: 3 March at 14:05 shows as "03-03 14:05"; the year is not shown.
                        beginTb.Text = ((DateTime)item.begin_time).ToString("MM-dd HH:mm");
                    }
                }
                else
                    beginTb.Text = String.Empty;
                
                if(item.end_time != null)
                {
                    if (item.end_time != null)
                    {
                        endTb.Text = ((DateTime)item.end_time).ToString("MM-dd HH:mm");
                    }
                }
                else
                    endTb.Text = String.Empty;
                // Topmost is turned off and on again around showing the window, so the window is
                // set topmost anew.
                this.Topmost = false;
                this.Visibility = Visibility.Visible;
                this.Topmost = true;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
