/*
 * Edits one desktop plugin's display settings (snapping to the board, background color, font color
 * and font size) and writes each change back to the shared plugin store. Whenever the control gets
 * a non-zero width, LoadData copies the record for PluginId into the widgets with isInit raised,
 * so the change events fired by that copy save nothing. Each user edit then updates modelPlugin,
 * passes it to UpdatePlugin, and calls UpdatePluginStyle, which picks the window refresh by
 * BoardType. PluginId must be set before the control is sized; otherwise modelPlugin stays null
 * and every edit handler returns early.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using ColorDialog = System.Windows.Forms.ColorDialog;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// widget设置UI
    /// </summary>
    public partial class uWidgetSet : UserControl
    {
        // 是否初始化 通过代码方式设置ui不会抛出ui事件
        bool isInit = false;

        // 插件设置
        private ModelPlugin modelPlugin = null;

        // 插件id
        public static readonly DependencyProperty PluginIdProperty = DependencyProperty.Register(
        "PluginId",
        typeof(string),
        typeof(uWidgetSet),
        new PropertyMetadata());

        /// <summary>
        /// Key into CState.appData.listPlugin. An empty value makes LoadData clear modelPlugin, and
        /// a key not in the list falls back to the default plugin record.
        /// </summary>
        public string PluginId
        {
            get { return (string)GetValue(PluginIdProperty); }
            set { SetValue(PluginIdProperty, value); }
        }

        // 记事板类型 0：计划记事视图 1：天气记事视图
        public static readonly DependencyProperty BoardTypeProperty = DependencyProperty.Register("BoardType", typeof(int), typeof(uWidgetSet), new PropertyMetadata(BoardTypePropertyChangedCallback));

        /// <summary>
        /// Decides both which sections stay visible and which refresh UpdatePluginStyle calls: 0
        /// goes to the calendar board, 1 to the weather board, and any other value to the plugin
        /// page keyed by PluginId.
        /// </summary>
        public int BoardType
        {
            get { return (int)GetValue(BoardTypeProperty); }
            set { SetValue(BoardTypeProperty, value); }
        }

        // 记事板类型 0：计划记事视图 1：天气记事视图
        public static void BoardTypePropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            uWidgetSet widgetSet = sender as uWidgetSet;
            if(widgetSet != null)
            {
                // Only value 1 collapses the snapping row and the font-size panel. Other values
                // leave their current visibility as it is, so once set to 1 they stay hidden.
                if(Convert.ToInt32(e.NewValue) == 1)
                {
                    widgetSet.GdSorption.Visibility= Visibility.Collapsed;
                    widgetSet.SpFontSize.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// One descriptor per instance, used to watch TbSetting's Text. The registration made in
        /// the constructor is removed again on Unloaded.
        /// </summary>
        DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));

        public uWidgetSet()
        {
            InitializeComponent();

            this.GdClose.Background = GlobalGdiResources.GetBrush("NClose");

            // Labels take their text from the named resource keys through ResourceUtils rather
            // than from fixed strings.
            ResourceUtils.SetDynamicResourceKey(this.TbSetting, TextBlock.TextProperty, "DesktopPluginSetText");
            ResourceUtils.SetDynamicResourceKey(this.TbSorption, TextBlock.TextProperty, "BoardSorptionText");
            ResourceUtils.SetDynamicResourceKey(this.TbBkgColor, TextBlock.TextProperty, "BackgroudColor");
            ResourceUtils.SetDynamicResourceKey(this.TbFontColor, TextBlock.TextProperty, "FontColor");
            ResourceUtils.SetDynamicResourceKey(this.TbFontSize, TextBlock.TextProperty, "ListFontSize");
            // 监听设置标题text属性变化事件
            descriptor.AddValueChanged(this.TbSetting, TbTextChanged);
            // 释放
            this.Unloaded += (s, e) =>
            {
                descriptor.RemoveValueChanged(this.TbSetting, TbTextChanged);
            };
            FitterUi();

        }

        // 界面尺寸适配
        private void FitterUi()
        {

        }

        // 加载设置数据
        private void LoadData()
        {
            // With no PluginId there is nothing to edit, and clearing modelPlugin turns every edit
            // handler into a no-op.
            if(string.IsNullOrEmpty(PluginId))
            {
                modelPlugin = null;
                return;
            }
            // Raised before any widget is written, because setting IsChecked and Slider.Value
            // fires their change handlers synchronously. The flag stops those handlers from saving
            // values that were only read back.
            isInit = true;
            if(CState.appData.listPlugin.ContainsKey(PluginId))
            {
                modelPlugin = CState.appData.listPlugin[PluginId];
            }
            else
            {
                // A plugin without a saved record is edited from the default settings, and the
                // first user change passes that object to UpdatePlugin.
                modelPlugin = CState.appData.appPluginData.GetDefaultPlugin();
            }
            SorptionChk.IsChecked = modelPlugin.Sorption;
            RectBkgColor.Fill = new SolidColorBrush(modelPlugin.BkgColor);
            RectFontColor.Fill = new SolidColorBrush(modelPlugin.FontColor);
            // The label is also set directly, because ValueChanged does not fire when the stored
            // size equals the slider's current value.
            SliderFontSize.Value = modelPlugin.FontSize;
            TbFontSizeValue.Text = $"{modelPlugin.FontSize}";

            // Cleared only after every widget is written, so later changes count as user edits and
            // are saved.
            isInit = false;
        }

        // 更新界面数据
        public void UpdateSource(int boardType)
        {
            // Only records the board type; the property callback then adjusts which sections are
            // shown.
            BoardType = boardType;
        }

        private void uWidgetSet_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            FitterUi();
            // 从隐藏转为显示时加载数据
            if(e.NewSize.Width > 0)
            {
                // A positive width is taken as the control becoming visible, so the data is reread
                // on every such size change, not only the first.
                LoadData();
            }
        }

        private void TbTextChanged(object sender, EventArgs e)
        {
        }

        // 路由事件
        public static readonly RoutedEvent CloseWidgetSetEvent = EventManager.RegisterRoutedEvent(
            "CloseWidgetSet",
            RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventArgs<Object>),
            typeof(int));

        /// <summary>
        /// CLR wrapper so that XAML and parents can attach handlers to the bubbling CloseWidgetSet
        /// event.
        /// </summary>
        public event RoutedEventHandler CloseWidgetSet
        {
            add { AddHandler(CloseWidgetSetEvent, value); }
            remove { RemoveHandler(CloseWidgetSetEvent, value); }
        }

        // 关闭widget设置界面
        public void CloseWidgetSet_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Raised with this control as the source and bubbled upward. The control does not
            // change its own visibility here.
            RoutedEventArgs args = new RoutedEventArgs(CloseWidgetSetEvent, this);
            this.RaiseEvent(args);
        }

        private void ItemSwitch_SwitchChecked(object sender, RoutedEventArgs e)
        {
            if(modelPlugin == null)
            {
                return;
            }

            // IsChecked.Value requires the box to be checked or unchecked, not indeterminate.
            if(!isInit)
            {
                // 保存数据
                modelPlugin.Sorption = SorptionChk.IsChecked.Value;
                CState.appData.appPluginData.UpdatePlugin(modelPlugin);

                // 统计区刷新
                UpdatePluginStyle();
            }

        }

        // 背景色
        private void CvBkgColor_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(modelPlugin==null)
            {
                return;
            }

            // Opens the WinForms color dialog modally; Cancel leaves both the swatch and the saved
            // data unchanged.
            ColorDialog colorDialog = new ColorDialog();

            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The dialog returns a System.Drawing color, so its A, R, G and B bytes are copied
                // into a WPF color.
                SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B));

                // 更新背景色
                RectBkgColor.Fill = brush;

                // 保存数据  并通知统计区做更新
                if (!isInit)
                {
                    // 保存数据
                    modelPlugin.BkgColor = brush.Color;
                    CState.appData.appPluginData.UpdatePlugin(modelPlugin);

                    // 统计区刷新
                    UpdatePluginStyle();
                }

            }
        }

        // 前景色
        private void CvFontColor_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (modelPlugin == null)
            {
                return;
            }
            ColorDialog colorDialog = new ColorDialog();

            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SolidColorBrush brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B));

                // 更新前景色
                RectFontColor.Fill = brush;

                // 保存数据  并通知统计区做更新
                if (!isInit)
                {
                    // 保存数据
                    modelPlugin.FontColor = brush.Color;
                    CState.appData.appPluginData.UpdatePlugin(modelPlugin);

                    // 统计区刷新
                    UpdatePluginStyle();
                }

            }
        }

        // 修改字体大小
        private void SliderFontSize_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (modelPlugin == null)
            {
                return;
            }
            Slider slider = sender as Slider;
            if (slider != null && this.TbFontSizeValue != null)
            {
                // The label rounds with Math.Round's default midpoint-to-even rule, while the
                // saved size below truncates with an int cast. For example, a slider value of 13.6
                // shows "14" but stores 13, and 12.5 shows "12".
                this.TbFontSizeValue.Text = Math.Round(slider.Value, 0).ToString("");

                // 保存数据  并通知统计区做更新
                if (!isInit)
                {
                    // 保存数据
                    modelPlugin.FontSize = (int)SliderFontSize.Value;
                    CState.appData.appPluginData.UpdatePlugin(modelPlugin);

                    // 统计区刷新
                    UpdatePluginStyle();
                }

            }
        }

        /// <summary>
        /// 更新plugin显示模式
        /// </summary>
        private void UpdatePluginWinMode()
        {
            // Uses the same BoardType dispatch as UpdatePluginStyle, but switches the plugin
            // window's display mode instead of refreshing its style.
            switch (BoardType)
            {
                case 0:
                    CState.windowControl.ChangeWinCalendarWinModeByPluginId(this.PluginId);
                    break;
                case 1:
                    CState.windowControl.ChangeWeatherWinModeByPluginId(this.PluginId);
                    break;
                default:
                    CState.windowControl.ChangePluginWinMode(this.PluginId);
                    break;
            }
        }

        /// <summary>
        /// 刷新plugin样式
        /// </summary>
        private void UpdatePluginStyle()
        {
            // Called after each saved edit, so the matching window redraws with the values just
            // passed to UpdatePlugin.
            switch (BoardType)
            {
                case 0:
                    CState.windowControl.UpdateWinCalenderBoardSetting();
                    break;
                case 1:
                    CState.windowControl.UpdateWinWeatherSetting();
                    break;
                default:
                    // Only this branch passes PluginId; the calendar and weather refreshes take no
                    // id.
                    CState.windowControl.ChangePluginPageSetting(this.PluginId);
                    break;
            }
        }
    }
}
