/*
 * Displays one product as a selectable price card. InitData fills the labels from a ProductItem
 * and turns its integer amount into a price with only the decimals it needs. IsChecked swaps
 * between the selected and unselected look. A click on the activity text opens an activity window
 * for the logged-in user once the server confirms the token.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Utils;
using LorroRix.View;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uPriceButton.xaml 的交互逻辑
    /// </summary>
    public partial class uPriceButton : Border
    {
        public uPriceButton()
        {
            InitializeComponent();
        }

        private ApiV5 apiV5 = new ApiV5();

        public void InitData(ProductItem productItem, bool IsCny, string activityText = "")
        {
            string ss = productItem.product_name;
            // When CState.sysLanguage is false, two fixed phrases in the product name are replaced
            // with English wording; other text passes through unchanged.
            if (!CState.sysLanguage)
            {
                ss = ss.Replace("天数据同步", "-day data synch");
                ss = ss.Replace("天试用", "-day trial");
            }
            TbItem.Text = ss;
            TbUnit.Text = IsCny ? "¥" : "$";
            TbPrice.Text = GetPriceStr(productItem.amount);
            TbAverage.Text = productItem.average;
            TbActivityText.Text = activityText;
        }

		/// <summary>
		/// Treats the amount as hundredths and drops trailing zero decimals: 1200 gives "12", 1250
		/// gives "12.5", and 1234 gives "12.34".
		/// </summary>
		private string GetPriceStr(int amount_ori)
		{
            string s = "";
			if (amount_ori % 100 == 0)
			{
                s = (amount_ori / 100).ToString();
			}
			else if (amount_ori % 10 == 0)
			{
                s = (amount_ori / 100.0).ToString("0.0");
			}
			else
			{
                s = (amount_ori / 100.0).ToString("0.00");
			}
            return s;
		}

        /// <summary>
        /// 设置选中边框
        /// </summary>
        public void IsChecked(bool IsCheck)
        {
            if (IsCheck)
            {
                this.border.BorderThickness = new Thickness(0);
                // The selected look uses the shared sBrushCommon resource; FindResource throws if
                // that key cannot be found.
                this.border.Background = this.FindResource("sBrushCommon") as Brush;
                this.TbUnit.Foreground = Brushes.White;
                this.TbPrice.Foreground = Brushes.White;
            }
            else
            {
                // The unselected look brings back a one-pixel white border and a transparent
                // background, and colours the price orange instead of white.
                this.border.BorderThickness = new Thickness(1);
                this.border.BorderBrush = Brushes.White;
                this.border.Background = Brushes.Transparent;
                this.TbUnit.Foreground = ColorHelper.GetBrush("#FF8800");
                this.TbPrice.Foreground = ColorHelper.GetBrush("#FF8800");
            }
        }

        private void TbActivityText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Nothing happens unless the login is valid and CheckToken returns true; the code it
            // outputs is not used here.
            if (CState.loginShare.IsValid())
            {
                //验证token
                int code;
                var checkToken = apiV5.ApiUser.CheckToken(out code);
                if (checkToken == true)
                {
                    ModelActivity httpData = new ModelActivity()
                    {
                        uid = CState.loginShare.myUid,
                        token = CState.loginShare.token
                    };
                    // The uid and token are serialised to JSON and encrypted, then escaped so that
                    // the encrypted text travels as a single query value in the page URL.
                    string strParam = AesUtils.Encrypt(JsonConvert.SerializeObject(httpData));
                    string url = "https://h5.notes.example/?param=" + Uri.EscapeDataString(strParam);

                    WinActivity winActivity = new WinActivity(url);
                    winActivity.Show();
                }
            }
        }
    }
}
