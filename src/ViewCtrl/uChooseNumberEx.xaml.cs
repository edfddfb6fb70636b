/*
 * Minus and plus buttons that do not change a number themselves. Each click reads the number shown
 * in TbCount, checks that one step stays within MinNumber and MaxNumber, and raises a bubbling
 * MinusNumber or PlusNumber routed event so a parent can change the value. NumberText, MinNumber
 * and MaxNumber are dependency properties for the host to set or bind. This code reads TbCount but
 * never writes it, so the value shown comes from outside this class.
 */
using System.Windows.Controls;
using LorroRix.Module;
using System.Windows;
using System;
using System.Windows.Input;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uChooseNumberEx.xaml 的交互逻辑
    /// </summary>
    public partial class uChooseNumberEx : UserControl
    {
        public uChooseNumberEx()
        {
            InitializeComponent();
            GdMinus.Background = GlobalGdiResources.GetBrush("Nminus");
            GdPlus.Background = GlobalGdiResources.GetBrush("Nplus");
        }
        #region 依赖属性

        /// <summary>
        /// 数量属性
        /// </summary>
        public static readonly DependencyProperty NumberTextProperty = DependencyProperty.Register("NumberText", typeof(string), typeof(uChooseNumberEx), new PropertyMetadata(null));

        /// <summary>
        /// 最小值属性
        /// </summary>
        public static readonly DependencyProperty MinNumberProperty = DependencyProperty.Register("MinNumber", typeof(int), typeof(uChooseNumberEx), new PropertyMetadata(0));

        /// <summary>
        /// 最大值属性
        /// </summary>
        public static readonly DependencyProperty MaxNumberProperty = DependencyProperty.Register("MaxNumber", typeof(int), typeof(uChooseNumberEx), new PropertyMetadata(0));

        #endregion

        #region 路由事件

        // A.定义路由事件
        // 1.用于注册路由事件
        public static readonly RoutedEvent MinusNumberEvent = EventManager.RegisterRoutedEvent(
            // 路由事件名称 
            "MinusNumber",
            // 路由策略 向上冒泡
            RoutingStrategy.Bubble,
            // 路由事件的类型
            typeof(RoutedPropertyChangedEventArgs<object>),
            // 路由事件的拥有者
            typeof(uChooseNumberEx));

        /// <summary>
        /// B.CLR普通事件包装[非必须 , 主要,用于在XAML中设置路由事件属性等]
        /// </summary>
        public event RoutedEventHandler MinusNumberEx
        {
            // Handlers attached here are stored on this control, so they also receive MinusNumber
            // events that bubble up from any child that raises one.
            add { this.AddHandler(MinusNumberEvent, value); }
            remove { this.RemoveHandler(MinusNumberEvent, value); }
        }

        #endregion

        #region 路由事件

        // A.定义路由事件
        // 1.用于注册路由事件
        public static readonly RoutedEvent PlusNumberEvent = EventManager.RegisterRoutedEvent(
            // 路由事件名称
            "PlusNumber",
            // 路由策略 向上冒泡
            RoutingStrategy.Bubble,
            // 路由事件的类型
            typeof(RoutedPropertyChangedEventArgs<object>),
            // 路由事件的拥有者
            typeof(uChooseNumberEx));

        /// <summary>
        /// B.CLR普通事件包装[非必须 , 主要,用于在XAML中设置路由事件属性等]
        /// </summary>
        public event RoutedEventHandler PlusNumberEx
        {
            add { this.AddHandler(PlusNumberEvent, value); }
            remove { this.RemoveHandler(PlusNumberEvent, value); }
        }

        #endregion

        #region 属性
        /// <summary>
        /// 显示文本
        /// </summary>
        public string NumberText
        {
            get { return (string)GetValue(NumberTextProperty); }
            set { SetValue(NumberTextProperty, value); }
        }

        /// <summary>
        /// 最小值
        /// </summary>
        public int MinNumber
        {
            get { return (int)GetValue(MinNumberProperty); }
            set { SetValue(MinNumberProperty, value); }
        }

        /// <summary>
        /// 最大值
        /// </summary>
        public int MaxNumber
        {
            get { return (int)GetValue(MaxNumberProperty); }
            set { SetValue(MaxNumberProperty, value); }
        }

        #endregion

        private void BdMinus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Empty text means there is no number yet, so the click does nothing. Text that is not
            // a whole number makes Convert.ToInt32 throw FormatException.
            if (!string.IsNullOrEmpty(TbCount.Text))
            {
                // Rejects any step that would go below MinNumber.
                if (((int)System.Convert.ToInt32(TbCount.Text) - 1) < MinNumber)
                {
                    return;
                }
                // Example: with MinNumber 1 and "1" shown, 0 < 1 and no event is raised. With "2"
                // shown, MinusNumber is raised and the handler decides the new value.
                RoutedEventArgs args = new RoutedEventArgs(MinusNumberEvent, this);
                RaiseEvent(args);
            }
        }

        private void BdPlus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!string.IsNullOrEmpty(TbCount.Text))
            {
                // Rejects any step that would go above MaxNumber.
                if (((int)System.Convert.ToInt32(TbCount.Text) + 1) > MaxNumber)
                {
                    return;
                }
                // Example: with MaxNumber 5 and "5" shown, 6 > 5 and the click returns. With "4"
                // shown, PlusNumber is raised.
                RoutedEventArgs args = new RoutedEventArgs(PlusNumberEvent, this);
                RaiseEvent(args);
            }
        }
    }
}
