/*
 * Cycles through weather alerts in a list box. setData copies the alerts, may append an entry
 * built from keyPoint, numbers them by position and binds them. It then restarts a five-second
 * timer whose ticks select and scroll to the next item, wrapping at the end. Clicking an alert
 * that has a description pauses the timer and shows a modal detail window; scrolling resumes only
 * when the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.View;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uRunnerBlock.xaml 的交互逻辑
    /// </summary>
    public partial class uRunnerBlock : System.Windows.Controls.UserControl
    {
        public uRunnerBlock()
        {
            InitializeComponent();
        }

        DispatcherTimer autoScrollTimer;
        int currentIndex = 0;
        public List<ModelWeatherAlert> alerts;
        public void setData(string keyPoint, List<ModelWeatherAlert> alerts)
        {
            // The previous timer is stopped and unhooked first, so repeated calls never leave
            // several timers advancing the list.
            if (autoScrollTimer != null)
            {
                autoScrollTimer.Stop();
                autoScrollTimer.Tick -= AutoScrollTimer_Tick;
                autoScrollTimer = null;
            }
            // A copy is taken so that appending the keyPoint entry does not change the caller's
            // list.
            this.alerts = new List<ModelWeatherAlert>(alerts);
            if (!string.IsNullOrEmpty(keyPoint))
            {
                ModelWeatherAlert alert = new ModelWeatherAlert();
                alert.title = keyPoint;
                alert.tips = keyPoint;
                this.alerts.Add(alert);
            }

            //为alerts中的每个ModelWeatherAlert添加一个index属性，为索引
            AddIndex(this.alerts);

            listBox.ItemsSource = null;
            listBox.ItemsSource = this.alerts;
            currentIndex = 0;
            // 使用 DispatcherTimer 实现自动滚动
            autoScrollTimer = new DispatcherTimer();
            autoScrollTimer.Interval = TimeSpan.FromSeconds(5); // 滚动间隔时间为5秒
            autoScrollTimer.Tick += AutoScrollTimer_Tick;
            autoScrollTimer.Start();
        }

        /// <summary>
        /// Sets each item's index to its list position; the click handler relies on this when it
        /// converts a TextBlock's Tag back into a position in alerts.
        /// </summary>
        private void AddIndex(List<ModelWeatherAlert> alerts)
        {
            int index = 0;
            foreach (var item in alerts)
            {
                item.index = index;
                index++;
            }
        }

        /// <summary>
        /// With three items, currentIndex 2 becomes (2 + 1) % 3 = 0, so the ticker wraps back to
        /// the first alert; because currentIndex starts at 0, the first tick selects the second
        /// item.
        /// </summary>
        private void AutoScrollTimer_Tick(object sender, EventArgs e)
        {
            // 如果没有数据可供滚动，直接返回
            if (listBox.Items.Count == 0)
                return;

            // 计算下一项的索引
            currentIndex = (currentIndex + 1) % listBox.Items.Count;

            // 设置选中项为下一条数据
            listBox.SelectedIndex = currentIndex;

            // 触发列表项的布局更新，确保选中项在可视区域内
            listBox.UpdateLayout();
            listBox.ScrollIntoView(listBox.Items[currentIndex]);
        }

        private void WeatherAlert_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            ModelWeatherAlert item = alerts[Convert.ToInt32(textBlock.Tag)];
            if (!string.IsNullOrEmpty(item.description))
            {
                // The timer stays stopped while the dialog is open; if the dialog does not return
                // true, it stays stopped until setData runs again.
                autoScrollTimer.Stop();
                WinWeatherTip winWeatherTip = new WinWeatherTip();
                winWeatherTip.SetMessage(item.title, item.source, item.public_time.Value.ToString("yyyy-MM-dd HH:mm"), item.description);
                bool? result = winWeatherTip.ShowDialog();
                //监听取消
                if (result == true)
                {
                    autoScrollTimer.Interval = TimeSpan.FromSeconds(5); // 滚动间隔时间为5秒
                    autoScrollTimer.Start();
                }
            }
        }
    }
}
