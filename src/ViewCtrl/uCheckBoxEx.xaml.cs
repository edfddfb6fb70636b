/*
 * Shows a boolean checked state as one of two background brushes on the grid named grid, taken
 * from GlobalGdiResources by key. The IsChecked dependency property drives the brush through its
 * change callback, so setting it from code, a binding or UpdateIsCheckStatus all swap the picture.
 * The constructor paints the unchecked brush itself because the property starts at false and WPF
 * does not run a change callback for the default value.
 */
using System.Windows.Controls;
using System.Windows;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uCheckBoxEx.xaml 的交互逻辑
    /// </summary>
    public partial class uCheckBoxEx : UserControl
    {
        public uCheckBoxEx()
        {
            InitializeComponent();
            grid.Background = GlobalGdiResources.GetBrush("Nnocheck");
        }
        #region IsChecked属性
        /// <summary>
        /// 注册属性
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty =
                DependencyProperty.Register("IsChecked", typeof(bool), typeof(uCheckBoxEx), new PropertyMetadata(IsCheckedPropertyChangedCallback));

        public void UpdateIsCheckStatus(bool IsChecked)
        {
            // Setting the property fires the change callback, which picks the same brush. The
            // branch below repaints anyway, which also covers a call with an unchanged value, when
            // the callback is skipped.
            this.IsChecked = IsChecked;
            if (IsChecked)
            {
                grid.Background = GlobalGdiResources.GetBrush("Nchecked");

            }
            else
            {
                grid.Background = GlobalGdiResources.GetBrush("Nnocheck");
            }
        }

        /// <summary>
        /// 改变依赖属性
        /// 依赖属性监听方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void IsCheckedPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The as-cast yields null for any other owner type, and then nothing is painted.
            uCheckBoxEx cheBox = sender as uCheckBoxEx;
            if (cheBox != null)
            {
                // NewValue is always a bool here because the property is registered with
                // typeof(bool).
                if ((bool)e.NewValue)
                {
                    cheBox.grid.Background = GlobalGdiResources.GetBrush("Nchecked");
                }
                else
                {
                    cheBox.grid.Background = GlobalGdiResources.GetBrush("Nnocheck");
                }
            }
        }
        /// <summary>
        /// 属性值
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }
        #endregion
    }
}
