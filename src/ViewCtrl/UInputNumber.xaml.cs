/*
 * Code-behind for a numeric stepper: a text box that starts at "1", with a minus grid and a plus
 * grid that change the number by one per left click. The value is kept between 1 and 999, and both
 * backgrounds come from shared brushes.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using LorroRix.Module;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// UInputNumber.xaml 的交互逻辑
    /// </summary>
    public partial class uInputNumber : System.Windows.Controls.UserControl
    {
        public uInputNumber()
        {
            InitializeComponent();
            TbFreqNum.Text = "1";
            GdMinus.Background = GlobalGdiResources.GetBrush("Nminus");
            GdPlus.Background= GlobalGdiResources.GetBrush("Nplus");
        }

        private void GdMinus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An empty box is left as it is, so neither grid puts a number back into it.
            if (!String.IsNullOrEmpty(TbFreqNum.Text))
            {
                int intSetting = Convert.ToInt32(TbFreqNum.Text);
                // This is the lower bound. At 5 a click shows 4, and at 1 nothing happens.
                if (intSetting > 1)
                {
                    TbFreqNum.Text = (intSetting - 1).ToString();
                }

            }
        }

        private void GdPlus_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!String.IsNullOrEmpty(TbFreqNum.Text))
            {
                int intSetting = Convert.ToInt32(TbFreqNum.Text);
                // This is the upper bound. At 998 a click shows 999, and further clicks leave 999
                // unchanged.
                if (intSetting < 999)
                {
                    TbFreqNum.Text = (intSetting + 1).ToString();
                }
            }
        }
    }
}
