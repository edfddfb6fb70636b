/*
 * Renders one order row with its time, product or reward text, amount, payment method and a refund
 * button whose look and behaviour depend on the order's kind and state. InitData fills the row
 * and, through a chain of early returns, either hides the button behind a refunded label, shows it
 * greyed with a tooltip or leaves it clickable. Only the clickable case sets IsRefundClick. The
 * click handler checks that flag and, when it is set, raises the bubbling RefundClick event so the
 * owning list can act on the order.
 */
using LorroRix.Common;
using LorroRix.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uOrderItem.xaml 的交互逻辑
    /// </summary>
    public partial class uOrderItem : UserControl
    {
        #region 属性

        /// <summary>
        /// Order last passed to InitData, kept so that RefundClick handlers can tell which order
        /// the row shows.
        /// </summary>
        public ModelOrderItem OrderInfo { get; set; }

        #endregion

        /// <summary>
        /// True only when InitData left the refund button active; it is reset at the start of each
        /// InitData, so a reused row never keeps a previous order's state.
        /// </summary>
        bool IsRefundClick = false;
        //退款按钮
        public static readonly RoutedEvent RefundClickEvent = EventManager.RegisterRoutedEvent("RefundClickEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<Object>), typeof(Int32));

        public uOrderItem()
        {
            InitializeComponent();

            // Both labels start bound to these resource keys; later branches may rebind them to
            // other keys, such as the subscription and reward texts.
            Utils.ResourceUtils.SetDynamicResourceKey(TbRefunded, uBorderTextBlock.TextProperty, "OrderRefunded");
            Utils.ResourceUtils.SetDynamicResourceKey(TbRefund, uBorderTextBlock.TextProperty, "OrderRefundBtn");
        }

        /// <summary>
        /// When IsCanRefund equals 1, the button is greyed and the HaveRefundedTip text is added;
        /// any other value lets a refund-eligible order keep the button active.
        /// </summary>
        public void InitData(int IsCanRefund, ModelOrderItem orderItem)
        {
            IsRefundClick = false;
            OrderInfo = orderItem;
            TbTime.Text = orderItem.create_time;
            // 处理奖励订单显示
            if (orderItem.IsRewardOrder())
            {
                // Reward orders have no price and no refund action, so both refund controls and
                // the amount are blanked.
                TbRefunded.Visibility = Visibility.Hidden;
                TbRefund.Visibility = Visibility.Hidden;
                TbAmount.Text = "";
                // The member text puts the reward_days count into the RewardMemberText resource;
                // below, reward_type 0 shows the register reward label and any other value,
                // including 2, shows the payment reward label.
                TbMember.Text = string.Format(Utils.ResourceUtils.GetResource("RewardMemberText"), orderItem.reward_days);
                // 设置支付方式显示
                if (orderItem.reward_type == 0)
                {
                    // 注册奖励
                    Utils.ResourceUtils.SetDynamicResourceKey(TbPayMethod, TextBlock.TextProperty, "RegisterRewardText");
                }
                else
                {
                    // 完成支付奖励
                    Utils.ResourceUtils.SetDynamicResourceKey(TbPayMethod, TextBlock.TextProperty, "PayRewardText");
                }
                // 处理已回收状态
                if (orderItem.reward_type == 2)
                {
                    // reward_type 2 also shows the red recovered label in the refund area.
                    TbRefunded.Foreground = Brushes.Red;
                    Utils.ResourceUtils.SetDynamicResourceKey(TbRefunded, uBorderTextBlock.TextProperty, "RewardRecoveredText");
                    TbRefunded.Visibility = Visibility.Visible;
                }
            }
            else
            {
                // 付费订单处理
                TbMember.Text = orderItem.product_name;
                // amount is a count of cents, formatted by GetPriceStr and prefixed with the
                // order's unit.
                TbAmount.Text = orderItem.GetUnit() + GetPriceStr(orderItem.amount);
                TbPayMethod.Text = orderItem.GetPayType();
                // Every branch below checks is_refund 2 first; the first two branches then check
                // expiry (is_over 1) and after that IsCanRefund, returning as soon as the final
                // state is set.
                if (orderItem.IsDisplayRefund())
                {
                    if (orderItem.is_refund == 2)
                    {
                        //已退款
                        TbRefunded.Visibility = Visibility.Visible;
                        TbRefund.Visibility = Visibility.Hidden;
                        return;
                    }
                    TbRefunded.Visibility = Visibility.Hidden;
                    if (orderItem.is_over == 1)
                    {
                        // Expired order: the button is greyed, shows an arrow cursor and stays
                        // inactive; when IsCanRefund is 1, the tooltip joins the expiry reason
                        // with the already-refunded one.
                        TbRefund.BorderBrush = ColorHelper.GetBrush("#666666");
                        TbRefund.Foreground = ColorHelper.GetBrush("#666666");
                        TbRefund.Cursor = Cursors.Arrow;
                        if (IsCanRefund == 1)
                        {
                            TbRefund.ToolTip = Utils.ResourceUtils.GetResource("OverRefundTip") + "\r\n" + Utils.ResourceUtils.GetResource("HaveRefundedTip");
                        }
                        else
                        {
                            TbRefund.ToolTip = Utils.ResourceUtils.GetResource("OverRefundTip");
                        }
                        TbRefund.Visibility = Visibility.Visible;
                        IsRefundClick = false;
                        return;
                    }
                    if (IsCanRefund == 1)
                    {
                        TbRefund.BorderBrush = ColorHelper.GetBrush("#666666");
                        TbRefund.Foreground = ColorHelper.GetBrush("#666666");
                        TbRefund.Cursor = Cursors.Arrow;
                        TbRefund.ToolTip = Utils.ResourceUtils.GetResource("HaveRefundedTip");
                        TbRefund.Visibility = Visibility.Visible;
                        IsRefundClick = false;
                        return;
                    }
                    else
                    {
                        //可退款
                        TbRefund.Visibility = Visibility.Visible;
                        // This is the only path that enables the click: a refund-displayable order
                        // that is not refunded, not expired and has IsCanRefund other than 1.
                        IsRefundClick = true;
                        return;
                    }
                }
                else if (orderItem.IsDisplayStatus())
                {
                    //huawei
                    if (orderItem.is_refund == 2)
                    {
                        //已退款
                        TbRefunded.Visibility = Visibility.Visible;
                        TbRefund.Visibility = Visibility.Hidden;
                        return;
                    }
                    // The decision order matches the refund branch, but the last case stays greyed
                    // with its own tooltip, so these orders never raise RefundClick.
                    TbRefunded.Visibility = Visibility.Hidden;
                    if (orderItem.is_over == 1)
                    {
                        TbRefund.BorderBrush = ColorHelper.GetBrush("#666666");
                        TbRefund.Foreground = ColorHelper.GetBrush("#666666");
                        TbRefund.Cursor = Cursors.Arrow;
                        if (IsCanRefund == 1)
                        {
                            TbRefund.ToolTip = Utils.ResourceUtils.GetResource("OverRefundTip") + "\r\n" + Utils.ResourceUtils.GetResource("HaveRefundedTip");
                        }
                        else
                        {
                            TbRefund.ToolTip = Utils.ResourceUtils.GetResource("OverRefundTip");
                        }
                        TbRefund.Visibility = Visibility.Visible;
                        IsRefundClick = false;
                        return;
                    }
                    if (IsCanRefund == 1)
                    {
                        TbRefund.BorderBrush = ColorHelper.GetBrush("#666666");
                        TbRefund.Foreground = ColorHelper.GetBrush("#666666");
                        TbRefund.Cursor = Cursors.Arrow;
                        TbRefund.ToolTip = Utils.ResourceUtils.GetResource("HaveRefundedTip");
                        TbRefund.Visibility = Visibility.Visible;
                        IsRefundClick = false;
                        return;
                    }
                    else
                    {
                        TbRefund.BorderBrush = ColorHelper.GetBrush("#666666");
                        TbRefund.Foreground = ColorHelper.GetBrush("#666666");
                        TbRefund.Cursor = Cursors.Arrow;
                        TbRefund.ToolTip = Utils.ResourceUtils.GetResource("HuaweiRefundedTip");
                        TbRefund.Visibility = Visibility.Visible;
                        IsRefundClick = false;
                        return;
                    }
                }
                else if (orderItem.IsSubscribeOrder())
                {
                    //订阅
                    if (orderItem.is_refund == 2)
                    {
                        //已退款
                        Utils.ResourceUtils.SetDynamicResourceKey(TbRefunded, uBorderTextBlock.TextProperty, "OrderUnsubscribed");
                        // Subscription orders show the unsubscribed label instead of the refunded
                        // one when is_refund is 2.
                        TbRefunded.Visibility = Visibility.Visible;
                        TbRefund.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        TbRefunded.Visibility = Visibility.Hidden;
                        // The button text is rebound to the unsubscribe key, and the button stays
                        // inactive.
                        Utils.ResourceUtils.SetDynamicResourceKey(TbRefund, uBorderTextBlock.TextProperty, "OrderUnsubscribedBtn");
                        TbRefund.BorderBrush = ColorHelper.GetBrush("#666666");
                        TbRefund.Foreground = ColorHelper.GetBrush("#666666");
                        TbRefund.Cursor = Cursors.Arrow;
                        TbRefund.ToolTip = Utils.ResourceUtils.GetResource("SubscribeRefundedTip");
                        TbRefund.Visibility = Visibility.Visible;
                        IsRefundClick = false;
                    }
                }
                else
                {
                    //其他
                    if (orderItem.is_refund == 2)
                    {
                        //已退款
                        TbRefunded.Visibility = Visibility.Visible;
                        TbRefund.Visibility = Visibility.Hidden;
                        return;
                    }
                    TbRefunded.Visibility = Visibility.Hidden;
                    // Rebinding to OrderRefundBtn restores the default button text, which the
                    // subscription branch rebinds.
                    Utils.ResourceUtils.SetDynamicResourceKey(TbRefund, uBorderTextBlock.TextProperty, "OrderRefundBtn");
                    TbRefund.BorderBrush = ColorHelper.GetBrush("#666666");
                    TbRefund.Foreground = ColorHelper.GetBrush("#666666");
                    TbRefund.Cursor = Cursors.Arrow;
                    TbRefund.ToolTip = Utils.ResourceUtils.GetResource("OtherRefundedTip");
                    TbRefund.Visibility = Visibility.Visible;
                    IsRefundClick = false;
                }
            }
        }

        /// <summary>
        /// Turns a cent string into a price with as few decimals as needed: "2000" gives "20",
        /// "1990" gives "19.9" and "1999" gives "19.99". A null or empty string counts as 0, and a
        /// non-numeric string makes Convert.ToInt32 throw.
        /// </summary>
        private string GetPriceStr(string amount)
        {
            string priceStr = "";
            int cents = string.IsNullOrEmpty(amount) ? 0 : Convert.ToInt32(amount);
            if (cents % 100 == 0)
            {
                priceStr = (cents / 100) + "";
            }
            else if (cents % 10 == 0)
            {
                // The decimal separator follows the current culture.
                priceStr = ((double)cents / 100.00).ToString("0.0");
            }
            else
            {
                priceStr = ((double)cents / 100.00).ToString("0.00");
            }
            return priceStr;
        }

        private void Refund_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // An inactive button swallows the click, so RefundClick fires only for rows that
            // InitData marked refundable.
            if (IsRefundClick)
            {
                RoutedEventArgs eventArgs = new RoutedEventArgs(RefundClickEvent, this);
                this.RaiseEvent(eventArgs);
            }
        }

        public event RoutedEventHandler RefundClick //新增一个RefundClick来对应前面定义的路由事件RefundClickEvent
        {
            add { this.AddHandler(RefundClickEvent, value); }
            remove { this.RemoveHandler(RefundClickEvent, value); }
        }
    }
}
