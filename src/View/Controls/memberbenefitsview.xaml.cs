/*
 * Drives a membership purchase screen: it shows the user's membership status, lists purchasable
 * products as price buttons, takes payment, and shows past orders with a refund action. The CNY
 * region gets a QR-code payment panel, and other regions open a PayPal page in the browser.
 * Loading reads products from the local database and fills the buttons. Clicking a price button
 * records an order, requests payment, and starts a 3-second timer that re-reads membership status
 * until it has fired 100 times. The order tab fetches the order list on a worker thread, caches it
 * in modelOrder, and rebuilds rows on the UI thread.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using LorroRix.Api;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Properties;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// MemberBenefitsView.xaml 的交互逻辑
    /// </summary>
    public partial class MemberBenefitsView : BaseControl
    {
        // API 引用
        private ApiV5 apiV5 = new ApiV5();
        /// <summary>
        /// Local product store; InitProductList reads product rows from it by currency code.
        /// </summary>
        private LocalDb localDB = new LocalDb();

        // 会员商品数据
        private List<ProductItem> product_list;
        /// <summary>
        /// Cached order list for the order tab; null means the next visit to that tab fetches it
        /// again, so InitTab and the member tab set it back to null.
        /// </summary>
        private ModelOrderList modelOrder;
        /// <summary>
        /// Buttons indexed by the same positions as product_list, so PriceButtonArr[i] belongs to
        /// product_list[i]. Its length is 2 or 3 when collapsed and the product count when
        /// expanded, and slots can stay null when there are fewer products than slots.
        /// </summary>
        private uPriceButton[] PriceButtonArr;
        private string productIdLast;
        /// <summary>
        /// True when every product is shown; false when only the first few are shown.
        /// </summary>
        private bool IsPriceExpand;
        /// <summary>
        /// Product id of the last QR-code selection, used to select the same product again after
        /// the buttons are rebuilt; null or empty means nothing to restore.
        /// </summary>
        private string IsChooseProductId;

        // 支付订单查询任务
        private DispatcherTimer RefreshVipTask = null;
        /// <summary>
        /// Tick count since StartVipQueryTask last reset it to zero.
        /// </summary>
        private int _executionCount = 0;    // 当前执行次数
        /// <summary>
        /// At the 3-second interval set in StartVipQueryTask, 100 ticks keep status polling running
        /// for about 300 seconds.
        /// </summary>
        private const int MaxExecutions = 100; // 最大执行次数

        /// <summary>
        /// Binds the static labels to resource keys so their text follows the active language, and
        /// sets the initial brushes; the expand toggle starts visible with the expand icon.
        /// </summary>
        public MemberBenefitsView()
        {
            InitializeComponent();

            // 静态资成Key,将资源值绑到控件（更新至动态适配）
            ResourceUtils.SetDynamicResourceKey(TbMember, TextBlock.TextProperty, "MemberBenefits");
            ResourceUtils.SetDynamicResourceKey(TbOrder, TextBlock.TextProperty, "OrderRecord");
            ResourceUtils.SetDynamicResourceKey(TbActivity, TextBlock.TextProperty, "ActivityFree");
            GdVideoPlay.Background = GlobalGdiResources.GetBrush("video_play");
            //会员信息
            ResourceUtils.SetDynamicResourceKey(TbRefresh, uBorderTextBlock.TextProperty, "ButtonRefreshText");
            //价格列表
            ResourceUtils.SetDynamicResourceKey(TbSevern, TextBlock.TextProperty, "SevenRefundText");
            ResourceUtils.SetDynamicResourceKey(TbSevernDetail, TextBlock.TextProperty, "SevenRefundDetailText");
            GdVip.Background = GlobalGdiResources.GetBrush("NVip");
            //订单页面
            ResourceUtils.SetDynamicResourceKey(TbBuyTime, TextBlock.TextProperty, "OrderBuyTime");
            ResourceUtils.SetDynamicResourceKey(TbMemberType, TextBlock.TextProperty, "OrderMemberType");
            ResourceUtils.SetDynamicResourceKey(TbAmount, TextBlock.TextProperty, "OrderAmount");
            ResourceUtils.SetDynamicResourceKey(TbPayType, TextBlock.TextProperty, "OrderPaymentMethod");
            ResourceUtils.SetDynamicResourceKey(TbOpertion, TextBlock.TextProperty, "OrderOperate");
            ResourceUtils.SetDynamicResourceKey(TbOrderNote1, TextBlock.TextProperty, "OrderNote1");
            ResourceUtils.SetDynamicResourceKey(TbOrderNote2, TextBlock.TextProperty, "OrderNote2");
            ResourceUtils.SetDynamicResourceKey(TbOrderNote3, TextBlock.TextProperty, "OrderNote3");
            ResourceUtils.SetDynamicResourceKey(TbOrderNote4, TextBlock.TextProperty, "OrderNote4");
            ResourceUtils.SetDynamicResourceKey(TbOrderNote5, TextBlock.TextProperty, "OrderNote5");
            ResourceUtils.SetDynamicResourceKey(TbOrderNote6, TextBlock.TextProperty, "OrderNote6");
            ResourceUtils.SetDynamicResourceKey(TbOrderNote7, TextBlock.TextProperty, "OrderNote7");

            // The last order note applies only to the CNY region and stays at its XAML visibility
            // otherwise.
            if (CState.sysArea)
            {
                TbOrderNote7.Visibility = Visibility.Visible;
            }
            GdControl.Background = GlobalGdiResources.GetBrush("price_expand");
            GdControl.Visibility = Visibility.Visible;
            // Starts empty so the first product list load selects nothing and requests no payment.
            IsChooseProductId = string.Empty;
        }

        //语言环境：非中文适配
        private void InitLanguage()
        {
            // For non-Chinese text, the refund note becomes a clickable underlined link to the
            // refund policy, its detail text is hidden, and fonts shrink and panels stack
            // vertically to fit longer strings.
            if (!CState.sysLanguage)
            {
                //7天退款说明
                TbSevern.Cursor = Cursors.Hand;
                TbSevern.TextDecorations = TextDecorations.Underline;
                TbSevern.MouseLeftButtonDown += Detail_MouseLeftButtonDown;
                TbSevernDetail.Visibility = Visibility.Hidden;
                //VIP到期
                TbRefresh.FontSize = 10.0;
                //微信支付提示
                TbScanPay.FontSize = 10.0;
                SpPrivacy.Orientation = Orientation.Vertical;
                //订单信息
                TbOrderNote1.FontSize = 12.0;
                TbOrderNote2.FontSize = 12.0;
                TbOrderNote3.FontSize = 12.0;
                TbOrderNote4.FontSize = 12.0;
                TbOrderNote5.FontSize = 12.0;
                TbOrderNote6.FontSize = 12.0;
                TbOrderNote7.FontSize = 12.0;
                SpOrderNote2.Orientation = Orientation.Vertical;
                TbOrderNote4.Margin = new Thickness(0, 5, 0, 0);
            } 
        }

        /// <summary>
        /// Both branches load membership status and products, show the member panel and apply
        /// InitLanguage last. The CNY branch also resets the tabs and the cached orders through
        /// InitTab and shows the refund strip; the other branch hides the order tab and the refund
        /// strip.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (CState.sysArea)
            {
                //人民币区域
                GdServern.Visibility = Visibility.Visible;
                IsPriceExpand = false;
                InitTab();
                InitMemberStatus();
                InitProductList();

                GdMember.Visibility=Visibility.Visible;
                GdOrder.Visibility = Visibility.Hidden;

                InitLanguage();
                // Returns here so the non-CNY setup below does not run for the CNY region.
                return;
            }

            GdServern.Visibility = Visibility.Hidden;
            IsPriceExpand = false;
            TbMember.Foreground = ColorHelper.GetBrush("#FF8800");
            BdMember.Visibility = Visibility.Visible;
            SpOrder.Visibility = Visibility.Hidden;
            InitMemberStatus();
            InitProductList();

            GdMember.Visibility = Visibility.Visible;
            GdOrder.Visibility = Visibility.Hidden;
            
            InitLanguage();
        }

        /// <summary>
        /// Stops polling, clears bindings and drops brushes and cached lists. Loaded and Unloaded
        /// are detached from this instance, so showing the same instance again will not run
        /// Window_Loaded.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // 停止并释放定时器
            if (RefreshVipTask != null)
            {
                // Stopped directly rather than through StopTimer, which skips a timer that is no
                // longer enabled.
                RefreshVipTask.Stop();
                RefreshVipTask.Tick -= TimerRefreshVip_Tick;
                RefreshVipTask = null;
            }

            // 取消数据绑定
            BindingOperations.ClearAllBindings(this);

            //释放界面资源
            ReleaseResources();

            // 取消事件订阅
            this.Loaded -= Window_Loaded;
            this.Unloaded -= Window_Unloaded;

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// After this, product_list is null, so DisplayProductList returns early and the buttons
        /// stay empty until InitProductList runs again.
        /// </summary>
        private void ReleaseResources()
        {
            // 释放画刷
            GdVideoPlay.Background = null;
            GdVip.Background = null;
            GdControl.Background = null;

            ListOrderItems.ItemsSource = null;

            // 释放列表资源
            product_list = null;
            PriceButtonArr = null;
            modelOrder = null;
        }

        #region 使用说明
        /// <summary>
        /// Opens the usage guide page in the default browser through the shell.
        /// </summary>
        private void GdVideoPlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start(new ProcessStartInfo("https://www.notesapp.example/%e4%bd%bf%e7%94%a8%e8%af%b4%e6%98%8e/") { UseShellExecute = true });
        }
        #endregion

        #region 会员详情

        //初始化 会员详情 & 订单页面
        private void InitTab()
        {
            // Clearing the cache makes the next visit to the order tab fetch the list again.
            modelOrder = null;
            TbMember.Foreground = ColorHelper.GetBrush("#FF8800");
            BdMember.Visibility = Visibility.Visible;
            TbOrder.Foreground = Brushes.White;
            BdOrder.Visibility = Visibility.Hidden;
        }

        //初始化 会员信息与剩余时间
        private void InitMemberStatus()
        {
            // The refresh runs on the thread pool and is not awaited, so the status text below
            // uses the loginShare values as they were before this refresh. Fresh values show up on
            // a later call, such as the refresh icon or the polling timer. The try covers only
            // starting the task, not errors raised inside it.
            if (CState.loginShare.IsValid())
            {
                try
                {
                    if (!CState.syncServerData.backWork.IsBusy)
                    {
                        Task.Run(() =>
                        {
                            // 刷新会员信息
                            apiV5.ApiMember.RefreshMemberStatus();

                            // 刷新商品列表
                            CState.asyncApp.asyncProduct.SyncProductData();
                        });
                    }
                }
                catch { /*防止空异常*/ }
            }

            // Chooses one of three texts. With no recharge record the general text shows
            // registerDays. Otherwise a positive mVipDays shows the member text and the VIP badge;
            // for example mVipDays 12 fills the member text with 12. Zero or negative days shows
            // the expired text.
            if (CState.loginShare.mHasRechargeRecord == 0)
            {
                GdVip.Visibility = Visibility.Hidden;
                MemberStatus.Text = string.Format(ResourceUtils.GetResource("GeneralStatusText"), CState.loginShare.registerDays);
            }
            else if (CState.loginShare.mVipDays > 0)
            {
                GdVip.Visibility = Visibility.Visible;
                MemberStatus.Text = string.Format(ResourceUtils.GetResource("MemberStatusText"), CState.loginShare.mVipDays);
            }
            else if (CState.loginShare.mVipDays <= 0)
            {
                GdVip.Visibility = Visibility.Hidden;
                MemberStatus.Text = ResourceUtils.GetResource("UnMemberStatusText");
            }

            // Chinese text uses size 16 and other languages use 12, because the translated status
            // strings are longer.
            if (CState.sysLanguage)
            {
                MemberStatus.FontSize = 16;
            }
            else
            {
                MemberStatus.FontSize = 12;
            }
        }

        //刷新会员信息与剩余时间
        private void RefreshMemberStatus()
        {
            // 刷新会员信息
            apiV5.ApiMember.RefreshMemberStatus();

            // Unlike InitMemberStatus, the API refresh above runs synchronously on the caller's
            // thread, so the branch below reads the values it just fetched; the timer tick calls
            // this on the UI thread, which lets it set the controls directly.
            if (CState.loginShare.mHasRechargeRecord == 0)
            {
                GdVip.Visibility = Visibility.Hidden;
                MemberStatus.Text = string.Format(ResourceUtils.GetResource("GeneralStatusText"), CState.loginShare.registerDays);
            }
            else if (CState.loginShare.mVipDays > 0)
            {
                GdVip.Visibility = Visibility.Visible;
                MemberStatus.Text = string.Format(ResourceUtils.GetResource("MemberStatusText"), CState.loginShare.mVipDays);
            }
            else if (CState.loginShare.mVipDays <= 0)
            {
                GdVip.Visibility = Visibility.Hidden;
                MemberStatus.Text = ResourceUtils.GetResource("UnMemberStatusText");
            }
        }

        //初始化 商品列表
        public void InitProductList()
        {
            // Loads CNY products for the QR-code flow or USD products for PayPal, then builds the
            // buttons into sp: two when collapsed, all when expanded. In the CNY region it then
            // selects the previously chosen product again, which requests a new payment code.
            if (CState.sysArea) //人民币区域
            {
                SpWechat.Visibility = Visibility.Visible;
                localDB.TProduct.GetProductByCurType("CNY", out product_list);
                if (product_list == null || product_list.Count == 0)
                {
                    // Returns before sp.Children.Clear, so an empty result leaves any earlier
                    // buttons on screen.
                    return;
                }

                int index = 0;
                sp.Children.Clear();

                if (IsPriceExpand)
                {
                    PriceButtonArr = new uPriceButton[product_list.Count];
                    foreach (var sItem in product_list)
                    {
                        GetProductButton(sItem, index);
                        index++;
                    }
                }
                else
                {
                    // Collapsed view: the first two products only. With a single product the
                    // second slot stays null, which PriceButtonClick allows for with a
                    // null-conditional call.
                    PriceButtonArr = new uPriceButton[2];
                    foreach (var sItem in product_list)
                    {
                        if (index >= 2) { break; }

                        GetProductButton(sItem, index);
                        index++;
                    }
                }

                // Restores the selection only when the chosen product's position fits in the
                // array. For example, if the chosen product sits at position 3 and the list is
                // collapsed to length 2, nothing is selected. A match calls PriceButtonClick,
                // which records another order, fetches a new code and restarts polling.
                if (!string.IsNullOrEmpty(IsChooseProductId)) //由于折叠后，没有选中状态
                {
                    for (int ii = 0; ii < product_list.Count; ii++)
                    {
                        if (product_list[ii].product_id == IsChooseProductId)
                        {
                            if (PriceButtonArr.Length > ii) //防止上面刷新后，数据集为空
                            {
                                PriceButtonClick(product_list.ElementAt(ii), PriceButtonArr[ii]);
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // The USD path has no selection restore, because the PayPal click never sets
                // IsChooseProductId.
                SpWechat.Visibility = Visibility.Hidden;
                localDB.TProduct.GetProductByCurType("USD", out product_list);
                if (product_list == null || product_list.Count == 0)
                {
                    return;
                }

                int index = 0;
                sp.Children.Clear();

                if (IsPriceExpand)
                {
                    PriceButtonArr = new uPriceButton[product_list.Count];
                    foreach (var sItem in product_list)
                    {
                        GetProductPaypalButton(sItem, index);
                        index++;
                    }
                }
                else
                {
                    PriceButtonArr = new uPriceButton[2];
                    foreach (var sItem in product_list)
                    {
                        if (index >= 2) { break; }

                        GetProductPaypalButton(sItem, index);
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads the status (its background refresh lands later) and asks the main window to
        /// update its membership mask.
        /// </summary>
        private void RefreshIcon_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            InitMemberStatus();
            CState.windowControl.UpdateMemberMask();
        }

        /// <summary>
        /// Builds a 280×80 price button for the QR-code flow and stores it in PriceButtonArr at
        /// index, so callers must size the array to at least index + 1. Positions 0 to 3 get an
        /// activity badge text; position 4 and later get an empty one.
        /// </summary>
        private void GetProductButton(ProductItem item, int index)
        {
            uPriceButton uPrice = new uPriceButton();
            uPrice.Background = System.Windows.Media.Brushes.Transparent;
            uPrice.Width = 280;
            uPrice.Height = 80;
            uPrice.Margin = new Thickness(0, 0, 0, 12);

            string stag = "";
            switch (index)
            {
                case 0: stag = ResourceUtils.GetResource("ProductActivity30Text"); break;
                case 1: stag = ResourceUtils.GetResource("ProductActivity16Text"); break;
                case 2: stag = ResourceUtils.GetResource("ProductActivity10Text"); break;
                case 3: stag = ResourceUtils.GetResource("ProductActivity5Text"); break;
            }
            uPrice.InitData(item, true, stag);
            uPrice.Tag = item;
            // The handler captures this item and button. Rebuilding the list creates new buttons,
            // and sp.Children.Clear drops the old ones.
            uPrice.PreviewMouseLeftButtonDown += (object o, MouseButtonEventArgs e) => { PriceButtonClick(item, uPrice); };

            PriceButtonArr[index] = uPrice;
            sp.Children.Add(uPrice);
        }

        /// <summary>
        /// Same layout as GetProductButton, but passes false to InitData and wires the click to the
        /// PayPal flow instead of the QR code.
        /// </summary>
        private void GetProductPaypalButton(ProductItem item, int index)
        {
            uPriceButton uPrice = new uPriceButton();
            uPrice.Background = System.Windows.Media.Brushes.Transparent;
            uPrice.Width = 280;
            uPrice.Height = 80;
            uPrice.Margin = new Thickness(0, 0, 0, 12);

            string stag = "";
            switch (index)
            {
                case 0: stag = ResourceUtils.GetResource("ProductActivity30Text"); break;
                case 1: stag = ResourceUtils.GetResource("ProductActivity16Text"); break;
                case 2: stag = ResourceUtils.GetResource("ProductActivity10Text"); break;
                case 3: stag = ResourceUtils.GetResource("ProductActivity5Text"); break;
            }
            uPrice.InitData(item, false, stag);
            uPrice.Tag = item;
            uPrice.PreviewMouseLeftButtonDown += (object o, MouseButtonEventArgs e) => { PaypalPriceButtonClick(item, uPrice); };

            PriceButtonArr[index] = uPrice;
            sp.Children.Add(uPrice);
        }

        /// <summary>
        /// Marks only this button as checked, shows the price, records the order in the background,
        /// and clears the shared trade number and amount. It then requests a payment QR code
        /// synchronously. Success draws the Base64 image as the barcode background; failure shows
        /// the server message with a fallback image. Polling starts in both cases.
        /// </summary>
        private void PriceButtonClick(ProductItem productItem, uPriceButton uPrice)
        {
            foreach (var item in PriceButtonArr)
            {
                item?.IsChecked(false);
            }
            uPrice.IsChecked(true);

            // Amount is in hundredths: 2990 gives 29.9, which the "0" format rounds to "¥30".
            TbScanPrice.Text = string.Format("¥{0:0}", productItem.amount / 100.0);
            productIdLast = productItem.product_id;
            AddOrderInfo(productItem, "CNY", "wxpay");

            CState.payTradeNo = string.Empty; //初始化
            CState.payAmount = 0;

            //先获得支付信息：微信二维码
            if (!string.IsNullOrEmpty(productItem.product_id))
            {
                IsChooseProductId = productItem.product_id;

                // A fresh Guid nonce for each click, so repeated requests for the same product
                // carry different nonce values.
                var param = new { product_id = productItem.product_id, trade_type = "NATIVE", client_type = CState.versionAndType, nonce_str = Guid.NewGuid() };
                ModelWxPay modelWxPay = apiV5.ApiPay.unifiedOrder(param);
                if (modelWxPay.isValid)
                {
                    //base64 编码的二进制图片数据
                    byte[] imageBytes = Convert.FromBase64String(modelWxPay.message);
                    // On success, message carries the Base64 bytes of the QR image, which are
                    // decoded into a bitmap and turned into a brush.
                    GridBarcode.Background = CMethod.CvtBmpToBsh(new System.Drawing.Bitmap(new MemoryStream(imageBytes)));

                    TbScanPay.Text = ResourceUtils.GetResource("ScanPayWeixinText");
                    TbAgree.Text = ResourceUtils.GetResource("PayAgreeText");
                    TbPrivacy.Text = ResourceUtils.GetResource("MemberServiceText");
                }
                else
                {
                    // On failure, message holds error text. For non-Chinese users, one known
                    // Chinese phrase in it is swapped for an English one, and the rest is shown
                    // unchanged.
                    TbScanPrice.Text = CState.sysLanguage ? modelWxPay.message : modelWxPay.message.Replace(@"不满足限时优惠条件", "Unmet offer");
                    TbScanPay.Text = ResourceUtils.GetResource("ScanPayCouponText");
                    GridBarcode.Background = CMethod.CvtBmpToBsh(LorroRix.Properties.Resources.barcode);
                    TbAgree.Text = ResourceUtils.GetResource("PayAgreeText"); ;
                    TbPrivacy.Text = ResourceUtils.GetResource("MemberServiceText");
                }

                //订单处理
                StartVipQueryTask();
            }
        }

        /// <summary>
        /// Records the order, builds a PayPal payment model and opens the URL built from it in the
        /// browser, then starts status polling. It neither checks the button nor sets
        /// IsChooseProductId.
        /// </summary>
        private void PaypalPriceButtonClick(ProductItem productItem, uPriceButton uPrice)
        {
            AddOrderInfo(productItem, "USD", "paypal");

            Paypal paypal = new Paypal();

            ModelPaypal o1 = new ModelPaypal();
            o1.currency_code = "USD";
            o1.quantity = "1"; //购买数量
            o1.item_name = productItem.product_name;
            // Two decimals from hundredths: 2990 becomes "29.90".
            o1.amount = string.Format("{0:0.00}", productItem.amount / 100.0);

            CustomPaypal o2 = new CustomPaypal();
            o2.uid = CState.loginShare.myUid.ToString();
            o2.product_id = productItem.product_id;
            o2.client_type = CState.versionAndType;

            JsonSerializerSettings s2 = new JsonSerializerSettings();
            s2.NullValueHandling = NullValueHandling.Ignore;

            // The custom field carries uid, product id and client type as compact JSON; null
            // members are left out by the settings above.
            o1.custom = JsonConvert.SerializeObject(o2, Newtonsoft.Json.Formatting.None, s2);

            //paypal 方式支付
            Process.Start(new ProcessStartInfo(paypal.GetPostPayUrl(o1)) { UseShellExecute = true });
            StartVipQueryTask();
        }

        /// <summary>
        /// Does nothing unless logged in. Otherwise it drops any running timer, resets the tick
        /// count and starts a new DispatcherTimer, whose ticks run on the UI thread so
        /// RefreshMemberStatus can update controls.
        /// </summary>
        private void StartVipQueryTask()
        {
            if (!CState.loginShare.IsValid())
            {
                return;
            }

            StopTimer();
            _executionCount = 0; // 重置计数器
            RefreshVipTask = new System.Windows.Threading.DispatcherTimer();
            RefreshVipTask.Interval = TimeSpan.FromSeconds(3);
            RefreshVipTask.Tick += TimerRefreshVip_Tick;
            RefreshVipTask.Start();
        }

        /// <summary>
        /// Each tick re-reads membership status. The timer keeps running until the 100th tick
        /// whatever status comes back.
        /// </summary>
        private void TimerRefreshVip_Tick(object sender, EventArgs e)
        {
            _executionCount++;
            RefreshMemberStatus(); // 执行任务逻辑

            // 检查是否达到最大执行次数
            if (_executionCount >= MaxExecutions)
            {
                StopTimer(); // 停止并释放资源
            }
        }

        /// <summary>
        /// Acts only on a timer that exists and is enabled; after stopping it, it unhooks the
        /// handler and drops the reference so StartVipQueryTask creates a fresh one.
        /// </summary>
        private void StopTimer()
        {
            if (RefreshVipTask != null && RefreshVipTask.IsEnabled)
            {
                RefreshVipTask.Stop();
                RefreshVipTask.Tick -= TimerRefreshVip_Tick; // 解除事件订阅
                RefreshVipTask = null; // 释放引用，便于垃圾回收
            }
        }

        /// <summary>
        /// Expanding hides the toggle, so it cannot be collapsed from here; switching back to the
        /// member tab shows the toggle again with the expand icon and collapses the list.
        /// </summary>
        private void GdControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (IsPriceExpand)
            {
                GdControl.Background = GlobalGdiResources.GetBrush("price_expand");
                IsPriceExpand = false;
            }
            else
            {
                GdControl.Background = GlobalGdiResources.GetBrush("price_retract");
                GdControl.Visibility = Visibility.Hidden;
                IsPriceExpand = true;
            }

            DisplayProductList();
        }

        /// <summary>
        /// Rebuilds the buttons from the cached product_list without reading the database or
        /// changing the payment panels. Collapsed shows three products here; for example five
        /// products give three buttons, and expanded gives all five.
        /// </summary>
        private void DisplayProductList()
        {
            if (CState.sysArea) //人民币区域
            {
                if (product_list == null || product_list.Count == 0)
                {
                    return;
                }

                int index = 0;
                sp.Children.Clear();
                if (IsPriceExpand)
                {
                    PriceButtonArr = new uPriceButton[product_list.Count];
                    foreach (var sItem in product_list)
                    {
                        GetProductButton(sItem, index);
                        index++;
                    }
                }
                else
                {
                    // Collapsed here means three buttons, while InitProductList uses two.
                    PriceButtonArr = new uPriceButton[3];
                    foreach (var sItem in product_list)
                    {
                        if (index >= 3) { break; }

                        GetProductButton(sItem, index);
                        index++;
                    }
                }

                // Same restore as in InitProductList: a chosen product whose position fits the new
                // array is clicked again, which fetches a new code and restarts polling.
                if (!string.IsNullOrEmpty(IsChooseProductId)) //由于折叠后，没有选中状态
                {
                    for (int ii = 0; ii < product_list.Count; ii++)
                    {
                        if (product_list[ii].product_id == IsChooseProductId)
                        {
                            if (PriceButtonArr.Length > ii) //防止上面刷新后，数据集为空
                            {
                                PriceButtonClick(product_list.ElementAt(ii), PriceButtonArr[ii]);
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                if (product_list == null || product_list.Count == 0)
                {
                    return;
                }

                int index = 0;
                sp.Children.Clear();
                if (IsPriceExpand)
                {
                    PriceButtonArr = new uPriceButton[product_list.Count];
                    foreach (var sItem in product_list)
                    {
                        GetProductPaypalButton(sItem, index);
                        index++;
                    }
                }
                else
                {
                    PriceButtonArr = new uPriceButton[3];
                    foreach (var sItem in product_list)
                    {
                        if (index >= 3) { break; }

                        GetProductPaypalButton(sItem, index);
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the membership service agreement page in the default browser.
        /// </summary>
        private void borderClick(object sender, MouseButtonEventArgs e)
        {
            Process.Start(new ProcessStartInfo("https://www.notesapp.example/membership_service_agreement/") { UseShellExecute = true });
        }

        /// <summary>
        /// 添加订单
        /// </summary>
        /// <param name="productItem"></param>
        private void AddOrderInfo(ProductItem productItem, string unit, string channel)
        {
            // Products without an id are skipped, so no order is posted for them.
            if (string.IsNullOrEmpty(productItem.product_id))
            { return; }

            // This local of type ModelOrder shadows the modelOrder field, so the cached order list
            // is left as it is.
            ModelOrder modelOrder = new ModelOrder();
            modelOrder.product_id = productItem.product_id;
            modelOrder.trade_type = "NATIVE";
            // Price is sent in raw hundredths as text: 2990 becomes "2990".
            modelOrder.price = productItem.amount.ToString();
            modelOrder.price_unit = unit;
            modelOrder.pay_channel = channel;
            modelOrder.client_type = CState.versionAndType;
            // Posted on the thread pool without awaiting; the result is ignored and the payment
            // request goes ahead either way.
            Task.Run(() => { apiV5.ApiPay.AddOrder(modelOrder); });
        }

        #endregion 会员详情

        #region //会员权益

        /// <summary>
        /// Header cell with left and bottom white borders and centred 12 pt text; the member column
        /// is orange.
        /// </summary>
        private Border GetTopMemberCell(string text, bool isMember = false)
        {
            Border border = new Border();
            border.BorderBrush = Brushes.White;
            border.BorderThickness = new Thickness(1, 0, 0, 1);

            TextBlock tb1 = new TextBlock();
            tb1.Foreground = isMember ? ColorHelper.GetBrush("#FF8800") : Brushes.White;
            tb1.FontSize = 12;
            tb1.HorizontalAlignment = HorizontalAlignment.Center;
            tb1.VerticalAlignment = VerticalAlignment.Center;
            tb1.Text = text;
            border.Child = tb1;

            return border;
        }

        /// <summary>
        /// Row cell with a bottom border except on the last row; isLeft left-aligns the text with a
        /// 10.5 margin, and otherwise it is centred.
        /// </summary>
        private Border GetMemberCell(string text, bool isMember = false, bool isLeft = false, bool isLast = false, double sFontSize = 10.5)
        {
            Border border = new Border();
            border.BorderBrush = Brushes.White;
            border.BorderThickness = isLast ? new Thickness(0, 0, 0, 0) : new Thickness(0, 0, 0, 1);

            TextBlock tb1 = new TextBlock();
            tb1.Foreground = isMember ? ColorHelper.GetBrush("#FF8800") : Brushes.White;
            tb1.FontSize = sFontSize;
            if (isLeft)
            {
                tb1.HorizontalAlignment = HorizontalAlignment.Left;
                tb1.Margin = new Thickness(10.5, 0, 0, 0);
            }
            else
            {
                tb1.HorizontalAlignment = HorizontalAlignment.Center;
            }
            tb1.VerticalAlignment = VerticalAlignment.Center;
            tb1.Text = text;
            border.Child = tb1;

            return border;
        }

        /// <summary>
        /// Same borders and text as GetMemberCell, followed by a 14×14 hand-cursor icon that shows
        /// a tooltip.
        /// </summary>
        private Border GetMemberCellWithIcon(string text, bool isMember = false, bool isLeft = false, bool isLast = false, double sFontSize = 10.5)
        {
            Border border = new Border();
            border.BorderBrush = Brushes.White;
            border.BorderThickness = isLast ? new Thickness(0, 0, 0, 0) : new Thickness(0, 0, 0, 1);

            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;

            TextBlock tb1 = new TextBlock();
            tb1.Foreground = isMember ? ColorHelper.GetBrush("#FF8800") : Brushes.White;
            tb1.FontSize = sFontSize;
            if (isLeft)
            {
                tb1.HorizontalAlignment = HorizontalAlignment.Left;
                tb1.Margin = new Thickness(10.5, 0, 0, 0);
            }
            else
            {
                tb1.HorizontalAlignment = HorizontalAlignment.Center;
            }
            tb1.VerticalAlignment = VerticalAlignment.Center;
            tb1.Text = text;
            sp.Children.Add(tb1);

            //增加提示图标
            Grid grid = new Grid();
            grid.Background = GlobalGdiResources.GetBrush("Ntip");
            grid.Height = 14;
            grid.Width = 14;
            grid.Margin = new Thickness(5.0, 0, 0, 0);
            grid.Cursor = Cursors.Hand;
            grid.ToolTip = ResourceUtils.GetResource("ButtonMemberAlertText");
            sp.Children.Add(grid);

            border.Child = sp;

            return border;
        }

        /// <summary>
        /// Cell that always has both left and bottom borders, with centred text.
        /// </summary>
        private Border GetMemberCellEx(string text, bool isMember = false, double sFontSize = 10.5)
        {
            Border border = new Border();
            border.BorderBrush = Brushes.White;
            border.BorderThickness = new Thickness(1, 0, 0, 1);

            TextBlock tb1 = new TextBlock();
            tb1.Foreground = isMember ? ColorHelper.GetBrush("#FF8800") : Brushes.White;
            tb1.FontSize = sFontSize;
            tb1.HorizontalAlignment = HorizontalAlignment.Center;
            tb1.VerticalAlignment = VerticalAlignment.Center;
            tb1.Text = text;
            border.Child = tb1;

            return border;
        }

        /// <summary>
        /// Icon cell with a left border, plus a bottom border unless it is on the last row. With
        /// hasIcon false it is an empty bordered cell; otherwise it shows the member or free check
        /// image.
        /// </summary>
        private Border GetMemberCellIcon(bool isMember = false, bool hasIcon = true, bool isLast = false)
        {
            Border border = new Border();
            border.BorderBrush = Brushes.White;
            border.BorderThickness = isLast ? new Thickness(1, 0, 0, 0) : new Thickness(1, 0, 0, 1);

            if (hasIcon)
            {
                Border b1 = new Border();
                b1.Height = 12.5;
                b1.Width = 12.5;
                b1.Background = isMember ? GlobalGdiResources.GetBrush("member_checked") : GlobalGdiResources.GetBrush("free_check");
                border.Child = b1;
            }
            return border;
        }

        #endregion

        #region 退款政策

        /// <summary>
        /// Opens the refund policy page; InitLanguage attaches this only for non-Chinese text.
        /// </summary>
        private void Detail_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start(new ProcessStartInfo("https://www.notesapp.example/refund-policy/") { UseShellExecute = true });
        }

        #endregion

        #region Tab
        /// <summary>
        /// The sender picks the tab: its label turns orange with an underline, the other labels
        /// turn white, and only its panel is shown. Each tab also resets or loads its own data.
        /// </summary>
        private void Tab_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == SpMember)
            {
                //会员详情
                TbMember.Foreground = ColorHelper.GetBrush("#FF8800");
                BdMember.Visibility = Visibility.Visible;

                TbOrder.Foreground = Brushes.White;
                BdOrder.Visibility = Visibility.Hidden;

                TbActivity.Foreground = Brushes.White;
                BdActivity.Visibility = Visibility.Hidden;

                IsPriceExpand = false;
                GdControl.Background = GlobalGdiResources.GetBrush("price_expand");
                GdControl.Visibility = Visibility.Visible;

                InitMemberStatus();
                // If a product is still chosen, this reload selects it again and so requests a new
                // payment code and restarts polling.
                InitProductList();
                // Cleared after the reload so the next visit to the order tab fetches fresh
                // orders.
                modelOrder = null;

                GdMember.Visibility = Visibility.Visible;
                GdOrder.Visibility = Visibility.Hidden;
                GdActivity.Visibility = Visibility.Hidden;
            }
            else if (sender == SpOrder)
            {
                //订单页面
                GetLastOrderList();

                TbMember.Foreground = Brushes.White;
                BdMember.Visibility = Visibility.Hidden;

                TbOrder.Foreground = ColorHelper.GetBrush("#FF8800");
                BdOrder.Visibility = Visibility.Visible;

                TbActivity.Foreground = Brushes.White;
                BdActivity.Visibility = Visibility.Hidden;

                // Clearing the choice and the payment panel means coming back to the member tab
                // restores no selection and requests no payment.
                IsChooseProductId = null;
                GridBarcode.Background = null;
                TbScanPay.Text = string.Empty;
                TbScanPrice.Text = string.Empty;
                TbAgree.Text = string.Empty;
                TbPrivacy.Text = string.Empty;

                GdMember.Visibility = Visibility.Hidden;
                GdOrder.Visibility = Visibility.Visible;
                GdActivity.Visibility = Visibility.Hidden;
            }
            else if (sender == SpActivity)
            {
                //活动专区
                TbMember.Foreground = Brushes.White;
                BdMember.Visibility = Visibility.Hidden;

                TbOrder.Foreground = Brushes.White;
                BdOrder.Visibility = Visibility.Hidden;

                TbActivity.Foreground = ColorHelper.GetBrush("#FF8800");
                BdActivity.Visibility = Visibility.Visible;

                //------免费领取------
                if (CState.loginShare.IsValid())
                {
                    int statusCode;
                    // The token check is a synchronous server call. The activity window opens only
                    // when it returns true; null or false leaves just the tab switch.
                    bool? checkCode = apiV5.ApiUser.CheckToken(out statusCode);
                    if (checkCode != null && checkCode == true)
                    {
                        string url = "https://h5.notesapp.example/?param=";
                        ModelActivity modelActivity = new ModelActivity();
                        modelActivity.uid = CState.loginShare.myUid;
                        modelActivity.token = CState.loginShare.token;
                        // The uid and token are serialised, encrypted, then escaped so that
                        // characters reserved in URLs do not break the query value.
                        string encryptVal = AesUtils.Encrypt(JsonConvert.SerializeObject(modelActivity));
                        var actCtrl = new WinActivity(url + Uri.EscapeDataString(encryptVal)); //在URL进行转义
                        actCtrl.Show();
                    }
                }

                GdMember.Visibility = Visibility.Hidden;
                GdOrder.Visibility = Visibility.Hidden;
                GdActivity.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region OrderControl
        /// <summary>
        /// On a worker thread, fetches the order list only when none is cached and then rebuilds
        /// the rows, which RefreshOrderList moves to the UI thread. The try covers only starting
        /// the task.
        /// </summary>
        private void GetLastOrderList()
        {
            try
            {
                Task.Run(() =>
                {
                    if (modelOrder == null)
                    {
                        modelOrder = apiV5.ApiPay.GetOrderRewardList();
                    }
                    RefreshOrderList();
                });
            }
            catch { }
        }

        /// <summary>
        /// Rows are WPF controls, so they are built on the dispatcher thread: directly when already
        /// on it, otherwise through a blocking Invoke. A null list or null order_list gives an
        /// empty list.
        /// </summary>
        private void RefreshOrderList()
        {
            if (this.Dispatcher.CheckAccess())
            {
                List<uOrderItem> list = new List<uOrderItem>();
                if (modelOrder != null && modelOrder.order_list != null)
                {
                    int index = 0;
                    foreach (var item in modelOrder.order_list)
                    {
                        list.Add(GetOrderItem(modelOrder.is_have_refund, item, index));
                        index++;
                    }
                }

                // Setting null first makes the list rebuild even when the same source would
                // otherwise be reassigned.
                ListOrderItems.ItemsSource = null;
                ListOrderItems.ItemsSource = list;
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    List<uOrderItem> list = new List<uOrderItem>();
                    if (modelOrder != null && modelOrder.order_list != null)
                    {
                        int index = 0;
                        foreach (var item in modelOrder.order_list)
                        {
                            list.Add(GetOrderItem(modelOrder.is_have_refund, item, index));
                            index++;
                        }
                    }

                    ListOrderItems.ItemsSource = null;
                    ListOrderItems.ItemsSource = list;
                });
            }
        }

        /// <summary>
        /// Builds rows from the cached list without fetching or assigning them; GetOrderItemList
        /// uses it after a refund.
        /// </summary>
        private List<uOrderItem> CreateOrderList()
        {
            List<uOrderItem> list = new List<uOrderItem>();
            if (modelOrder != null && modelOrder.order_list != null)
            {
                int index = 0;
                foreach (var item in modelOrder.order_list)
                {
                    list.Add(GetOrderItem(modelOrder.is_have_refund, item, index));
                    index++;
                }
            }

            return list;
        }

        /// <summary>
        /// Builds a 640×48 row, shades even positions darker, passes in the list-wide refund flag
        /// and hooks its refund button to Refund_Click.
        /// </summary>
        private uOrderItem GetOrderItem(int isHasRefund, ModelOrderItem orderItem, int index)
        {
            uOrderItem order = new uOrderItem();
            order.Height = 48;
            order.Width = 640;
            order.SpOrderItem.Background = Brushes.Transparent;
            // Positions 0, 2 and 4 get the dark brush, and 1 and 3 stay transparent, giving
            // striped rows.
            if (index == 0 || index % 2 == 0)
            {
                order.SpOrderItem.Background = ColorHelper.GetBrush("#27282D");
            }
            order.InitData(isHasRefund, orderItem);

            order.RefundClick += Refund_Click;
            return order;
        }

        /// <summary>
        /// Asks for confirmation, then requests the refund synchronously using the row's
        /// transaction id. On success it sets the list-wide refund flag to 1 and rebuilds every
        /// row, so each InitData sees that a refund now exists.
        /// </summary>
        private void Refund_Click(object sender, RoutedEventArgs e)
        {
            WinMessage popMsg = new WinMessage();
            popMsg.ShowMessage(ResourceUtils.GetResource("SevenRefundTip"), ResourceUtils.GetResource("RefundContent1Msg"), ResourceUtils.GetResource("RefundContent2Msg"), ResourceUtils.GetResource("ButtonCancelText"), ResourceUtils.GetResource("OrderRefundBtn"));
            var dialogResult = popMsg.ShowDialog();
            if (dialogResult == true)
            {
                uOrderItem uItem = sender as uOrderItem;
                if (uItem.OrderInfo != null && apiV5.ApiPay.RefundOrder(uItem.OrderInfo.transaction_id))
                {
                    // The flag lives on the list rather than the row, so every order row is
                    // rebuilt with it set.
                    modelOrder.is_have_refund = 1;
                    ListOrderItems.ItemsSource = null;
                    ListOrderItems.ItemsSource = GetOrderItemList();
                }
            }
        }

        /// <summary>
        /// Fetches on the calling thread when nothing is cached, then builds rows; if the fetch
        /// also gives null, the list comes back empty instead of null.
        /// </summary>
        private List<uOrderItem> GetOrderItemList()
        {
            if (modelOrder == null)
            {
                modelOrder = apiV5.ApiPay.GetOrderRewardList();
            }

            if (modelOrder != null)
            {
                return CreateOrderList();
            }

            return new List<uOrderItem>();
        }
        #endregion
    }
}
