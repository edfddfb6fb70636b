/*
 * Runs a third-party login for the provider chosen at construction inside an embedded browser and
 * captures the result. The constructor navigates webBrowser1 to that provider's start URL. Every
 * later navigation passes through webBrowser1_Navigating, which stamps the provider on the shared
 * user record and hands the URL to DjustLoginType. DjustLoginType has the provider helper read a
 * code from the URL; once one appears, it fills CState.userShare or CState.userShareForBinding,
 * depending on IsBinding, and closes with DialogResult true. The opener reads the filled record
 * after ShowDialog returns.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Media.Animation;
using System.Collections;
using System.Runtime.InteropServices;
using LorroRix.Model;
using LorroRix.Helper;
using static System.Runtime.CompilerServices.RuntimeHelpers;
using LorroRix.Module;
using static LorroRix.CLanguage;
namespace LorroRix
{
    /// <summary>
    /// frmLogin2.xaml 的交互逻辑
    /// </summary>
    public partial class frmLogin2 : Window
    {
        /// <summary>
        /// Provider this window was opened for. It is fixed in the constructor and used twice: to
        /// pick the start URL and to pick the branch that parses redirects.
        /// </summary>
        private ETypeLoginNew useQQ;
        /// <summary>
        /// When true, results go to CState.userShareForBinding instead of CState.userShare. It is
        /// set only from the constructor argument.
        /// </summary>
        public bool IsBinding;
        public frmLogin2(ETypeLoginNew eTypeLogin, bool isBinding = false)
        {
            InitializeComponent();
            IsBinding = isBinding;
            this.Width = 600;
            this.Height = 600;
            this.Title = CState.clan.GetLanFromEnum(EMulLanguage.login);
            useQQ = eTypeLogin;
            // An enum value with no case leaves the browser on no page. No navigation follows, so
            // no result arrives and only the user can close the window.
            switch (useQQ)
            {
                case ETypeLoginNew.qq:
                    webBrowser1.Navigate(CLoginQQ.GetUrl());
                    break;
                case ETypeLoginNew.weixin:
                    webBrowser1.Navigate(CLoginWX.GetUrl());
                    break;
                case ETypeLoginNew.facebook:
                    webBrowser1.Navigate(Login.CLoginFacebook.GetUrl());
                    break;
                case ETypeLoginNew.google:
                    webBrowser1.Navigate(CLoginGoogle.GetUrl());
                    break;
                default:
                    break;
            }
            this.Title = CState.clan.GetLanFromEnum(EMulLanguage.login);

            this.Topmost = true;
        }

        /// <summary>
        /// Fires before each navigation, including the provider redirect that carries the code, so
        /// the code is read before that page loads. The record's eTypeLogin is written on every
        /// call, not only on the final redirect.
        /// </summary>
        private void webBrowser1_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            if (IsBinding)
            {
                CState.userShareForBinding.eTypeLogin = useQQ;
            }
            else
            {
                CState.userShare.eTypeLogin = useQQ;
            }
            string url = e.Uri.ToString();
            // Full URLs are written to the log only in test mode.
            if (CState.isTest)
            {
                WriteLog.Write("NavigatedUrl", url);
            }
            DjustLoginType(url);
        }

        private void webBrowser1_Navigated(object sender, NavigationEventArgs e)
        {
            
        }
        private ArrayList addressList2 = new ArrayList();
        /// <summary>
        /// Instance handed to page script through ObjectForScripting; the WebBrowser control
        /// accepts only COM-visible objects there.
        /// </summary>
        [System.Runtime.InteropServices.ComVisibleAttribute(true)]
        public class ScriptHelper
        {
            /// <summary>
            /// Callback for script messages. It stays null until LoadCompleted assigns it, so
            /// messages sent before the first page finishes loading are dropped.
            /// </summary>
            public Action<string> ProcMessage;

            public void SendMessage(string msg)
            {
                if (ProcMessage != null)
                {
                    ProcMessage(msg);
                }
            }
        }
        ScriptHelper sh = new ScriptHelper();
        private void webBrowser1_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Reassigned on every completed load with the same message-box handler.
            sh.ProcMessage = (s) => { MessageBox.Show(s); };
        }

        /// <summary>
        /// Reads the non-public ActiveXInstance property by reflection to reach the underlying
        /// browser object and sets its Silent property, which suppresses its dialog boxes. Any
        /// exception here is swallowed and the browser keeps its default mode.
        /// </summary>
        private void webBrowser1_Loaded(object sender, RoutedEventArgs e)
        {
            //更改控件部分属性
            try
            {
                webBrowser1.ObjectForScripting = sh;
                WebBrowser axIWebBrowser2 = sender as WebBrowser;
                object x = webBrowser1.GetType().InvokeMember("ActiveXInstance",
                        System.Reflection.BindingFlags.GetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                        null,
                        axIWebBrowser2,
                        new object[] { });
                x.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, x, new object[] { true });
            }
            catch (Exception)
            {
            }
        }
        //导航地址
        private void DjustLoginType(string url)
        {
            // The reference points at the CState object itself, so every write below changes that
            // shared record directly.
            Login.LoginShare share = CState.userShare;
            if (IsBinding)
            {
                share = CState.userShareForBinding;
            }
            switch (useQQ)
            {
                case ETypeLoginNew.qq:
                    {
                        // QQ runs three calls in sequence, each returning its result directly:
                        // code to access token, token to openid and unionid, then token plus
                        // openid to profile.
                        CLoginQQ clogin = new CLoginQQ();
                        string code = clogin.Get_Code(url);

                        // An empty code means this URL is not the redirect yet. The window stays
                        // open and waits for the next navigation.
                        if (!string.IsNullOrEmpty(code))
                        {
                            if (CState.isTest)
                            {
                                WriteLog.Write("code:", code);
                            }
                            string access_token = clogin.Get_AccessToken(code);
                            if (CState.isTest)
                            {
                                // Only whether a token came back is logged; the value itself is
                                // masked.
                                WriteLog.Write("access_token:", string.IsNullOrEmpty(access_token) ? "" : "***");
                            }
                            QQCallBackUnion QUnion = clogin.Get_UnionID(access_token);
                            if (CState.isTest)
                            {
                                WriteLog.Write("Get_UnionID:", QUnion != null ? Newtonsoft.Json.JsonConvert.SerializeObject(QUnion) : "");
                            }
                            UserOpenQQ info = clogin.Get_userInfo(access_token, QUnion.openid);
                            if (CState.isTest)
                            {
                                WriteLog.Write("info:", info != null ? "info" : "");
                            }

                            share.unionid = QUnion.unionid;
                            share.openid = QUnion.openid;

                            // GetFromQQ runs first, so the explicit assignments after it take
                            // precedence for the fields they set.
                            share.GetFromQQ(info);
                            share.enabled = true;
                            share.nickname = info.nickname;
                            share.city = info.city;
                            share.province = info.province;
                            share.url = info.figureurl_qq_2;
                            // Only an exact match of that one literal maps to "1"; any other
                            // value, including null, maps to "2".
                            share.gender = info.gender == "男" ? "1" : "2";
                            share.open_type = "qq";
                            // mlogin carries the identifiers that frmLoginNew2.LoginEnd sends,
                            // with the rest of the record, to Login_V2.
                            share.mlogin = new DataLogin
                            {
                                open_id = QUnion.openid,
                                open_nick = info.nickname,
                                union_id = QUnion.unionid
                            };

                            // Setting DialogResult makes the opener's ShowDialog return true;
                            // Close then ends the dialog.
                            DialogResult = true;
                            Close();
                        }
                        break;
                    }
                case ETypeLoginNew.weixin:
                    {
                        // The weixin branch keeps only the code. No token exchange happens here,
                        // and the record's profile fields keep their earlier values.
                        CLoginWX clogin = new CLoginWX();
                        string code = clogin.Get_Code(url);
                        if (!string.IsNullOrEmpty(code))
                        {
                            share.mlogin=new DataLogin
                            {
                                code=code
                            };
                            DialogResult = true;
                            Close();
                        }
                        break;
                    }
                case ETypeLoginNew.facebook:
                    {
                        // Facebook's first step uses Get_TokenNew on the URL, and its result is
                        // exchanged for profile data in one call. A null profile keeps the window
                        // open.
                        Login.CLoginFacebook clogin = new Login.CLoginFacebook();
                        string code = clogin.Get_TokenNew(url);
                        if (!string.IsNullOrEmpty(code))
                        {
                            UserOpenWX info = clogin.Get_AccessTokenAndOpenId(code);
                            if (info != null)
                            {
                                UserOpenWX memberInfo = info;
                                share.enabled = true;
                                share.GetFromWeiXin(memberInfo);
                                share.openid = info.openid;
                                share.unionid = info.unionid;
                                share.nickname = memberInfo.nickname;
                                // Missing city, province, country and privileges become empty
                                // strings here. The Google branch copies the same fields as they
                                // are.
                                share.city = memberInfo.city == null ? "" : memberInfo.city;
                                share.province = memberInfo.province == null ? "" : memberInfo.province;
                                share.country = memberInfo.country == null ? "" : memberInfo.country;
                                share.privilege = memberInfo.privileges == null ? "" : memberInfo.privileges;
                                share.gender = memberInfo.sex;
                                share.open_type = "facebook";
                                share.mlogin = new DataLogin
                                {
                                    open_id = info.openid,
                                    open_nick = memberInfo.nickname,
                                    union_id = info.unionid
                                };

                                DialogResult = true;
                                Close();
                            }
                        }
                        break;
                    }
                case ETypeLoginNew.google:
                    {
                        CLoginGoogle clogin = new CLoginGoogle();
                        string code = clogin.Get_Code(url);
                        if (!string.IsNullOrEmpty(code))
                        {
                            UserOpenWX info = clogin.Get_AccessTokenAndOpenId(code);
                            // Success here requires a non-empty openid rather than a non-null
                            // profile.
                            if (!string.IsNullOrEmpty(info.openid))
                            {
                                UserOpenWX memberInfo = info;
                                share.enabled = true;
                                share.GetFromWeiXin(memberInfo);
                                share.openid = info.openid;
                                share.unionid = info.unionid;
                                share.nickname = memberInfo.nickname;
                                share.city = memberInfo.city;
                                share.province = memberInfo.province;
                                share.country = memberInfo.country;
                                share.privilege = memberInfo.privileges;
                                share.gender = memberInfo.sex;
                                share.open_type = "google";
                                share.mlogin = new DataLogin
                                {
                                    open_id = info.openid,
                                    open_nick = memberInfo.nickname,
                                    union_id = info.unionid
                                };

                                DialogResult = true;
                                Close();
                            }
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// Runs once the native window exists and passes the window to User32Helper.RemoveIcon.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            User32Helper.RemoveIcon(this);
        }
    }
}
