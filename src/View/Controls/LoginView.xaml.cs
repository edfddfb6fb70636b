/*
 * Drives the account panel: with no valid session it shows provider sign-in buttons behind a
 * privacy and terms agreement, and with one it shows the user's UID, VIP status and which
 * providers are linked, so each can be linked or unlinked. Every provider except google goes
 * through a modal WinLogin dialog, while google runs cLoginGoogle.GetInfo on a background thread
 * and a one-second DispatcherTimer polls for its result on the UI thread. InitLoginStatus sets
 * isBind from CState.loginShare, and that flag decides whether a click signs in through LoginEnd
 * or links through BindAccount; bindCount from the server's link list guards unlinking. After each
 * sign-in, link, unlink, sign-out or account deletion, InitLoginStatus is rerun and the main
 * window's winView refreshed, so both views follow the shared CState.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.Local;
using LorroRix.Login;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.ViewCtrl;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : LorroRix.Base.BaseControl
    {
        /// <summary>
        /// apiV5 carries every server call here (login, link list, bind, unbind, account deletion);
        /// localDB holds the local user info and event rows.
        /// </summary>
        ApiV5 apiV5 = new ApiV5();
        LocalDb localDB = new LocalDb();

        /// <summary>
        /// Ticks once a second (interval set in the constructor); only the google button starts it,
        /// the other buttons stop it, and it stops itself once a google user has been handled.
        /// </summary>
        DispatcherTimer timerOther = new DispatcherTimer();
        /// <summary>
        /// Its user field is set to null before each google attempt, so a non-null user is what
        /// tells the timer the attempt has finished.
        /// </summary>
        CLoginGoogle cLoginGoogle = new CLoginGoogle();
        
        /// <summary>
        /// Records the clicked provider as 1 to 6, in the order weixin, qq, google, huawei,
        /// microsoft, apple; this class only writes it.
        /// </summary>
        int loginDiv;
        /// <summary>
        /// Background thread running the google flow; a new google click aborts and joins the
        /// previous one before starting another.
        /// </summary>
        Thread oThread;
        /// <summary>
        /// Number of linked providers the server reported; 0 when signed out or when the list could
        /// not be read, and an unlink is refused while it equals 1.
        /// </summary>
        int bindCount;
        /// <summary>
        /// True while signed in, which turns a provider click into linking that provider to the
        /// current account instead of signing in.
        /// </summary>
        bool isBind;
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginView()
        {
            // Must run first, because every named element used below is created by it.
            InitializeComponent();

            LogoGrid.Background = GlobalGdiResources.GetBrush("Nlogo");
            TbTitle.Text = ResourceUtils.GetResource("ProgramName");
            TbContent.Text = ResourceUtils.GetResource("ProgramIntro");
            TbComment.Text = ResourceUtils.GetResource("LoginComment");
            // The six provider buttons start with the same LoginText status and the same numeric
            // arguments; InitLoginStatus then replaces the status and clickability through
            // ChangeData.
            LoginWx.InitData(GlobalGdiResources.GetBrush("Nweixin"), ResourceUtils.GetResource("WeixinLogin"),
                ResourceUtils.GetResource("LoginText"), 40, 66);
            LoginQQ.InitData(GlobalGdiResources.GetBrush("qq"), ResourceUtils.GetResource("QQLogin"),
                ResourceUtils.GetResource("LoginText"), 40, 66);
            LoginGoogle.InitData(GlobalGdiResources.GetBrush("Ngoogle"), ResourceUtils.GetResource("GoogleLogin"),
                ResourceUtils.GetResource("LoginText"), 40, 66);
            LoginHuawei.InitData(GlobalGdiResources.GetBrush("huawei"), ResourceUtils.GetResource("HuaweiLogin"),
                ResourceUtils.GetResource("LoginText"), 40, 66);
            LoginMicrosoft.InitData(GlobalGdiResources.GetBrush("NMicrosoft"), ResourceUtils.GetResource("MicrosoftLogin"),
                ResourceUtils.GetResource("LoginText"), 40, 66);
            LoginApple.InitData(GlobalGdiResources.GetBrush("NApple"), ResourceUtils.GetResource("AppleLogin"),
                ResourceUtils.GetResource("LoginText"), 40, 66);
            TbAgreePrivacy.Text = ResourceUtils.GetResource("AgreePrivacyText");
            TbPrivacy.Text = ResourceUtils.GetResource("PrivacyText");
            TbClause.Text = ResourceUtils.GetResource("ClauseText");
            VipIcon.Background = GlobalGdiResources.GetBrush("NVip");
            TbExitLogin.Text = ResourceUtils.GetResource("ButtonExitLoginText");
            TbLogOut.Text = ResourceUtils.GetResource("ButtonDeleteAccountText");

            // With a one-second interval, a google result stored by the background thread is
            // picked up within about a second.
            timerOther.Interval = new TimeSpan(0, 0, 1);
            timerOther.Tick += TimerOther_Tick;

            // Lays out the signed-in or signed-out state before the view is first shown.
            InitLoginStatus();

            // Membership status is refreshed off the UI thread and only when a session exists;
            // failures are only logged, and nothing is redrawn here, so the VIP days shown are
            // those in loginShare at the last InitLoginStatus.
            if (CState.loginShare.IsValid())
            {
                Task.Run(() =>
                {
                    try
                    {
                        apiV5.ApiMember.RefreshMemberStatus();
                    }
                    catch (Exception ex)
                    {
                        WriteLog.Write("LoginView.RefreshVip", ex);
                    }
                });
            }
        }

        /// <summary>
        /// Runs on the UI thread, so it may touch controls and open dialogs through LoginEnd or
        /// BindAccount; until the background thread sets cLoginGoogle.user each tick does nothing.
        /// </summary>
        private void TimerOther_Tick(object sender, EventArgs e)
        {
            if (cLoginGoogle.user != null)
            {
                UserOpenWX user = cLoginGoogle.user;

                // Signed out: the google profile fills the shared CState.loginShare and finishes
                // sign-in. Signed in: it fills a separate userShareForBinding and links google to
                // the current account. Both paths copy the same fields and tag open_type as
                // google.
                if (!isBind)
                {
                    // enabled is set before LoginEnd sends the session; LoginEnd sets it again
                    // after a successful login.
                    CState.loginShare.enabled = true;
                    CState.loginShare.GetFromWeiXin(user);
                    CState.loginShare.openid = user.openid;
                    CState.loginShare.unionid = user.unionid;
                    CState.loginShare.nickname = user.nickname;
                    CState.loginShare.city = user.city;
                    CState.loginShare.province = user.province;
                    CState.loginShare.country = user.country;
                    CState.loginShare.privilege = user.privileges;
                    CState.loginShare.gender = user.sex;
                    CState.loginShare.open_type = "google";
                    CState.loginShare.mlogin = new DataLogin
                    {
                        open_id = user.openid,
                        open_nick = user.nickname,
                        union_id = user.unionid
                    };
                    CState.loginShare.eTypeLogin = ETypeLoginNew.google;
                    LoginEnd();
                }
                else
                {
                    // A new LoginShare(false) per attempt keeps no field from an earlier linking
                    // attempt in the object sent to LoginAuthBind.
                    CState.userShareForBinding = new LoginShare(false);
                    CState.userShareForBinding.GetFromWeiXin(user);
                    CState.userShareForBinding.openid = user.openid;
                    CState.userShareForBinding.unionid = user.unionid;
                    CState.userShareForBinding.nickname = user.nickname;
                    CState.userShareForBinding.city = user.city;
                    CState.userShareForBinding.province = user.province;
                    CState.userShareForBinding.country = user.country;
                    CState.userShareForBinding.privilege = user.privileges;
                    CState.userShareForBinding.gender = user.sex;
                    CState.userShareForBinding.open_type = "google";
                    CState.userShareForBinding.mlogin = new DataLogin
                    {
                        open_id = user.openid,
                        open_nick = user.nickname,
                        union_id = user.unionid
                    };
                    CState.userShareForBinding.eTypeLogin = ETypeLoginNew.google;
                    BindAccount(ETypeLoginNew.google);
                }

                // Stopping after the result is handled keeps the same user from being processed
                // again on the next tick; the null check covers a timer already released on
                // unload.
                if (timerOther != null) timerOther.Stop();
            }
        }

        /// <summary>
        /// Clears bindings, releases resources and removes itself from Unloaded, so this teardown
        /// runs at most once per subscription.
        /// </summary>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            BindingOperations.ClearAllBindings(this);
            ReleaseResources();
            Unloaded -= Window_Unloaded;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops brushes and the field references to the provider buttons and the google helper;
        /// the timer is stopped before its field is nulled so no further tick is scheduled.
        /// </summary>
        private void ReleaseResources()
        {
            LogoGrid.Background = null;
            VipIcon.Background = null;
            LoginWx = null;
            LoginQQ = null;
            LoginGoogle = null;
            LoginHuawei = null;
            LoginMicrosoft = null;
            LoginApple = null;
            cLoginGoogle = null;

            timerOther.Stop();
            timerOther = null;
        }

        /// <summary>
        /// 初始化登录状态
        /// </summary>
        public void InitLoginStatus()
        {
            // Any exception from the layout steps or the server call is logged, leaving the view
            // as far as it had been updated.
            try
            {
                if (CState.loginShare.IsValid())
                {
                    GridUnLogin.Visibility = Visibility.Collapsed;
                    GridLogin.Visibility = Visibility.Visible;
                    StepAgree.Visibility = Visibility.Collapsed;
                    TbLogOut.Visibility = Visibility.Visible;
                    // The signed-in layout hides the agreement row, so each row moves up 35:
                    // GdLogin1 sits at 36 instead of 71, and the three rows stay 88 apart (36,
                    // 124, 212 versus 71, 159, 247).
                    TbComment.Margin = new Thickness(0, 0, 0, 0);
                    GdLogin1.Margin = new Thickness(0, 36, 0, 0);
                    GdLogin2.Margin = new Thickness(0, 124, 0, 0);
                    GdLogin3.Margin = new Thickness(0, 212, 0, 0);

                    // Falls back to the Nuser brush when no head image has been loaded.
                    AvatarGrid.Background = CState.loginShare.headImg != null
                        ? CState.loginShare.headImg
                        : GlobalGdiResources.GetBrush("Nuser");
                    TbUid.Text = "UID: " + CState.loginShare.myUid;
                    // A positive mVipDays shows the VIP icon and formats the day count into
                    // MemberExpiredText; zero or below hides the icon and shows the non-member
                    // text.
                    if (CState.loginShare.mVipDays > 0)
                    {
                        VipIcon.Visibility = Visibility.Visible;
                        TbVipExpired.Text = string.Format(ResourceUtils.GetResource("MemberExpiredText"),
                            CState.loginShare.mVipDays);
                    }
                    else
                    {
                        VipIcon.Visibility = Visibility.Collapsed;
                        TbVipExpired.Text = ResourceUtils.GetResource("UnMemberStatusText");
                    }

                    // All provider buttons are shown when signed in, except QQ, which is shown
                    // only when CState.sysArea is true.
                    LoginWx.Visibility = Visibility.Visible;
                    if (CState.sysArea)
                        LoginQQ.Visibility = Visibility.Visible;
                    else
                        LoginQQ.Visibility = Visibility.Collapsed;
                    LoginGoogle.Visibility = Visibility.Visible;
                    LoginHuawei.Visibility = Visibility.Visible;
                    LoginMicrosoft.Visibility = Visibility.Visible;
                    LoginApple.Visibility = Visibility.Visible;

                    // Synchronous call on the UI thread; a null result is handled the same way as
                    // a non-zero code.
                    CommRtnOther result = apiV5.ApiUser.LoginAuthList();
                    if (result != null)
                    {
                        if (result.code == 0)
                        {
                            // data holds a JSON array of strings, one ETypeLoginNew value per
                            // linked provider. bindCount counts the entries.
                            var list = JsonConvert.DeserializeObject<List<string>>(result.data.ToString());
                            // For example, a list with two entries sets bindCount to 2, so one of
                            // them may be unlinked; with one entry the unlink handler refuses.
                            bindCount = list.Count;
                            BingLoginType(list);
                        }
                        else
                        {
                            bindCount = 0;
                            // A single "0" entry matches no provider. bindCount stays 0, so the
                            // only-one-provider guard on unlinking does not fire after a failed
                            // list call.
                            List<string> list = new List<string>() { "0" };
                            BingLoginType(list);
                        }
                        // Every signed-in path sets isBind, whatever the list call returned, so
                        // clicks from here on link rather than sign in.
                        isBind = true;
                    }
                    else
                    {
                        bindCount = 0;
                        List<string> list = new List<string>() { "0" };
                        BingLoginType(list);
                        isBind = true;
                    }
                }
                else
                {
                    // Signed-out state: no links are counted and clicks sign in.
                    bindCount = 0;
                    isBind = false;
                    GridUnLogin.Visibility = Visibility.Visible;
                    GridLogin.Visibility = Visibility.Collapsed;
                    StepAgree.Visibility = Visibility.Visible;
                    TbLogOut.Visibility = Visibility.Collapsed;
                    TbComment.Margin = new Thickness(0, 35, 0, 0);
                    GdLogin1.Margin = new Thickness(0, 71, 0, 0);
                    GdLogin2.Margin = new Thickness(0, 159, 0, 0);
                    GdLogin3.Margin = new Thickness(0, 247, 0, 0);

                    // Passing false marks each button as unlinked, and IsCanClick lets it start a
                    // sign-in.
                    LoginWx.ChangeData(ResourceUtils.GetResource("LoginText"), false, true);
                    LoginWx.IsCanClick = true;
                    LoginQQ.ChangeData(ResourceUtils.GetResource("LoginText"), false, true);
                    LoginQQ.IsCanClick = true;
                    LoginGoogle.ChangeData(ResourceUtils.GetResource("LoginText"), false, true);
                    LoginGoogle.IsCanClick = true;
                    LoginHuawei.ChangeData(ResourceUtils.GetResource("LoginText"), false, true);
                    LoginHuawei.IsCanClick = true;
                    LoginMicrosoft.ChangeData(ResourceUtils.GetResource("LoginText"), false, true);
                    LoginMicrosoft.IsCanClick = true;
                    LoginApple.ChangeData(ResourceUtils.GetResource("LoginText"), false, true);
                    LoginApple.IsCanClick = true;

                    if (CState.sysArea)
                        LoginQQ.Visibility = Visibility.Visible;
                    else
                        LoginQQ.Visibility = Visibility.Collapsed;

                    // The agreement box is cleared each time the signed-out state is shown, so
                    // after a sign-out the user must agree again before signing in.
                    CbCheck.IsChecked = false;
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("LoginView Load", ex);
            }
        }

        /// <summary>
        /// Turns the server's list of numeric type strings into six flags, then sets each button: a
        /// linked provider shows BingText and cannot be clicked, an unlinked one shows NoBingText
        /// and stays clickable for linking. A non-numeric entry makes Convert.ToInt32 throw before
        /// any button is updated, and InitLoginStatus logs it.
        /// </summary>
        private void BingLoginType(List<string> loginTypeList)
        {
            bool bWx = false;
            bool bQq = false;
            bool bGoogle = false;
            bool bComiBox = false;
            bool bGatePay = false;
            bool bApple = false;
            bool bHuawei = false;

            foreach (var loginType in loginTypeList)
            {
                int type = Convert.ToInt32(loginType);
                // Each entry is one ETypeLoginNew value and each flag latches once true.
                // bComiBox holds microsoft and bGatePay apple.
                if (!bWx)
                    bWx = type == (int)ETypeLoginNew.weixin;
                if (!bHuawei)
                    bHuawei = type == (int)ETypeLoginNew.huawei;
                if (!bQq)
                    bQq = type == (int)ETypeLoginNew.qq;
                if (!bGoogle)
                    bGoogle = type == (int)ETypeLoginNew.google;
                if (!bComiBox)
                    bComiBox = type == (int)ETypeLoginNew.microsoft;
                if (!bGatePay)
                    bGatePay = type == (int)ETypeLoginNew.apple;
            }

            // Buttons are updated in the same order for each provider: status text, linked flag,
            // then clickability as the inverse of the flag.
            LoginWx.ChangeData(bWx ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), bWx, true);
            LoginWx.IsCanClick = !bWx;
            LoginQQ.ChangeData(bQq ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), bQq, true);
            LoginQQ.IsCanClick = !bQq;
            LoginGoogle.ChangeData(bGoogle ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), bGoogle, true);
            LoginGoogle.IsCanClick = !bGoogle;
            LoginHuawei.ChangeData(bHuawei ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), bHuawei, true);
            LoginHuawei.IsCanClick = !bHuawei;
            LoginMicrosoft.ChangeData(bComiBox ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), bComiBox, true);
            LoginMicrosoft.IsCanClick = !bComiBox;
            LoginApple.ChangeData(bGatePay ? ResourceUtils.GetResource("BingText") : ResourceUtils.GetResource("NoBingText"), bGatePay, true);
            LoginApple.IsCanClick = !bGatePay;
        }

        /// <summary>
        /// Shared handler for all six provider buttons; isBind picks linking (BindNavigate or
        /// BindAccount) over signing in (IniNavigate or LoginEnd), and the two branches are
        /// otherwise parallel.
        /// </summary>
        private void Login_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            if (isBind)
            {
                // Buttons other than google stop the timer, so a google attempt still running
                // cannot finish sign-in or linking after another provider has been chosen.
                if (sender == LoginWx)
                {
                    timerOther.Stop();
                    loginDiv = 1;
                    BindNavigate(ETypeLoginNew.weixin);
                }
                else if (sender == LoginQQ)
                {
                    timerOther.Stop();
                    loginDiv = 2;
                    BindNavigate(ETypeLoginNew.qq);
                }
                else if (sender == LoginGoogle)
                {
                    loginDiv = 3;
                    // Any earlier google thread is aborted and joined, with its exceptions
                    // ignored, so at most one google flow runs at a time.
                    if (oThread != null)
                    {
                        try
                        {
                            oThread.Abort();
                            oThread.Join();
                        }
                        catch (Exception) { }
                    }
                    // Clearing user before the new thread starts keeps the timer from taking the
                    // previous attempt's result.
                    cLoginGoogle.user = null;
                    oThread = new Thread(cLoginGoogle.GetInfo)
                    {
                        IsBackground = true
                    };
                    oThread.Start();

                    // Started after the thread, the timer keeps polling until the thread stores a
                    // user.
                    timerOther.Start();
                }
                else if (sender == LoginHuawei)
                {
                    timerOther.Stop();
                    loginDiv = 4;
                    BindNavigate(ETypeLoginNew.huawei);
                }
                else if (sender == LoginMicrosoft)
                {
                    timerOther.Stop();
                    loginDiv = 5;
                    BindNavigate(ETypeLoginNew.microsoft);
                }
                else if (sender == LoginApple)
                {
                    timerOther.Stop();
                    loginDiv = 6;
                    BindNavigate(ETypeLoginNew.apple);
                }
            }
            else
            {
                // Agreement gate: with the box unchecked a dialog lists the two policy pages;
                // choosing agree checks the box and calls this handler again, which now passes the
                // gate. The return stops this first call from also signing in, and declining
                // starts nothing.
                if (!(CbCheck.IsChecked ?? false))
                {
                    Dictionary<string, string> clause = new Dictionary<string, string>();
                    clause.Add(ResourceUtils.GetResource("PrivacyText"), "https://www.notesapp.example/privacy-policy/");
                    clause.Add(ResourceUtils.GetResource("ClauseText"), "https://www.notesapp.example/service_terms/");
                    WinMessage winMessage = new WinMessage();
                    winMessage.ShowMessage(ResourceUtils.GetResource("SlaTitleMsg"), ResourceUtils.GetResource("SlaContentMsg"), clause, ResourceUtils.GetResource("ButtonReturnText"), ResourceUtils.GetResource("ButtonAgreeText"));
                    bool? result = winMessage.ShowDialog();
                    if (result == true)
                    {
                        CbCheck.IsChecked = true;
                        Login_PreviewMouseLeftButtonDown(sender, e);
                    }
                    return;
                }

                // Same dispatch as the linking branch, but each non-google provider opens the
                // sign-in dialog through IniNavigate.
                if (sender == LoginWx)
                {
                    timerOther.Stop();
                    loginDiv = 1;
                    IniNavigate(ETypeLoginNew.weixin);
                }
                else if (sender == LoginQQ)
                {
                    timerOther.Stop();
                    loginDiv = 2;
                    IniNavigate(ETypeLoginNew.qq);
                }
                else if (sender == LoginGoogle)
                {
                    loginDiv = 3;
                    if (oThread != null)
                    {
                        try
                        {
                            oThread.Abort();
                            oThread.Join();
                        }
                        catch (Exception) { }
                    }
                    cLoginGoogle.user = null;
                    oThread = new Thread(cLoginGoogle.GetInfo)
                    {
                        IsBackground = true
                    };
                    oThread.Start();

                    timerOther.Start();
                }
                else if (sender == LoginHuawei)
                {
                    timerOther.Stop();
                    loginDiv = 4;
                    IniNavigate(ETypeLoginNew.huawei);
                }
                else if (sender == LoginMicrosoft)
                {
                    timerOther.Stop();
                    loginDiv = 5;
                    IniNavigate(ETypeLoginNew.microsoft);
                }
                else if (sender == LoginApple)
                {
                    timerOther.Stop();
                    loginDiv = 6;
                    IniNavigate(ETypeLoginNew.apple);
                }
            }
        }

        /// <summary>
        /// 解绑
        /// </summary>
        public void UnBind_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // Unlinking the only linked provider is refused with an explanation dialog; a
            // bindCount of 0 from a failed list call does not trigger this refusal.
            if (bindCount == 1)
            {
                WinMessage winMessage = new WinMessage();
                winMessage.ShowMessage(ResourceUtils.GetResource("UnBindTip"), ResourceUtils.GetResource("UnBindMsg"),
                    ResourceUtils.GetResource("ButtonUnBindText"));
                winMessage.ShowDialog();
                return;
            }

            // Unlinking microsoft also removes the locally stored events of that type, from
            // localDB and from the in-memory appEventsData, after the user confirms.
            if (sender == LoginMicrosoft)
            {
                WinMessage messageBox = new WinMessage();
                messageBox.ShowMessage(ResourceUtils.GetResource("UnBindMicrosoftTip"),
                    ResourceUtils.GetResource("DeleteBindMicrosoftMsg"), ResourceUtils.GetResource("ButtonAbordText"),
                    ResourceUtils.GetResource("ButtonDelBindText"));
                bool? result = messageBox.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    // The enum member name is used both as the provider type sent to the server
                    // and as the event type key for the local deletes.
                    string eventType = ETypeLoginNew.microsoft.ToString();
                    
                    // Local events are deleted after the server call and before the refresh;
                    // InitLoginStatus then rereads the link list, so button states come from the
                    // server.
                    apiV5.ApiUser.LoginAuthUnBind(eventType);
                    localDB.TEvents.DeleteEventsByType(eventType);
                    CState.appData.appEventsData.DeleteEventsByType(eventType);
                    InitLoginStatus();
                }
            }
            else
            {
                WinMessage messageBox = new WinMessage();
                messageBox.ShowMessage(ResourceUtils.GetResource("UnBindTip"), ResourceUtils.GetResource("DeleteBindMsg"), ResourceUtils.GetResource("ButtonAbordText"), ResourceUtils.GetResource("ButtonDelBindText"));
                bool? result = messageBox.ShowDialog();
                if (result != null && result == true)
                {
                    string loginType = String.Empty;
                    if (sender == LoginWx)
                    {
                        loginType = ETypeLoginNew.weixin.ToString();

                    }
                    else if (sender == LoginQQ)
                    {
                        loginType = ETypeLoginNew.qq.ToString();

                    }
                    else if (sender == LoginGoogle)
                    {
                        loginType = ETypeLoginNew.google.ToString();

                    }
                    else if (sender == LoginHuawei)
                    {
                        loginType = ETypeLoginNew.huawei.ToString();

                    }
                    else if (sender == LoginApple)
                    {
                        loginType = ETypeLoginNew.apple.ToString();
                    }
                    // The other providers send only the unbind request; no local data is touched.
                    apiV5.ApiUser.LoginAuthUnBind(loginType);
                    
                    InitLoginStatus();
                }
            }
        }

        /// <summary>
        /// Opens WinLogin in sign-in mode (false) as a topmost modal; only a true dialog result
        /// goes on to LoginEnd, and cancel leaves everything unchanged.
        /// </summary>
        private void IniNavigate(ETypeLoginNew loginType)
        {
            if (new WinLogin(loginType, false) { Topmost = true }.ShowDialog() == true)
            {
                LoginEnd();
            }
        }

        /// <summary>
        /// Sends CState.loginShare to the server. On success it stores the user locally, refreshes
        /// both views, loads system data, runs first-use or normal data setup, then registers
        /// hotkeys; on failure it shows the server's message.
        /// </summary>
        private void LoginEnd()
        {
            string msg;
            if (apiV5.ApiUser.Login(CState.loginShare, out msg))
            {
                try
                {
                    localDB.TUserInfo.SetUserInfo(CState.loginShare);
                    CState.loginShare.enabled = true;
                    InitLoginStatus();
                    CState.windowControl.winView.InitLoginStatus();

                    bool hasLocalData = false;
                    // No local data is assumed during initial start or with a newly created
                    // database; otherwise localDB is asked.
                    if (CState.isInitStart)
                    {
                        hasLocalData = false;
                    }
                    else if (CState.isNewDb)
                    {
                        hasLocalData = false;
                    }
                    else
                    {
                        hasLocalData = localDB.HasLocalData();
                    }

                    // System data must be loaded before the checks below, which read initDateEx
                    // and write the init date.
                    CState.appData.appSystemData.LoadLocalData();

                    // No local data: show the tutorial, stamp the init date with now, and set up
                    // data with InitByNewUser when login_type is 1, otherwise with Init(true).
                    if (!hasLocalData)
                    {
                        CState.windowControl.ShowWinUseTutorial();
                        CState.appData.appSystemData.UpdateInitDate(CMethod.GetDateTimeNow());
                        if (CState.loginShare.login_type == 1)
                            CState.appDataInit.InitByNewUser();
                        else
                            CState.appDataInit.Init(true);
                    }
                    else
                    {
                        // Existing data with no initDateEx still gets the tutorial and a date
                        // stamp once, then the normal Init(false).
                        if (CState.appData.appSystemData.systemSetting.initDateEx == null)
                        {
                            CState.windowControl.ShowWinUseTutorial();
                            CState.appData.appSystemData.UpdateInitDate(CMethod.GetDateTimeNow());
                        }
                        CState.appDataInit.Init(false);
                    }
                    // Sign-out unregisters the hotkeys; they are registered again once the
                    // signed-in user's THotKey rows are loaded above.
                    CState.hotKeyTask.InitHotKey();
                }
                catch (Exception ex)
                {
                    // A failure after the server login has succeeded is only logged; the session
                    // stays enabled and the views already show it as signed in.
                    WriteLog.Write("LoginEnd", ex);
                }
            }
            else
            {
                WinMessage winMessage = new WinMessage();
                winMessage.ShowMessage(msg);
                winMessage.ShowDialog();
            }
        }

        /// <summary>
        /// Resets userShareForBinding before opening WinLogin in binding mode (true), so
        /// BindAccount sends only what this dialog produced; a result other than true links
        /// nothing.
        /// </summary>
        private void BindNavigate(ETypeLoginNew loginType)
        {
            CState.userShareForBinding = new LoginShare(false);
            if (new WinLogin(loginType, true) { Topmost = true }.ShowDialog() == true)
            {
                BindAccount(loginType);
            }
        }

        /// <summary>
        /// Sends userShareForBinding to link it to the signed-in account. Success refreshes the
        /// link list, and linking microsoft also syncs that provider's events.
        /// </summary>
        private void BindAccount(ETypeLoginNew loginType)
        {
            string msg = string.Empty;
            int errorCode = -1;
            if (apiV5.ApiUser.LoginAuthBind(CState.userShareForBinding, out msg, out errorCode))
            {
                InitLoginStatus();

                if (loginType == ETypeLoginNew.microsoft)
                {
                    CState.appData.appEventsData.SyncEventsByType(ETypeLoginNew.microsoft.ToString());
                }
            }
            else
            {
                // Error code 15 gets its own tip and message instead of the server's msg; any
                // other failure shows msg as returned.
                if (errorCode == 15)
                {
                    WinMessage winMessage1 = new WinMessage();
                    winMessage1.ShowMessage(ResourceUtils.GetResource("BindAccountErrorTip"),
                        ResourceUtils.GetResource("BindAccountErrorMsg"));
                    winMessage1.ShowDialog();
                    return;
                }

                WinMessage winMessage = new WinMessage();
                winMessage.ShowMessage(msg);
                winMessage.ShowDialog();
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        private void ExitLogin_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // After LoginSystem.ExitUser, this view and the main window both recheck
            // CState.loginShare to rebuild their layouts.
            LoginSystem.ExitUser();
            InitLoginStatus();
            CState.windowControl.winView.InitLoginStatus();
        }

        /// <summary>
        /// Opens one of the two pages listed in the agreement dialog through shell execution,
        /// chosen by whether b1 or b2 raised the event; any launch exception is ignored, so a
        /// failed launch shows nothing.
        /// </summary>
        private void borderClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender == b1)
                {
                    Process.Start(new ProcessStartInfo("https://www.notesapp.example/privacy-policy/") { UseShellExecute = true });
                }
                else if (sender == b2)
                {
                    Process.Start(new ProcessStartInfo("https://www.notesapp.example/service_terms/") { UseShellExecute = true });
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 删除账号
        /// </summary>
        private void Logout_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Account deletion is offered only with a valid session; the deletion itself runs in
            // WinMessage_EventLeftClick, attached to the dialog's left button, labeled with the
            // delete text.
            if (CState.loginShare.IsValid())
            {
                WinMessage winMessage = new WinMessage();
                winMessage.ShowMessage(ResourceUtils.GetResource("DeleteAccountTip"), ResourceUtils.GetResource("DeleteAccountMsg"), ResourceUtils.GetResource("ButtonDeleteAccountText"), ResourceUtils.GetResource("ButtonCancelText"));
                winMessage.EventLeftClick += WinMessage_EventLeftClick;
                winMessage.ShowDialog();
            }
        }

        private void WinMessage_EventLeftClick(object sender, RoutedEventArgs e)
        {
            string delMsg = "";
            // On success the local session is cleared, both views are rebuilt as signed out, and a
            // confirmation is shown; on failure the server's delMsg is shown and the session is
            // kept.
            if (apiV5.ApiUser.Logout(out delMsg))
            {
                LoginSystem.LogoutUser();
                InitLoginStatus();
                CState.windowControl.winView.InitLoginStatus();
                WinMessage winMessage = new WinMessage();
                winMessage.ShowMessage(ResourceUtils.GetResource("DeleteUserTip"), ResourceUtils.GetResource("LogoutMsg"), ResourceUtils.GetResource("ButtonConfirmText"));
                winMessage.ShowDialog();
            }
            else
            {
                WinMessage winMessage = new WinMessage();
                winMessage.ShowMessage(delMsg);
                winMessage.ShowDialog();
            }
        }
    }
}
