/*
 * Shows purchasable products as selectable buttons stacked on a canvas, and for the selected
 * product requests an order and shows the returned image as a grid background. The constructor
 * builds the buttons and selects the first one, so an order request runs before the window is
 * loaded. Which button is checked is tracked through the button array. Price text, status text and
 * VIP days go to the shared view model that is bound as DataContext, and a refresh grid reloads
 * VIP days from the network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;
using LorroRix.Properties;
using LorroRix.Model;
using static LorroRix.CLanguage;

namespace LorroRix
{
    /// <summary>
    /// frmRecharge.xaml 的交互逻辑
    /// </summary>
    public partial class frmRecharge : Window
    {
        /// <summary>
        /// Holds every product button in list order, so selecting one can uncheck all the others
        /// through this array.
        /// </summary>
        myCheckButton[] myCheckButtonArr;

        public frmRecharge(List<ProductItem> product_list)
        {
            InitializeComponent();
            this.DataContext = CState.frmViewModelEntity;
            this.CreateCheckButtonList(product_list);
        }

        #region 事件响应
        //窗体载入事件
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //界面初始化
            this.IniUI();
            this.Topmost = true;
        }

        //界面初始化
        private void IniUI()
        {
            //图标显示
            this.gridClose.Background = CState.CvtBmpToBsh(Properties.Resources.close2);
            this.gridRefresh.Background = CState.CvtBmpToBsh(Properties.Resources.Nrefresh);
            this.gridRefresh.ToolTip = CState.clan.GetLanFromEnum(EMulLanguage.tipRefreshVipDays);
        }

        //格子点击事件
        private void gridsClick(object sender, MouseButtonEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid != null)
            {
                if (grid == this.gridClose)
                {
                    this.Close();
                }
                else if (grid == this.gridRefresh)
                {
                    //刷新vip天数
                    try
                    {
                        // Any failure is ignored and leaves the shown VIP days unchanged; the
                        // value is written back only when it differs.
                        int vip_days = CDBNetV2.vip_days();
                        if (vip_days != CState.frmViewModelEntity.mVipDays)
                        {
                            CState.frmViewModelEntity.mVipDays = vip_days;
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //鼠标按下，窗口移动
            DragMove();
        }
        #endregion

        private void CreateCheckButtonList(List<ProductItem> dic)
        {
            myCheckButtonArr = new myCheckButton[dic.Count];
            int k = 0;
            // Buttons sit at x 33 and step down 77 pixels from y 130. For example, the third
            // button (k = 2) gets top 284 and bottom 344, so a window 344 or less high grows to
            // 359.
            int left = 33; int top = 130;
            foreach (ProductItem item in dic)
            {
                myCheckButton btn = new();
                btn.Width = 280;
                btn.Height = 60;
                btn.Text = item.product_name;
                // When the language index is 1, known Chinese phrases in the product name are
                // replaced with English text.
                if (CState.clan.GetLanUsingIndex() == 1)
                {
                    btn.Text = btn.Text.Replace("天数据同步", "-day data synch");
                    btn.Text = btn.Text.Replace("天试用", "-day data synch");
                }
                // Amounts are in hundredths, so 1990 shows as 19.90. The original price is set
                // only when it differs from the charged amount and is empty otherwise.
                btn.Price = item.amount != item.amount_ori ? (item.amount_ori / 100.0).ToString("0.00") : "";
                btn.RealPrice = (item.amount / 100.0).ToString("0.00");
                btn.Tag = item;
                Canvas.SetLeft(btn, left);
                int _top = top + k * 77;
                Canvas.SetTop(btn, _top);
                if (this.Height <= _top + btn.Height)
                {
                    this.Height = _top + btn.Height + 15;
                }
                // The handler captures this loop's item and button, so each button selects its own
                // product.
                btn.PreviewMouseLeftButtonDown += (o, e) =>
                {
                    this.myCheckButtonClick(item, btn);
                };
                myCheckButtonArr[k] = btn;
                this.cvLeft.Children.Add(btn);
                ++k;
            }
            // With an empty list, nothing is selected and no order is requested.
            if (myCheckButtonArr.Length > 0)
            {
                this.myCheckButtonClick(dic.ElementAt(0), myCheckButtonArr[0]);
            }
        }

        private void myCheckButtonClick(ProductItem item, myCheckButton btn)
        {
            // All buttons are unchecked before the clicked one is checked, so exactly one stays
            // checked.
            foreach (myCheckButton m in myCheckButtonArr)
            {
                m.IsChecked = false;
            }
            btn.IsChecked = true;
            CState.frmViewModelEntity.mTxtRechargeAmountInfo = string.Format("{0} ¥{1:0.00}", CState.clan.GetLanFromEnum(EMulLanguage.tipPay), (item.amount / 100.0));
            // The reply's first item flags success. On success the second item is a Base64 image;
            // otherwise it is a message.
            var d = CDBNetV2.unified_order(new ParamPair<string, string>(item.product_id, "NATIVE"));
            if (d.Item1)
            {
                var b = Convert.FromBase64String(d.Item2);
                this.gridBarcode.Background = CState.CvtBmpToBsh(new System.Drawing.Bitmap(new MemoryStream(b)));
            }
            else
            {
                // On failure the amount text is replaced by the reply message, with a known phrase
                // translated for language index 1, and a stored fallback image is shown.
                CState.frmViewModelEntity.mTxtRechargeAmountInfo = CState.clan.GetLanUsingIndex() == 1 ? d.Item2.Replace("不满足限时优惠条件", "Unmet offer") : d.Item2;
                this.gridBarcode.Background = CState.CvtBmpToBsh(Properties.Resources.barcode);
            }
        }
    }
}
