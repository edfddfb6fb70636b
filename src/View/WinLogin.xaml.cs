using System;
using System.Web;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using LorroRix.Common;
using LorroRix.Login;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View
{
    /// <summary>
    /// The third-party sign-in window. It opens the provider's sign-in page, waits for the
    /// provider to redirect to the app's return address, and takes the code from that redirect
    /// into CState.loginShare, or into CState.userShareForBinding when an account is being
    /// linked. ShowDialog returns true once the share is filled; closing the window returns false.
    /// </summary>
    public partial class WinLogin : Window
    {
        private readonly ETypeLoginNew loginType;
        private readonly bool isBinding;
        /// <summary>
        /// The redirect_uri of the sign-in URL; a navigation starting with it carries the result.
        /// </summary>
        private readonly string redirectUrl;
        private bool isDone = false;

        public WinLogin(ETypeLoginNew loginType, bool isBinding = false)
        {
            InitializeComponent();
            this.loginType = loginType;
            this.isBinding = isBinding;
            this.Title = ResourceUtils.GetResource("LoginText");
            string url = GetLoginUrl(loginType);
            // A type with no sign-in page leaves the window blank.
            if (!string.IsNullOrEmpty(url))
            {
                redirectUrl = HttpUtility.ParseQueryString(new Uri(url).Query)["redirect_uri"];
                InitializeAsync(url);
            }
        }

        private static string GetLoginUrl(ETypeLoginNew loginType)
        {
            switch (loginType)
            {
                case ETypeLoginNew.weixin:
                    return CLoginWX.GetUrl();
                case ETypeLoginNew.qq:
                    return CLoginQQ.GetUrl();
                case ETypeLoginNew.facebook:
                    return CLoginFacebook.GetUrl();
                case ETypeLoginNew.google:
                    return CLoginGoogle.GetUrl();
                case ETypeLoginNew.huawei:
                    return CLoginHuawei.GetUrl();
                case ETypeLoginNew.microsoft:
                    return CLoginMicrosoft.GetUrl();
                case ETypeLoginNew.apple:
                    return CLoginApple.GetUrl();
                default:
                    return null;
            }
        }

        private async void InitializeAsync(string url)
        {
            try
            {
                // Same data folder as WinActivity; it must be set before the core is created.
                webBrowser.CreationProperties = new CoreWebView2CreationProperties
                {
                    UserDataFolder = CMethod.GetDocumentPath() + @"\WebView"
                };
                await webBrowser.EnsureCoreWebView2Async();
                webBrowser.Source = new Uri(url);
            }
            catch (Exception ex)
            {
                WriteLog.Write("WinLogin WebView Init", ex);
            }
        }

        /// <summary>
        /// Runs before every navigation, redirects included, so the result is read from the
        /// redirect URL before the return page would load.
        /// </summary>
        private void webBrowser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (isDone || string.IsNullOrEmpty(redirectUrl) || !e.Uri.StartsWith(redirectUrl, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            // URLs carry the authorization code, so they are logged only in test mode.
            if (CState.isTest)
            {
                WriteLog.Write("NavigatedUrl", e.Uri);
            }
            e.Cancel = true;
            if (FillLoginShare(e.Uri))
            {
                isDone = true;
                // Closed after the WebView2 event returns; the caller goes on with the share.
                Dispatcher.BeginInvoke(new Action(() => { DialogResult = true; }));
            }
        }

        /// <summary>
        /// Providers whose server takes the code get only the code; QQ and Google are resolved
        /// here to their open id, union id and profile, which the server takes instead.
        /// </summary>
        private bool FillLoginShare(string url)
        {
            LoginShare share = isBinding ? CState.userShareForBinding : CState.loginShare;
            try
            {
                switch (loginType)
                {
                    case ETypeLoginNew.qq:
                        {
                            CLoginQQ clogin = new CLoginQQ();
                            string code = clogin.Get_Code(url);
                            if (string.IsNullOrEmpty(code))
                            {
                                return false;
                            }
                            string access_token = clogin.Get_AccessToken(code);
                            QQCallBackUnion qUnion = clogin.Get_UnionID(access_token);
                            if (qUnion == null || string.IsNullOrEmpty(qUnion.openid))
                            {
                                return false;
                            }
                            UserOpenQQ info = clogin.Get_userInfo(access_token, qUnion.openid);
                            if (info == null)
                            {
                                return false;
                            }
                            share.unionid = qUnion.unionid;
                            share.openid = qUnion.openid;
                            share.GetFromQQ(info);
                            share.enabled = true;
                            share.nickname = info.nickname;
                            share.url = info.figureurl_qq_2;
                            // "男" (male) maps to "1"; anything else, empty included, to "2".
                            share.gender = info.gender == "男" ? "1" : "2";
                            share.open_type = "qq";
                            share.mlogin = new DataLogin
                            {
                                open_id = qUnion.openid,
                                open_nick = info.nickname,
                                union_id = qUnion.unionid
                            };
                            break;
                        }
                    case ETypeLoginNew.google:
                        {
                            CLoginGoogle clogin = new CLoginGoogle();
                            string code = clogin.Get_Code(url);
                            if (string.IsNullOrEmpty(code))
                            {
                                return false;
                            }
                            UserOpenWX info = clogin.Get_AccessTokenAndOpenId(code);
                            if (string.IsNullOrEmpty(info.openid))
                            {
                                return false;
                            }
                            share.enabled = true;
                            share.GetFromWeiXin(info);
                            share.openid = info.openid;
                            share.unionid = info.unionid;
                            share.nickname = info.nickname;
                            share.country = info.country;
                            share.privilege = info.privileges;
                            share.gender = info.sex;
                            share.open_type = "google";
                            share.mlogin = new DataLogin
                            {
                                open_id = info.openid,
                                open_nick = info.nickname,
                                union_id = info.unionid
                            };
                            break;
                        }
                    default:
                        {
                            string code = GetCode(url);
                            if (string.IsNullOrEmpty(code))
                            {
                                return false;
                            }
                            share.mlogin = new DataLogin
                            {
                                code = code
                            };
                            break;
                        }
                }
                share.eTypeLogin = loginType;
                return true;
            }
            catch (Exception ex)
            {
                WriteLog.Write("WinLogin", ex);
                return false;
            }
        }

        private string GetCode(string url)
        {
            switch (loginType)
            {
                case ETypeLoginNew.weixin:
                    return new CLoginWX().Get_Code(url);
                case ETypeLoginNew.facebook:
                    return new CLoginFacebook().Get_Code(url);
                case ETypeLoginNew.huawei:
                    return new CLoginHuawei().Get_Code(url);
                case ETypeLoginNew.microsoft:
                    return new CLoginMicrosoft().Get_Code(url);
                case ETypeLoginNew.apple:
                    return new CLoginApple().Get_Code(url);
                default:
                    return null;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            webBrowser?.Dispose();
        }
    }
}
