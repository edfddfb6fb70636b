/*
 * Runs a login window that offers email sign-up, email login and third-party logins. It switches
 * between a provider panel (gridContainer) and an email form (gridContainerMail), and ChangePx
 * lays the form out for sign-up or login. Email input is validated locally and, in sign-up mode,
 * first registered through CDBNetV2.RegisterMail. It is then copied into CState.userShare and
 * passed to LoginEnd. Third-party choices open frmLogin2, which fills CState.userShare, and on
 * success also call LoginEnd. LoginEnd performs the server login, stores the user locally and
 * closes with DialogResult true; on failure it shows the error and stays open.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using LorroRix.Helper;
using static System.Runtime.CompilerServices.RuntimeHelpers;
using System.Windows.Resources;
using LorroRix.Common;
using static LorroRix.CLanguage;
namespace LorroRix
{
    /// <summary>
    /// frmLoginNew2.xaml 的交互逻辑
    /// </summary>
    public partial class frmLoginNew2 : Window
    {
        /// <summary>
        /// One client serves both registration and the server login.
        /// </summary>
        private CDBNetV2 net = new CDBNetV2();
        public frmLoginNew2()
        {
            InitializeComponent();
            this.DataContext = CState.frmViewModelEntity;
            loginTypeSelect.Visibility = Visibility.Visible;

            IniUI();
            // Calling the click handler with gridBack opens the window on the provider panel with
            // the back button hidden.
            gridsClick(gridBack, null);
        }
        /// <summary>
        /// Set by the two email buttons. The submit path decides between sign-up and login by
        /// gridNick visibility, not by this flag.
        /// </summary>
        private int loginFlag = 0;//0为注册,1为登录 
        #region 初始化界面符合
        /// <summary>
        /// IniTip must run before the hint setters, because they read the hint text from each box's
        /// DataContext, which IniTip assigns.
        /// </summary>
        private void IniUI()
        {
            this.Title = CState.clan.GetLanFromEnum(EMulLanguage.login);
            gridClose.Background = CState.CvtBmpToBsh(Properties.Resources.NClose);
            gridLogin.Background = CState.CvtBmpToBsh(Properties.Resources.Nlogo);
            gridBack.Background = CState.CvtBmpToBsh(Properties.Resources.NBack);
            gridNick.Background = CState.CvtBmpToBsh(Properties.Resources.NNick);
            gridMail.Background = CState.CvtBmpToBsh(Properties.Resources.NMail);
            gridPwd.Background = CState.CvtBmpToBsh(Properties.Resources.NPassword);
            btnLoginWX.Background = CState.CvtBmpToBsh(Properties.Resources.Nweixin);
            btnLoginFacebook.Background = CState.CvtBmpToBsh(Properties.Resources.Nfacebook);
            btnLoginGoogle.Background = CState.CvtBmpToBsh(Properties.Resources.Ngoogle);
            btnLoginQQ.Background = CState.CvtBmpToBsh(Properties.Resources.qq);
            IniTip();
            SetTextBoxHintUser(tboxNick);
            SetTextBoxHintUser(tboxMail);
            SetPasswordHintUser(pboxPwd);
            tbErrMain.Text = "";
        }

        /// <summary>
        /// Shared click handler for the email sign-up and login switches and the submit button; any
        /// earlier error text is cleared first.
        /// </summary>
        private void btnsClick(object sender, RoutedEventArgs e)
        {
            Button clickGrid = sender as Button;
            tbErr.Text = "";
            if (clickGrid.Equals(btnEmailSignIn))
            {
                btnLogin.Content = CState.clan.GetLanFromEnum(EMulLanguage.strSignUp);
                loginFlag = 0;
                ChangePx(0);
                gridBack.Visibility = Visibility.Visible;
                gridContainer.Visibility = Visibility.Collapsed;
                // Takes the window's own Visibility, which is Visible while the window is shown.
                gridContainerMail.Visibility = this.Visibility;
            }
            else if (clickGrid.Equals(btnEmailLogin))
            {
                btnLogin.Content = CState.clan.GetLanFromEnum(EMulLanguage.strLogin);
                loginFlag = 1;
                ChangePx(1);
                gridBack.Visibility = Visibility.Visible;
                gridContainer.Visibility = Visibility.Collapsed;
                gridContainerMail.Visibility = this.Visibility;
            }
            else if (clickGrid.Equals(btnLogin))
            {
                // Local checks run in order: email must be non-empty, and password length must be
                // between 6 and 16 inclusive. For example, 5 characters are rejected as too short,
                // 16 are accepted and 17 are rejected as too long.
                if (tboxMail.Text.Length == 0)
                {
                    tbErr.Text = CState.clan.GetLanFromEnum(EMulLanguage.strErrEmail);
                    return;
                }
                if (pboxPwd.Password.Length < 6)
                {
                    tbErr.Text = CState.clan.GetLanFromEnum(EMulLanguage.strErrPwdShort);
                    return;
                }
                if (pboxPwd.Password.Length > 16)
                {
                    tbErr.Text = CState.clan.GetLanFromEnum(EMulLanguage.tipLengthMaxErr);
                    return;
                }
                // A visible nick field means sign-up mode, as set by ChangePx(0). A successful
                // registration goes straight on to log in with the same email and password.
                if (gridNick.Visibility == Visibility.Visible)
                {
                    if (net.RegisterMail(tboxNick.Text, tboxMail.Text, pboxPwd.Password, out string errMsg))
                    {
                        loginFromMail();
                    }
                    else
                    {
                        tbErr.Text = errMsg;
                    }
                }
                else
                {
                    loginFromMail();
                }
            }
        }

        /// <summary>
        /// Marks the record as an email login. LoginEnd depends on open_type being "mail" to derive
        /// the nickname.
        /// </summary>
        private void loginFromMail()
        {
            tbErr.Text = "";
            CState.userShare.mail = tboxMail.Text;
            CState.userShare.pwd = pboxPwd.Password;
            CState.userShare.open_type = "mail";
            LoginEnd();
        }

        private void LoginEnd()
        {
            // Sends the whole shared record to Login_V2, whether it was filled here by email or by
            // frmLogin2 for a third-party provider.
            if (net.Login_V2(CState.userShare, out string errMsg))
            {
                if (CState.userShare.open_type == "mail")
                {
                    var findIndex = CState.userShare.mail.IndexOf("@");
                    CState.userShare.nickname = CState.userShare.mail.Substring(0, findIndex);
                    CState.userShare.unionid = CState.userShare.mail;
                }
                // The user is stored locally only after the server login succeeds.
                new LorroRix.Local.LocalDb().TUserInfo.SetUserInfo(CState.userShare);
                this.DialogResult = true;
                this.Close();
                // Runs after Close returns, because the method keeps executing after the window
                // closes.
                CState.userShare.enabled = true;
            }
            else
            {
                tbErr.Text = errMsg;
                tbErrMain.Text = errMsg;
            }
        }
        /// <summary>
        /// 0为注册，1为登录
        /// </summary>
        /// <param name="flag"></param>
        private void ChangePx(int flag)
        {
            // Every y position is offset by 103. In sign-up mode the nick row sits at 127 - 103 =
            // 24. In login mode the mail row moves to 144 - 103 = 41, filling the space the hidden
            // nick row leaves.
            int upValue = 103;
            if (flag == 0)
            {
                Canvas.SetTop(gridNick, 127 - upValue);
                Canvas.SetTop(gridMail, 179 - upValue);
                Canvas.SetTop(gridPwd, 229 - upValue);
                Canvas.SetTop(tboxNick, 127 - upValue);
                Canvas.SetTop(tboxMail, 179 - upValue);
                Canvas.SetTop(pboxPwd, 229 - upValue);
                Canvas.SetTop(btnLogin, 289 - upValue);
                Canvas.SetTop(tbTip, 349 - upValue);
                Canvas.SetTop(tbErr, 379 - upValue);
                gridNick.Visibility = Visibility.Visible;
                tboxNick.Visibility = Visibility.Visible;
                tbTip.Visibility = Visibility.Visible;
                Canvas.SetTop(line1, 157 - upValue);
                Canvas.SetTop(line2, 208 - upValue);
                Canvas.SetTop(line3, 259 - upValue);
                line3.Visibility = Visibility.Visible;
            }
            else
            {
                Canvas.SetTop(gridMail, 144 - upValue);
                Canvas.SetTop(gridPwd, 195 - upValue);
                Canvas.SetTop(tboxMail, 144 - upValue);
                Canvas.SetTop(pboxPwd, 195 - upValue);
                Canvas.SetTop(btnLogin, 265 - upValue);
                Canvas.SetTop(tbErr, 333 - upValue);
                gridNick.Visibility = Visibility.Collapsed;
                tboxNick.Visibility = Visibility.Collapsed;
                tbTip.Visibility = Visibility.Collapsed;
                Canvas.SetTop(line1, 174 - upValue);
                Canvas.SetTop(line2, 225 - upValue);
                line3.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// ShowDialog blocks until frmLogin2 closes. Because frmLogin2 is created with the default
        /// IsBinding of false, a true result means CState.userShare has been filled and can go
        /// straight to LoginEnd.
        /// </summary>
        private void IniNavigate(ETypeLoginNew loginType)
        {
            frmLogin2 wLogin = new frmLogin2(loginType) { Topmost = true };
            bool? getDiaResult = wLogin.ShowDialog();
            if (getDiaResult == true)
            {
                LoginEnd();
            }

            // Resets the title to a fixed literal rather than the language-table text IniUI sets.
            this.Title = "登录";

            this.Topmost = true;
        }

        /// <summary>
        /// Hint texts are stored in each box's DataContext so the hint and placeholder methods can
        /// read them back later.
        /// </summary>
        private void IniTip()
        {
            tboxNick.DataContext = CState.clan.GetLanFromEnum(EMulLanguage.strEnterNick);
            tboxMail.DataContext = CState.clan.GetLanFromEnum(EMulLanguage.strEnterEmail);
            pboxPwd.DataContext = CState.clan.GetLanFromEnum(EMulLanguage.strEnterPassword);
            tbTip.Text = CState.clan.GetLanFromEnum(EMulLanguage.strEmailTip);
            tbMore.Text = CState.clan.GetLanFromEnum(EMulLanguage.strMore);
            btnEmailSignIn.Content = CState.clan.GetLanFromEnum(EMulLanguage.strEmailSignUp);// "Email注册";
            btnEmailLogin.Content = CState.clan.GetLanFromEnum(EMulLanguage.strEmailLogin);// "邮箱登录";
        }
        #region 代码区
        protected override void OnSourceInitialized(EventArgs e)
        {
            User32Helper.RemoveIcon(this);
        }
        #endregion
        #endregion
        /// <summary>
        /// Any sender that is not a Grid is ignored. Close and back are matched by reference, the
        /// provider entries with Equals.
        /// </summary>
        private void gridsClick(object sender, MouseButtonEventArgs e)
        {
            Grid clickGrid = sender as Grid;
            if (clickGrid != null)
            {
                if (clickGrid == gridBack)
                {
                    gridContainer.Visibility = Visibility.Visible;
                    gridBack.Visibility = Visibility.Collapsed;
                    gridContainerMail.Visibility = Visibility.Collapsed;
                }
                else if (clickGrid == gridClose)
                {
                    this.Close();
                }
                else if (clickGrid.Equals(btnLoginWX))//weixin
                {
                    IniNavigate(ETypeLoginNew.weixin);
                }
                else if (clickGrid.Equals(btnLoginFacebook))//facebook
                {
                    IniNavigate(ETypeLoginNew.facebook);
                }
                else if (clickGrid.Equals(btnLoginGoogle))//google
                {
                    IniNavigate(ETypeLoginNew.google);
                }
                else if (clickGrid.Equals(btnLoginQQ))//qq
                {
                    IniNavigate(ETypeLoginNew.qq);
                }
            }
        }
        /// <summary>
        /// On focus, removes placeholder text and returns to normal style. On blur, an empty box or
        /// one still holding the hint gets the hint text back in italics.
        /// </summary>
        private void SetTBoxNull(TextBox tb, bool focus)
        {
            if (focus)
            {
                tb.FontStyle = FontStyles.Normal;
                if (tb.Text == tb.DataContext.ToString())
                {
                    tb.Text = "";
                }
            }
            else
            {
                if (tb.Text == "" || tb.Text == tb.DataContext.ToString())
                {
                    tb.Text = tb.DataContext.ToString();
                    tb.FontStyle = FontStyles.Italic;
                }
            }
        }

        private void tboxs_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender== tboxNick)
            {
                SetTextBoxHintUser(tboxNick);
            }
            else if (sender == tboxMail)
            {
                SetTextBoxHintUser(tboxMail);
            }
        }
        
        private void pboxPwd_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetPasswordHintUser(pboxPwd);
        }

        /// <summary>
        /// While the box is empty, a brush carrying the hint text is set as its background. Once
        /// any text is typed, the background is removed so the hint disappears.
        /// </summary>
        private void SetTextBoxHintUser(TextBox tbpwd)
        {
            if (tbpwd.Text.Length == 0)
            {
                VisualBrush hb = CMethod.GetHintBrush(tbpwd, tbpwd.DataContext.ToString());
                tbpwd.Background = hb;
            }
            else
            {
                tbpwd.Background = null;
            }
        }

        /// <summary>
        /// Same rule as SetTextBoxHintUser, but it tests Password because a PasswordBox has no
        /// Text.
        /// </summary>
        private void SetPasswordHintUser(PasswordBox tbpwd)
        {
            if (tbpwd.Password.Length == 0)
            {
                VisualBrush hb = CMethod.GetHintBrush(tbpwd, tbpwd.DataContext.ToString());
                tbpwd.Background = hb;
            }
            else
            {
                tbpwd.Background = null;
            }
        }

        /// <summary>
        /// Lets the user drag the window by pressing anywhere that does not handle the press
        /// itself.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        /// <summary>
        /// On hover the button shows white text on green; btnMouseLeave swaps these colours back.
        /// </summary>
        private void btnMouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Button).Background = new SolidColorBrush(Color.FromRgb(66, 185, 77));
            (sender as Button).Foreground = Brushes.White;
        }

        private void btnMouseLeave(object sender, MouseEventArgs e)
        {           
            (sender as Button).Foreground = new SolidColorBrush(Color.FromRgb(66, 185, 77));            
            (sender as Button).Background = Brushes.White;
        }
    }
}
