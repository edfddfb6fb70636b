/*
 * A tab-like user control that shows a text label and a marker ellipse, styled by two dependency
 * properties. Setting Text copies the value into the tb text block through its change callback,
 * and setting IsChecked switches tb's size and weight and the ellipse's visibility. The
 * constructor applies an unchecked look before any property is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uBorderTabItem.xaml 的交互逻辑
    /// </summary>
    public partial class uBorderTabItem : UserControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(Text), typeof(string), typeof(uBorderTabItem) // 要注册的属性名, 属性类型, 宿主类型
        , new PropertyMetadata((sender, e) => { // 属性改变回调
            if (sender is uBorderTabItem target)
            {
                // String interpolation turns a null new value into an empty string instead of
                // failing.
                target.tb.Text = $"{e.NewValue}";
            }
        }));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(
        nameof(IsChecked), typeof(bool), typeof(uBorderTabItem) // 要注册的属性名, 属性类型, 宿主类型
        , new PropertyMetadata((sender, e) => { // 属性改变回调
            if (sender is uBorderTabItem target)
            {
                // The callback runs only on a real change, and the default is false, so assigning
                // false first keeps the constructor's 14-point size; only a true-to-false change
                // gives 16.
                if (Convert.ToBoolean(e.NewValue))
                {
                    target.tb.FontSize = 20;
                    target.tb.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(500);  // 字体粗细
                    target.ellipse.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    target.tb.FontSize = 16;
                    target.tb.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(400);  // 字体粗细
                    target.ellipse.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }));

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public uBorderTabItem()
        {
            InitializeComponent();

            tb.FontSize = 14;
            tb.FontWeight = System.Windows.FontWeight.FromOpenTypeWeight(400);  // 字体粗细
            ellipse.Visibility = System.Windows.Visibility.Hidden;
        }
    }
}
