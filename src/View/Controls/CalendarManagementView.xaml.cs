/*
 * Presents the calendar platforms a user can connect, and sends each tile click to an add form, an
 * account-binding login or the membership-benefits view. The constructor fills every tile, and
 * InitView then makes all of them clickable. A background query then asks whether a Microsoft
 * authorization already exists, and if so disables the Microsoft tile on the UI thread. CalDav,
 * Exchange and Microsoft actions all require a valid login with a positive mVipDays; anyone else
 * is sent to the benefits view. Binding runs a modal login, submits the shared binding login state
 * through apiV5, and on success re-runs InitView and, for Microsoft, syncs events.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Panuon.WPF.UI;
using LorroRix.Api;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Login;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// CalendarManagementView.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarManagementView : BaseControl
    {
        /// <summary>
        /// One instance serves both the authorization query in InitView and the bind call in
        /// BindAccount.
        /// </summary>
        private ApiV5 apiV5 = new ApiV5();

        public CalendarManagementView()
        {
            InitializeComponent();
            {
                TbCalendarSync.Text = ResourceUtils.GetResource("CalendarSync");
                BackGrid.Background = GlobalGdiResources.GetBrush("Nback");

                WecomItem.InitData(GlobalGdiResources.GetBrush("NWeComEx"), ResourceUtils.GetResource("WechatCalendarText"), ResourceUtils.GetResource("WeComSubTitleText"));
                DingTalkItem.InitData(GlobalGdiResources.GetBrush("NDingtalk"), ResourceUtils.GetResource("DingTalkText"), ResourceUtils.GetResource("DingTalkSubTitleText"));
                FeishuItem.InitData(GlobalGdiResources.GetBrush("NFeishu"), ResourceUtils.GetResource("LarkText"), ResourceUtils.GetResource("LarkSubTitleText"));

                MicrosoftItem.InitData(GlobalGdiResources.GetBrush("NMicrosoft"), ResourceUtils.GetResource("MicrosoftText"), ResourceUtils.GetResource("MicrosoftSubTitleText"));
                GoogleItem.InitData(GlobalGdiResources.GetBrush("Ngoogle"), ResourceUtils.GetResource("GoogleText"), "副标题副标题副标题副副标题副标题");
                AppleItem.InitData(GlobalGdiResources.GetBrush("NApple"), ResourceUtils.GetResource("AppleIcloudText"), "副标题副标题副标题副副标题副标题");
                ExchangeItem.InitData(GlobalGdiResources.GetBrush("NExchange"), ResourceUtils.GetResource("ExchangeCalendarText"), ResourceUtils.GetResource("ExchangeSubTitleText"));

                CalDavItem.InitData(GlobalGdiResources.GetBrush("NCalDav"), ResourceUtils.GetResource("CalDavCalendarText"), ResourceUtils.GetResource("CalDavSubTitleText"));
                OtherMailItem.InitData(GlobalGdiResources.GetBrush("NMail"), ResourceUtils.GetResource("OtherMailText"), "副标题副标题副标题副副标题副标题");

                // InitView must run after every tile has been initialized, because it sets
                // IsCanClick on each of them.
                InitView();
            }
        }

        private void InitView()
        {
            // 统一处理各个平台的同步状态
            WecomItem.IsCanClick = true; // 企业微信 Exchange账号
            DingTalkItem.IsCanClick = true;  // 钉钉 CalDav账号
            FeishuItem.IsCanClick = true; // 飞书 CalDav账号
            MicrosoftItem.IsCanClick = true;
            GoogleItem.IsCanClick = true;
            AppleItem.IsCanClick = true;
            ExchangeItem.IsCanClick = true;
            CalDavItem.IsCanClick = true;
            OtherMailItem.IsCanClick = true;
            // The authorization query runs off the UI thread. Because all tiles were just enabled,
            // a false result leaves the Microsoft tile clickable.
            Task.Run(() =>
            {
                if (apiV5.ApiUser.LoginAuthQuery(ETypeLoginNew.microsoft.ToString()))
                {
                    RefreshMicrosoftItem();
                }
            });
        }

        /// <summary>
        /// 刷新Microsoft状态
        /// </summary>
        private void RefreshMicrosoftItem()
        {
            // Normally reached from the background task in InitView, so the Invoke branch is the
            // usual path. The direct branch covers calls already on the UI thread.
            if (this.Dispatcher.CheckAccess())
            {
                MicrosoftItem.IsCanClick = false;
            }
            else
            {
                this.Dispatcher.Invoke(() =>
                {
                    MicrosoftItem.IsCanClick = false;
                });
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            System.Windows.Data.BindingOperations.ClearAllBindings(this);
            ReleaseResources();
            // Only the Unloaded handler is detached here.
            Unloaded -= Window_Unloaded;

            GC.SuppressFinalize(this);
        }

        private void ReleaseResources()
        {
            BackGrid.Background = null;

            WecomItem = null;
            DingTalkItem = null;
            FeishuItem = null;
            
            MicrosoftItem = null;
            GoogleItem = null;
            AppleItem = null;
            ExchangeItem = null;
            CalDavItem = null;
            OtherMailItem = null;
        }

        private void BackGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the back area returns to the calendar list page.
            CState.windowControl.ShowCalendarManagementListPage();
        }

        #region
        private void AddCaldav_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // CalDav协议的支持
            if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
            {
                // Senders are compared by reference with the tile fields. DingTalk, Feishu and
                // CalDav share the first argument 1, and the second argument (1, 2, 3) tells them
                // apart. A sender matching none of them does nothing.
                if (sender == DingTalkItem)
                {
                    CState.windowControl.ShowCalendarAddFormView(1, 1);
                    return;
                }
                else if (sender == FeishuItem)
                {
                    CState.windowControl.ShowCalendarAddFormView(1, 2);
                    return;
                }
                else if (sender == CalDavItem)
                {
                    CState.windowControl.ShowCalendarAddFormView(1, 3);
                    return;
                }
            }
            else
            {
                CState.windowControl.ShowMemberBenefits();
            }
        }

        private void AddExchange_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // 微软Exchange协议的支持
            if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
            {
                // WeCom and Exchange share the first argument 2, and the second argument (1, 2)
                // tells them apart. Any other sender does nothing.
                if (sender == WecomItem)
                {
                    CState.windowControl.ShowCalendarAddFormView(2, 1);
                    return;
                }
                else if (sender == ExchangeItem)
                {
                    CState.windowControl.ShowCalendarAddFormView(2, 2);
                    return;
                }
            }
            else
            {
                CState.windowControl.ShowMemberBenefits();
            }
        }
        #endregion

        #region 第三方登录账号的完成绑定
        /// <summary>
        /// Microsoft
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BindMicrosoft_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Same login and mVipDays gate as the add handlers.
            if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
            {
                BindNavigate(ETypeLoginNew.microsoft);
            }
            else
            {
                CState.windowControl.ShowMemberBenefits();
            }
        }

        /// <summary>
        /// 第三方登录账号完成绑定的跳转
        /// </summary>
        /// <param name="loginType">The login type.</param>
        private void BindNavigate(ETypeLoginNew loginType)
        {
            // A fresh LoginShare(false) replaces any earlier binding state before the dialog
            // opens. BindAccount later submits this same CState.userShareForBinding.
            CState.userShareForBinding = new LoginShare(false);

            WinLogin w = new WinLogin(loginType, true)
            {
                Topmost = true
            };
            // A false or null dialog result means nothing is bound.
            if (w.ShowDialog() ?? false)
            {
                BindAccount(loginType);
            }
        }

        /// <summary>
        /// Binds the account.
        /// </summary>
        private void BindAccount(ETypeLoginNew loginType)
        {
            var msg = string.Empty;
            var result = -1;
            // On failure, msg and result carry the server's explanation. They start as empty and
            // -1.
            if (apiV5.ApiUser.LoginAuthBind(CState.userShareForBinding, out msg, out result))
            {
                // 登录成功
                InitView();
                // InitView re-enables the tiles and repeats the Microsoft authorization check.
                // Only a Microsoft binding then triggers an event sync by type.
                if(loginType == ETypeLoginNew.microsoft)
                {
                    CState.appData.appEventsData.SyncEventsByType(ETypeLoginNew.microsoft.ToString());
                }
            }
            else
            {
                // A result of 15 shows a fixed localized error. Any other failure shows the
                // message text returned by the bind call.
                if (result == 15)
                {
                    WinMessage tipWin = new WinMessage();
                    tipWin.ShowMessage(ResourceUtils.GetResource("BindAccountErrorTip"), ResourceUtils.GetResource("BindAccountErrorMsg"));
                    tipWin.ShowDialog();
                }
                else
                {
                    WinMessage tipWin = new WinMessage();
                    tipWin.ShowMessage(msg);
                    tipWin.ShowDialog();
                }
            }
        }
        #endregion
    }
}
