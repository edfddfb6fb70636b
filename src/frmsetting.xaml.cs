/*
 * Provides the settings window, which edits shared state in CState and the ini file and pushes
 * each change straight to the MainWindow passed in. The constructor fills the controls from
 * CState, the ini file and the login state, then applies localized texts. Window_Loaded fills the
 * font lists and only afterwards subscribes to their SelectionChanged, so the initial selections
 * trigger no refresh. Custom check boxes route through myChkClick, which keeps one box checked per
 * group and forwards to chks_Checked. Hot-key edits live in the local key lists until a click on
 * the window commits them; closing the window clears MainWindow.frmSetting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Controls;
using HotKey;
using LorroRix.Helper;
using Application = System.Windows.Application;
using Clipboard = System.Windows.Clipboard;
using Cursors = System.Windows.Input.Cursors;
using MessageBox = System.Windows.MessageBox;
using Rectangle = System.Windows.Shapes.Rectangle;
using Screen = System.Windows.Forms.Screen;
using IWin32Window = System.Windows.Forms.IWin32Window;
using LorroRix.View;
using System.Windows.Input;
using Button = System.Windows.Controls.Button;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using Path = System.IO.Path;
using System.Diagnostics;
using LorroRix.Model;
using System.Net.NetworkInformation;
using System.Management;
using Microsoft.Win32;
using Key = System.Windows.Input.Key;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using RadioButton = System.Windows.Controls.RadioButton;
using Keys = System.Windows.Forms.Keys;
using LorroRix.Common;
using static LorroRix.CLanguage;

namespace LorroRix
{
    /// <summary>
    /// frmsetting.xaml 的交互逻辑
    /// </summary>
    public partial class frmSetting : Window
    {
        /// <summary>
        /// Working copy of the modifier keys being edited. It starts as a copy of CState.listKeySys
        /// and is rebuilt on each key press in textBox. It is compared with the global list in
        /// Window_MouseLeftButtonDown.
        /// </summary>
        private List<KeyFlags> listKeySys = new List<KeyFlags>();   //本地当前修饰键 
        /// <summary>
        /// Working copy of the non-modifier keys. Ini copies every entry from CState, but after a
        /// key press in textBox it holds at most one key, because the scan stops at the first
        /// match.
        /// </summary>
        private List<Keys> listKeyUser = new List<Keys>();          //本地当前按键 
        Brush b = null;
        ImageSource bbkg = null;
        /// <summary>
        /// Main window that receives every layer, skin, font, margin, hot-key and login change made
        /// here. SetNewFrmMain can replace it later.
        /// </summary>
        MainWindow frmMainPara;
        private DispatcherTimer t1;
        /// <summary>
        /// Activity window opened from the recharge banner, kept so Window_Activated can re-centre
        /// it. Its Closed handler sets it back to null.
        /// </summary>
        private WinActivity f;
        /// <summary>
        /// InitializeComponent must run first because Ini and IniTip touch named controls. A
        /// non-zero uid counts as logged in, and only then is the VIP day count fetched into the
        /// view model.
        /// </summary>
        public frmSetting(MainWindow frmMain)
        {
            InitializeComponent();
            this.DataContext = CState.frmViewModelEntity;
            Ini();
            IniTip();
            frmMainPara = frmMain;
            if (CState.userShare.myUid != 0)
            {
                UserTb.Text = CState.userShare.nickname;
                txtId.Text = $"uid:{CState.userShare.myUid}";
                EnableLogin(true);
                CState.frmViewModelEntity.mVipDays = CDBNetV2.vip_days();
            }
            else
            {
                EnableLogin(false);
            }
            // A null result means there is no activity and the banner is collapsed. Otherwise its
            // description goes to the view model's mRechargeTip, and the bound banner is shown.
            var resule = CDBNetV2.activity_status();
            if (resule!=null)
            {
                CState.frmViewModelEntity.mRechargeTip = resule.activity_desc;
                borderActivity.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                borderActivity.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Lets an existing settings window serve a new main window. It refreshes the binding and
        /// the login display, but not the VIP days, the activity banner or the check box states.
        /// </summary>
        public void SetNewFrmMain(MainWindow frmMain)
        {
            frmMainPara = frmMain;
            this.DataContext = CState.frmViewModelEntity;
            if (CState.userShare.myUid != 0)
            {
                UserTb.Text = CState.userShare.nickname;
                txtId.Text = $"uid:{CState.userShare.myUid}";
                EnableLogin(true);
            }
            else
            {
                EnableLogin(false);
            }
        }
        /// <summary>
        /// Loads every control from saved state. It sets IsChecked directly, so none of these
        /// assignments reaches chks_Checked or the main window.
        /// </summary>
        private void Ini()
        {
            mychkEmbed.SetMarginLeft(20);
            mychkNormal.SetMarginLeft(20);
            mychkTopMost.SetMarginLeft(18);
            mychkSimple.SetMarginLeft(20);
            mychkTran.SetMarginLeft(20);
            mychkNote.SetMarginLeft(18);

            CloseGrid.Background = CState.CvtBmpToBsh(Properties.Resources.NClose_Setting);
            UserGrid.Background = CState.CvtBmpToBsh(Properties.Resources.Nuser);
            LogOffGrid.Background = CState.CvtBmpToBsh(Properties.Resources.Nexist);
            CommentGrid.Background = CState.CvtBmpToBsh(Properties.Resources.comment);
            HelpGrid.Background = CState.CvtBmpToBsh(Properties.Resources.help);
            CopyGrid.Background = CState.CvtBmpToBsh(Properties.Resources.share);
            OfficialUrlGrid.Background = CState.CvtBmpToBsh(Properties.Resources.official);
            VipGrid.Background = CState.CvtBmpToBsh(Properties.Resources.vip);

            RechargeGrid.Background = CState.CvtBmpToBsh(Properties.Resources.Recharge);

            //提示文字
            CommentGrid.ToolTip = CState.clan.GetLanFromEnum(EMulLanguage.tipComment);
            HelpGrid.ToolTip = CState.clan.GetLanFromEnum(EMulLanguage.tipHelp);
            CopyGrid.ToolTip = CState.clan.GetLanFromEnum(EMulLanguage.tipCopyUrl);
            OfficialUrlGrid.ToolTip = CState.clan.GetLanFromEnum(EMulLanguage.tipOfficial);

            foreach (var item in CState.clan.GetLans())
            {
                chkLanguage.Items.Add(item.Value);
            }
            // A stored language index past the end of the list leaves nothing selected.
            var index = CState.clan.GetLanUsingIndex();
            if (index < chkLanguage.Items.Count)
            {
                chkLanguage.SelectedIndex = index;
            }
            // The handler is attached only after the initial SelectedIndex is set, so loading the
            // window neither writes the language back nor reruns IniTip.
            chkLanguage.SelectionChanged += chkLanguage_SelectionChanged;

            // The auto-run state for the current executable path is cached in CState.is_start_up
            // and mirrored into the check box.
            CState.is_start_up = new LorroRix.Module.AutoRun().GetAutoRunNew(System.Windows.Forms.Application.ExecutablePath);
            mychkAutoRun.IsChecked = CState.is_start_up;

            // A missing layer setting defaults to topmost and a missing skin to Note. Any stored
            // number matching no case also lands in the default branch, so an unknown lType checks
            // the topmost box.
            int iType = CState.ini.IniReadInt("Form", "lType", (int)ETypeLayer.topmost);
            int iSkin = CState.ini.IniReadInt("Form", "fType", (int)ETypeForm.Note);

            switch (iType)
            {
                case (int)ETypeLayer.embed:
                    mychkEmbed.IsChecked = true;
                    SetChkLayerEnable(false);
                    break;
                case (int)ETypeLayer.normal:
                    mychkNormal.IsChecked = true;
                    SetChkLayerEnable(true);
                    break;
                case (int)ETypeLayer.topmost:
                default:
                    mychkTopMost.IsChecked = true;
                    SetChkLayerEnable(true);
                    break;
            }
            switch (iSkin)
            {
                case (int)ETypeForm.Simple:
                    mychkSimple.IsChecked = true;
                    break;
                case (int)ETypeForm.Transparency:
                    mychkTran.IsChecked = true;
                    break;
                case (int)ETypeForm.Note:
                default:
                    mychkNote.IsChecked = true;
                    break;
            }

            // The items are added to this window's own lists, so typing a new hot key leaves
            // CState's lists untouched until SwitchHotKey runs.
            foreach (var item in CState.listKeySys)
            {
                listKeySys.Add(item);
            }
            foreach (var item in CState.listKeyUser)
            {
                listKeyUser.Add(item);
            }
            string keyStr = CMethod.GetHotKeyText(listKeySys, listKeyUser);
            textBox.Text = keyStr;
            btnShortCut.Content = keyStr;

            // Any non-zero stored sorption value shows as checked.
            mychkSorption.IsChecked = CState.cSetting.sorption == 0 ? false : true;
        }
        /// <summary>
        /// Assigns all localized texts from the language currently selected in CState.clan. It runs
        /// again on every language change.
        /// </summary>
        private void IniTip()
        {
            tbMain.Text = CState.clan.GetLanFromEnum(EMulLanguage.tipSetting).ToUpper();
            tbLayer.Text = CState.clan.GetLanFromEnum(EMulLanguage.strPos);
            mychkEmbed.Text = CState.clan.GetLanFromEnum(EMulLanguage.strPos1);
            mychkNormal.Text = CState.clan.GetLanFromEnum(EMulLanguage.strPos2);
            mychkTopMost.Text = CState.clan.GetLanFromEnum(EMulLanguage.strPos3);

            tbSkin.Text = CState.clan.GetLanFromEnum(EMulLanguage.strSkin);
            mychkSimple.Text = CState.clan.GetLanFromEnum(EMulLanguage.strSkin1);
            mychkTran.Text = CState.clan.GetLanFromEnum(EMulLanguage.strSkin2);
            mychkNote.Text = CState.clan.GetLanFromEnum(EMulLanguage.strSkin3);

            chkAutoRun.Content = CState.clan.GetLanFromEnum(EMulLanguage.autoRun);

            tbVersion.Text = @"V4.1.6";
            tbUrl.Text = CString.Url;

            LogOffTb.Text = CState.clan.GetLanFromEnum(EMulLanguage.Exit);

            mychkAutoRun.Text = CState.clan.GetLanFromEnum(EMulLanguage.autoRun);

            tbFontName.Text = CState.clan.GetLanFromEnum(EMulLanguage.Font);
            tbFontSize.Text = CState.clan.GetLanFromEnum(EMulLanguage.FontSize);
            tbFontColor.Text = CState.clan.GetLanFromEnum(EMulLanguage.FontColor);
            tbFontMargin.Text = CState.clan.GetLanFromEnum(EMulLanguage.FontMargin);
            tbHotKey.Text = CState.clan.GetLanFromEnum(EMulLanguage.hotKey);
            mychkSorption.Text = CState.clan.GetLanFromEnum(EMulLanguage.tipSorption);

            // The detailed tooltips are assigned only while language index 0 is in use. Nothing
            // here removes them when another language is picked later.
            if (CState.clan.GetLanUsingIndex() == 0)
            {
                ToolTipService.SetToolTip(mychkEmbed, "将程序窗口融入到电脑桌面壁纸中，窗口无法最小化，会始终停留在壁纸上，推荐配合极简模式使用");
                ToolTipService.SetToolTip(mychkNormal, "正常窗口模式，可最小化程序到系统托盘图标，推荐配合透明、便签模式使用");
                ToolTipService.SetToolTip(mychkTopMost, "程序的窗口始终位于所有程序的最顶层，推荐配合便签模式使用");
                ToolTipService.SetToolTip(mychkSimple, "融入桌面壁纸，普通状态无边框");
                ToolTipService.SetToolTip(mychkTran, "半透明风格");
                ToolTipService.SetToolTip(mychkNote, "小黄条经典风格");
                ToolTipService.SetToolTip(chkAutoRun, "允许小黄条开机自动运行，推荐开启");
            }
        }

        /// <summary>
        /// Applies one newly checked box to the main window. After switching to the normal or
        /// topmost layer, it reapplies the checked skin through SetFormStyle. Choosing embed
        /// changes only the layer.
        /// </summary>
        private void chks_Checked(myCheckBox sender)
        {
            var myChk = sender as myCheckBox;
            if (myChk == mychkEmbed)
            {
                frmMainPara.SetFormStyle(ETypeLayer.embed);
                SetChkLayerEnable(false);
            }
            else if (myChk == mychkNormal)
            {
                frmMainPara.SetFormStyle(ETypeLayer.normal);
                SetChkLayerEnable(true);
                SetFormStyle();
            }
            else if (myChk == mychkTopMost)
            {
                frmMainPara.SetFormStyle(ETypeLayer.topmost);
                SetChkLayerEnable(true);
                SetFormStyle();
            }
            else if (myChk == mychkSimple)
            {
                frmMainPara.SetFormStyle(ETypeForm.Simple);
            }
            else if (myChk == mychkTran)
            {
                frmMainPara.SetFormStyle(ETypeForm.Transparency);
            }
            else if (myChk == mychkNote)
            {
                frmMainPara.SetFormStyle(ETypeForm.Note);
            }
        }
        /// <summary>
        /// Reapplies whichever skin box is checked. If none is checked, nothing is sent.
        /// </summary>
        private void SetFormStyle()
        {
            if (mychkSimple.IsChecked)
            {
                frmMainPara.SetFormStyle(ETypeForm.Simple);
            }
            else if (mychkTran.IsChecked)
            {
                frmMainPara.SetFormStyle(ETypeForm.Transparency);
            }
            else if (mychkNote.IsChecked)
            {
                frmMainPara.SetFormStyle(ETypeForm.Note);
            }
        }

        /// <summary>
        /// Clicking anywhere on the window ends hot-key editing by moving focus out of textBox. The
        /// edited keys are committed only when JudgeHotKeyChange reports a difference.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                textBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                var res = CMethod.JudgeHotKeyChange(listKeySys, listKeyUser);
                if (res)
                {
                    string keyStr = CMethod.GetHotKeyText(listKeySys, listKeyUser);
                    textBox.Text = keyStr;
                    btnShortCut.Content = keyStr;
                    frmMainPara.SwitchHotKey(listKeySys, listKeyUser);
                    // Entries in dicError after SwitchHotKey mean a registration failed. They are
                    // cleared after the message so the same failure is not reported again.
                    if (frmMainPara.hotKey.dicError.Count > 0)
                    {
                        string resKey = CState.clan.GetLanFromEnum(EMulLanguage.hotKeyErr);
                        MessageBox.Show(resKey);
                        frmMainPara.hotKey.dicError.Clear();
                    }
                }

                // The empty catch also covers DragMove, which WPF rejects with an exception when
                // the left button is no longer pressed.
                DragMove();
            }
            catch (Exception)
            {
            }
        }

        private void gridClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Each grid opens a different page or copies text. For the feedback grid, the query is
        /// built from key=value&amp; pairs. For example, uid 42 with nickname a starts
        /// openid=42&amp;nickname=a&amp; and ends with a trailing &amp;.
        /// </summary>
        private void grids_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            if (grid == CommentGrid)
            {
                Dictionary<string, string> kv = new Dictionary<string, string>();
                if (CState.userShare.myUid > 0)
                {
                    kv.Add("openid", CState.userShare.myUid.ToString());
                    kv.Add("nickname", CState.userShare.nickname);
                    kv.Add("avatar", "https://tucao.qq.com/static/v2/img/avatar/145.svg");
                }
                else
                {
                    // Without a login, the CPU id stands in for the user id, with a fixed guest
                    // nickname and avatar.
                    kv.Add("openid", CMethod.GetCpuID());
                    kv.Add("nickname", "游客");
                    kv.Add("avatar", "https://tucao.qq.com/static/v2/img/avatar/60.svg");
                }
                //V 4.1.6
                kv.Add("clientVersion", "pc_4.1.6");
                kv.Add("os", Environment.OSVersion.ToString());
                StringBuilder strPara = new StringBuilder();
                foreach (var item in kv)
                {
                    strPara.AppendFormat("{0}={1}&", item.Key, item.Value);
                }
                NavigateUrl("https://support.qq.com/product/PRODUCT_ID?" + strPara.ToString());
            }
            else if (grid == HelpGrid)
            {
                NavigateUrl("http://www.desknote.example/使用说明");
            }
            else if (grid == CopyGrid)
            {
                // Clipboard.SetText can throw when another process holds the clipboard. The
                // exception is ignored and nothing is copied.
                try
                {
                    string url = "小黄条：能嵌入windows桌面的跨平台todolist。下载地址：www.desknote.example";
                    Clipboard.SetText(url);
                }
                catch (Exception)
                {
                }
            }
            else if (grid == OfficialUrlGrid)
            {
                NavigateUrl("http://www.desknote.example");
            }
        }

        #region 账户

        /// <summary>
        /// Passing true only shows the recharge canvas and marks the start window as logged in. The
        /// logout controls are made visible by LoginShow. Passing false hides them and puts the
        /// localized login prompt in place of the name.
        /// </summary>
        public void EnableLogin(bool state)
        {
            if (state)
            {
                CState.fStart.SetStateLoginOrNot(true);
                cvCharge.Visibility = Visibility.Visible;
            }
            else
            {
                CState.fStart.SetStateLoginOrNot(false);
                LogOffGrid.Visibility = Visibility.Collapsed;
                LogOffTb.Visibility = Visibility.Collapsed;

                UserTb.Text = CState.clan.GetLanFromEnum(EMulLanguage.login);
                txtId.Text = "";
                cvCharge.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// The display is reset only when the main window reports that the logout succeeded.
        /// </summary>
        private void ExitLog()
        {
            var res = frmMainPara.ExitUser();
            if (res)
            {
                EnableLogin(false);
            }
        }
        private void LoginShow()
        {
            if (!CState.userShare.enabled)
            {
                frmLoginNew2 f = new frmLoginNew2();
                f.Topmost = true;
                f.ShowDialog();
                if (CState.userShare.myUid != 0)
                {
                    UserTb.Text = CState.userShare.nickname;
                    txtId.Text = $"uid:{CState.userShare.myUid}";
                    LogOffGrid.Visibility = Visibility.Visible;
                    LogOffTb.Visibility = Visibility.Visible;
                    CState.fStart.SetStateLoginOrNot(true);
                    EnableLogin(true);
                    try
                    {
                        frmMainPara.StartBwTodo(true);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    UserTb.Text = CState.clan.GetLanFromEnum(EMulLanguage.login);
                    txtId.Text = "";
                }
            }
        }
        #endregion

        public void SetChkLayerEnable(bool b)
        {
        }
        private void tbUrl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NavigateUrl(tbUrl.Text);
        }

        /// <summary>
        /// A SelectedIndex of -1, when the selection is cleared, is ignored. Only the texts set in
        /// IniTip are refreshed; the grid tooltips and the language list items from Ini keep their
        /// old language.
        /// </summary>
        private void chkLanguage_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (chkLanguage.SelectedIndex >= 0)
            {
                CState.clan.WriteLanUsing(chkLanguage.SelectedIndex);
                IniTip();
            }
        }
        /// <summary>
        /// The layer and skin groups act like radio buttons. Clicking an already checked box does
        /// nothing, so a group can never end up with no box checked. Any other box simply toggles.
        /// </summary>
        private void myChkClick(object sender, MouseButtonEventArgs e)
        {

            var chkLayers = new myCheckBox[] { mychkEmbed, mychkNormal, mychkTopMost };
            var chkStyles = new myCheckBox[] { mychkSimple, mychkTran, mychkNote };
            var myChk = sender as myCheckBox;
            if (chkLayers.Contains(myChk))
            {
                if (!myChk.IsChecked)
                {
                    myChk.IsChecked = true;
                    foreach (var item in chkLayers)
                    {
                        if (myChk != item)
                        {
                            item.IsChecked = false;
                        }
                    }
                    chks_Checked(myChk);
                }
            }
            else if (chkStyles.Contains(myChk))
            {
                if (!myChk.IsChecked)
                {
                    myChk.IsChecked = true;
                    foreach (var item in chkStyles)
                    {
                        if (myChk != item)
                        {
                            item.IsChecked = false;
                        }
                    }
                    chks_Checked(myChk);
                }
            }
            else
            {
                if (mychkAutoRun == myChk)
                {
                    mychkAutoRun.IsChecked = !mychkAutoRun.IsChecked;
                    // The new auto-run state is passed to the start window, which owns the
                    // setting.
                    CState.fStart.SetAutoRun(mychkAutoRun.IsChecked);
                }
                else if (mychkSorption == myChk)
                {
                    mychkSorption.IsChecked = !mychkSorption.IsChecked;
                    // Sorption is stored as 1 or 0, in memory and in the ini file, matching the
                    // non-zero test in Ini.
                    CState.cSetting.sorption = mychkSorption.IsChecked ? 1 : 0;
                    CState.ini.IniWriteInt(CString.iniSection, CString.iniSorption, CState.cSetting.sorption);
                }
            }
        }
        /// <summary>
        /// The grid icons and the text blocks next to them lead to the same login and logout
        /// actions.
        /// </summary>
        private void grids_Click(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            if (grid != null)
            {
                if (grid.Equals(UserGrid))
                {
                    LoginShow();
                }
                else if (grid.Equals(LogOffGrid))
                {
                    ExitLog();
                }
            }
        }
        private void tb_Click(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as TextBlock;
            if (tb != null)
            {
                if (tb.Equals(UserTb))
                {
                    LoginShow();
                }
                else if (tb.Equals(LogOffTb))
                {
                    ExitLog();
                }
            }
        }

        /// <summary>
        /// System fonts are listed sorted by name, and the current family is selected by its
        /// Source. A family missing from the list leaves no selection.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Fonts.SystemFontFamilies != null && Fonts.SystemFontFamilies.Count > 0)
            {
                var res = Fonts.SystemFontFamilies.OrderBy(item => item.Source);
                if (res != null)
                {
                    foreach (var item in res)
                    {
                        cbbFont.Items.Add(item.Source);
                    }
                    cbbFont.SelectedItem = CState.fontFamily.Source;
                }
            }
            RectFontColor.Fill = CState.fontColor;

            // Produces the sizes 14, 16, 18, 20, 22 and 24, and the margins 1 to 5, all stored as
            // boxed ints. A current font size outside these values leaves the box unselected.
            for (int i = 14; i <= 24; i += 2)
            {
                cbbFontSize.Items.Add(i);
            }
            for (int i = 1; i <= 5; i++)
            {
                cbbFontMargin.Items.Add(i);
            }

            cbbFontSize.SelectedItem = (int)CState.fontSize;
            cbbFontMargin.SelectedItem = CState.fontMargin;

            // Attaching these handlers after the initial selection keeps loading from refreshing
            // the main window.
            cbbFontSize.SelectionChanged += cbbsChanged;
            cbbFontMargin.SelectionChanged += cbbsChanged;
        }

        private void t1_Tick(object sender, EventArgs e)
        {
            Topmost = false;
            t1.Stop();
        }

        /// <summary>
        /// Every branch updates CState or the main window and then asks it to refresh its font.
        /// </summary>
        private void cbbsChanged(object sender, SelectionChangedEventArgs e)
        {
            var cbb = sender as ComboBox;
            if (cbb != null)
            {
                if (cbb == cbbFont)
                {
                    if (cbbFont.SelectedValue != null)
                    {
                        try
                        {
                            // A name that FontFamily cannot accept is ignored, and the previous
                            // family stays.
                            CState.fontFamily = new FontFamily($"{cbbFont.SelectedValue.ToString()}");
                            frmMainPara.SetFontRefresh();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else if (cbb == cbbFontSize)
                {
                    if (cbbFontSize.SelectedValue != null)
                    {
                        // Unboxing with (int) works because every item was added as an int in
                        // Window_Loaded.
                        CState.fontSize = (int)(cbbFontSize.SelectedValue);
                        frmMainPara.SetFontRefresh();
                    }
                }
                else if (cbb == cbbFontMargin)
                {
                    if (cbbFontMargin.SelectedItem != null)
                    {
                        int num=0;
                        // Text that fails to parse, and any value of zero or less, becomes a
                        // margin of 1.
                        int.TryParse($"{cbbFontMargin.SelectedItem.ToString()}", out num);
                        if (num <= 0)
                        {
                            num = 1;
                        }
                        frmMainPara.SetMargin(num);
                        frmMainPara.SetFontRefresh();
                    }
                }
            }
        }
        /// <summary>
        /// The shortcut dialog is modal and may change CState's key lists. Afterwards the local
        /// lists and both displays are reloaded from CState, so a later window click sees no
        /// pending change.
        /// </summary>
        private void btnsClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                if (btn == btnShortCut)
                {
                    frmShortCut frm = new frmShortCut(frmMainPara);
                    frm.ShowDialog();
                    listKeySys.Clear();
                    listKeySys.AddRange(CState.listKeySys);
                    listKeyUser.Clear();
                    listKeyUser.AddRange(CState.listKeyUser);
                    string keyStr = CMethod.GetHotKeyText(CState.listKeySys, CState.listKeyUser);
                    textBox.Text = keyStr;
                    btnShortCut.Content = keyStr;
                }
            }
        }
        /// <summary>
        /// Rebuilds the hot key from the current keyboard state rather than from e.Key. Modifiers
        /// come from CMethod.DicSysKey. The first other pressed key with a non-blank name from
        /// User32Helper.KeyCodeToStr becomes the single user key.
        /// </summary>
        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            listKeySys.Clear();
            listKeyUser.Clear();
            // Holds the numeric Key values already seen. Several Key names share one value, such
            // as Enter and Return, and each value should be tested only once.
            List<int> list = new List<int>();
            foreach (var item in CMethod.DicSysKey)
            {
                var res = Keyboard.IsKeyDown(item.Key);
                if (res)
                {
                    listKeySys.Add(item.Value);
                }
            }
            foreach (var item in Enum.GetValues(typeof(Key)))
            {
                int i = (int)item;
                if (!list.Contains(i))
                {
                    list.Add(i);
                    if (CMethod.DicSysKey.ContainsKey((Key)item) || (Key.None == (Key)item))
                    {
                        continue;
                    }
                    var res = Keyboard.IsKeyDown((Key)item);
                    if (res)
                    {
                        var keys = (Keys)KeyInterop.VirtualKeyFromKey((Key)item);
                        var res1 = User32Helper.KeyCodeToStr(keys);
                        if (!string.IsNullOrWhiteSpace(res1))
                        {
                            listKeyUser.Add(keys);
                            break;
                        }
                    }
                }
            }
            bool flag = true;
            // Rejected combinations are a single plain key other than F1–F12, a modifier alone,
            // Ctrl+C or Ctrl+V, and anything with Delete or Backspace. For example, Ctrl+Shift+A
            // or a plain F5 is kept, and a plain A clears both lists.
            if (listKeyUser.Count == 1 && listKeySys.Count == 0 && (listKeyUser[0] < Keys.F1 || listKeyUser[0] > Keys.F12))
            {
                flag = false;
            }
            else if (listKeyUser.Count == 0 && listKeySys.Count == 1)
            {
                flag = false;
            }
            else if (listKeySys.Count == 1 && listKeySys.Contains(KeyFlags.Ctrl) && listKeyUser.Count == 1
                && (listKeyUser.Contains(Keys.C) || listKeyUser.Contains(Keys.V)))
            {
                flag = false;
            }
            else if (listKeyUser.Contains(Keys.Delete) || listKeyUser.Contains(Keys.Back))
            {
                flag = false;
            }
            else
            {
                flag = true;
            }
            if (!flag)
            {
                listKeySys.Clear();
                listKeyUser.Clear();
            }
            string keyStr = CMethod.GetHotKeyText(listKeySys, listKeyUser);
            textBox.Text = keyStr;
            btnShortCut.Content = keyStr;
            // Marking the event handled keeps the pressed key from being typed into textBox, which
            // shows only the formatted combination.
            e.Handled = true;
        }

        /// <summary>
        /// The WinForms dialog colour is copied channel by channel, alpha included, into a WPF
        /// brush. That brush becomes the shared font colour and the preview fill.
        /// </summary>
        private void Canvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.ColorDialog cdlg = new System.Windows.Forms.ColorDialog();
            if (cdlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var color = System.Windows.Media.Color.FromArgb(cdlg.Color.A, cdlg.Color.R, cdlg.Color.G, cdlg.Color.B);
                var b = new SolidColorBrush(color);
                CState.fontColor = b;
                RectFontColor.Fill = b;
                frmMainPara.SetFontRefresh();
            }
        }

        #region 升级 VIP
        /// <summary>
        /// 跳转到VIP充值界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RechargeBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The activity page, opened as the app opens it: uid and token AES-encrypted in the query.
            string param = LorroRix.Utils.AesUtils.Encrypt(Newtonsoft.Json.JsonConvert.SerializeObject(new ModelActivity { uid = CState.userShare.myUid, token = CState.userShare.token }));
            // The parameter is escaped so the encrypted text survives as one query value.
            f = new WinActivity("https://activity.example/?param=" + Uri.EscapeDataString(param));
            // Centres the activity window over this one. For example, Left 100, Width 400 and a
            // child width of 300 give 100 + (400 - 300) / 2 = 150.
            f.Left = this.Left + (this.Width-f.Width)/2;
            f.Top = this.Top + (this.Height-f.Height)/2;
            f.Closed += (object o, EventArgs e1) =>
            {
                f = null;
            };
            f.Topmost = true;
            f.ShowDialog();
        }
        #endregion
        /// <summary>
        /// UseShellExecute makes the shell open the URL with its default handler. Any failure is
        /// shown as text by the start window instead of being thrown.
        /// </summary>
        private void NavigateUrl(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                CState.fStart.ShowText(ex.Message);
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the static reference lets the main window create a fresh settings window
            // next time.
            MainWindow.frmSetting = null;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // While the activity window is open, activating this window re-centres that window and
            // brings it to the front.
            if (f!=null)
            {
                f.Left = this.Left + (this.Width - f.Width) / 2;
                f.Top = this.Top + (this.Height - f.Height) / 2;
                f.Activate();
            }
        }

        private void cvCharge_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A null or empty product list shows a message dialog instead of the recharge window.
            var res=CDBNetV2.product_list();
            if (res != null && res.Count > 0)
            {
                frmRecharge f = new frmRecharge(res);
                f.ShowDialog();
            }
            else
            {
                WinMessage wm=new WinMessage("未查询到产品列表，请稍后再试！");
                wm.ShowDialog();
            }
        }
    }

}
