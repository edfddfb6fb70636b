/*
 * A topmost weather-tip window. The constructor fills the fixed labels and the close brush from
 * resources, a caller fills the content through SetMessage, and the close area ends the window.
 * Topmost is set once the window has loaded.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View
{
    /// <summary>
    /// WinWeatherTip.xaml 的交互逻辑
    /// </summary>
    public partial class WinWeatherTip : Window
    {
        public WinWeatherTip()
        {
            this.InitializeComponent();

            TbTips.Text = ResourceUtils.GetResource("WeatherTipTitleText");
            GridClose.Background = GlobalGdiResources.GetBrush("NClose");
            TbSourceTitle.Text = ResourceUtils.GetResource("WeatherTipSourceText");
            TbTimeTitle.Text = ResourceUtils.GetResource("WeatherTipTimeText");
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Topmost = true;
        }

        public void SetMessage(string title, string source, string time, string description)
        {
            TbTitle.Text = title;
            TbSource.Text = source;
            TbTime.Text = time;
            TbDescription.Text = description;
        }

        private void GridClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 当对话框非正常关闭时，赋值DialogResult会导致报错
            // 使用反射方式判断窗口是否以对话框方式显示
            FieldInfo prop = typeof(Window).GetField("_showingAsDialog", BindingFlags.NonPublic | BindingFlags.Instance);
            // If the field cannot be found, prop is null and the window is closed without a
            // DialogResult, just as when it was opened with Show.
            if(prop != null && (bool)prop.GetValue(this))
            {
                this.DialogResult = true;
            }
            this.Close();
        }
    }
}
