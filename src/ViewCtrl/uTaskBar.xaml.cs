/*
 * A footer bar control that gives its icon grids their brushes and resource-keyed tooltips, and
 * turns clicks on them into actions. Those actions are opening web or Store pages, opening
 * customer service, copying text, exporting to an .xlsx file on the desktop, and resetting window
 * positions. A red dot reflects CState.hasNewVersion, both at construction and whenever
 * RefreshNewVersion is called. Clicking the version text while that flag is set starts the upgrade
 * path: a dialog, then either an in-process download of a signed installer or a fallback to a web
 * page.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Common;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.View;
using System.Windows.Threading;

namespace LorroRix.ViewCtrl
{
    public partial class uTaskBar : UserControl
    {
        public uTaskBar()
        {
            // InitializeComponent must run first, because it creates every named element that the
            // rest of the constructor touches.
            InitializeComponent();

            //版本
            tbVersion.Text = CState.versionAndType2;

            //点赞
            LikeGrid.Background = GlobalGdiResources.GetBrush("givelike");

            //客服
            CommentGrid.Background = GlobalGdiResources.GetBrush("NCustomer");

            //帮助
            HelpGrid.Background = GlobalGdiResources.GetBrush("help");

            //复制
            CopyGrid.Background = GlobalGdiResources.GetBrush("share");

            //重置
            ResetGrid.Background = GlobalGdiResources.GetBrush("reset");

            //导出
            Export.Background = GlobalGdiResources.GetBrush("NExport");

            //官网
            OfficialUrlGrid.Background = GlobalGdiResources.GetBrush("official");

            //tooltip
            tbVersion.SetDynamicResourceKey(FrameworkElement.ToolTipProperty, "ButtonVersionTip");
            // Tooltips are assigned by resource key rather than as literal text, so their wording
            // comes from whichever resource dictionary supplies each key.
            LikeGrid.SetDynamicResourceKey(FrameworkElement.ToolTipProperty, "ButtonLikeTip");
            CommentGrid.SetDynamicResourceKey(FrameworkElement.ToolTipProperty, "ButtonCustomServiceTip");
            HelpGrid.SetDynamicResourceKey(FrameworkElement.ToolTipProperty, "ButtonHelpTip");
            CopyGrid.SetDynamicResourceKey(FrameworkElement.ToolTipProperty, "ButtonCopyTip");
            ResetGrid.SetDynamicResourceKey(FrameworkElement.ToolTipProperty, "ButtonResetTip");
            Export.SetDynamicResourceKey(FrameworkElement.ToolTipProperty, "ButtonExportTip");
            OfficialUrlGrid.SetDynamicResourceKey(FrameworkElement.ToolTipProperty, "ButtonOfficialUrlTip");

            //是否有新版本
            if (CState.hasNewVersion)
            {
                ellipseRed.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden rather than Collapsed keeps the dot's layout space reserved, so the
                // footer does not shift when the flag changes.
                ellipseRed.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Can be called from any thread; it re-reads CState.hasNewVersion and updates the dot.
        /// </summary>
        public void RefreshNewVersion()
        {
            if (this.Dispatcher.CheckAccess())
            {
                //是否有新版本
                if (CState.hasNewVersion)
                {
                    ellipseRed.Visibility = Visibility.Visible;
                }
                else
                {
                    ellipseRed.Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // Off the UI thread, Dispatcher.Invoke runs the same check synchronously on the
                // control's thread and blocks the caller until it finishes. Touching ellipseRed
                // directly from another thread would throw InvalidOperationException.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    //是否有新版本
                    if (CState.hasNewVersion)
                    {
                        ellipseRed.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ellipseRed.Visibility = Visibility.Hidden;
                    }
                }));
            }
        }

        #region 当前版本

        private void Version_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click does nothing unless an update has been flagged.
            if (CState.hasNewVersion)
            {
                //系统提示
                string msg = ResourceUtils.GetResource("TrayNewVersionText");
                string desc = string.Empty;
                // Without upgradeEntity, the dialog shows only the base text, with no version
                // suffix and an empty description.
                if (CState.upgradeEntity != null)
                {
                    msg = msg + "V" + CState.upgradeEntity.VerNew;

                    // A true sysLanguage selects VerNewDes and false selects VerNewEnDes. In
                    // either one, each "&" becomes a line break, so "a&b" shows as two lines.
                    if (CState.sysLanguage)
                    {
                        desc = CState.upgradeEntity.VerNewDes.Replace("&", Environment.NewLine);

                    }
                    else
                    {
                        desc = CState.upgradeEntity.VerNewEnDes.Replace("&", Environment.NewLine);
                    }
                }

                WinMessage w = new WinMessage();
                w.ShowMessage(msg, desc, ResourceUtils.GetResource("ButtonCloseText"), ResourceUtils.GetResource("ButtonUpgradeVersionText"));
                bool? b = w.ShowDialog();
                // Only a true dialog result continues; false or null leaves the app untouched.
                if (b == true)
                {
                    // The in-process route needs a non-empty URL ending in ".exe", compared
                    // ignoring case, so "Setup.EXE" qualifies. Any other URL opens the update page
                    // in the browser instead.
                    if (CState.upgradeEntity != null
                        && !string.IsNullOrEmpty(CState.upgradeEntity.DownloadUrl)
                        && CState.upgradeEntity.DownloadUrl.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                    {
                        // ── EXE 进程内下载 ──
                        string tempDir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "LorroRix_Upgrade");
                        if (!System.IO.Directory.Exists(tempDir))
                            System.IO.Directory.CreateDirectory(tempDir);
                        // The fixed file name means each download overwrites the previous
                        // installer in the same temp folder.
                        string setupPath = System.IO.Path.Combine(tempDir, "LorroRix_Setup.exe");

                        try
                        {
                            using (var wc = new System.Net.WebClient())
                            {
                                wc.DownloadFile(CState.upgradeEntity.DownloadUrl, setupPath);
                            }
                            // 未通过 Authenticode 签名校验的安装包不运行，由下面的 catch 回退到浏览器
                            if (!Helper.WinTrustHelper.IsSignatureTrusted(setupPath))
                            {
                                // Throwing here, rather than returning, sends an untrusted
                                // installer through the same catch, and so the same browser
                                // fallback, as a failed download.
                                throw new System.Security.SecurityException("Installer signature is not trusted: " + setupPath);
                            }

                            // 静默启动新安装包，关闭主程序
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(setupPath)
                            {
                                UseShellExecute = true,
                                Arguments = "/quiet /closeapplications"
                            });
                            // Shutdown comes after Process.Start returns, so the installer process
                            // is already launched when the app begins exiting.
                            Application.Current.Shutdown();
                        }
                        catch (Exception ex)
                        {
                            // 下载/签名校验/启动失败 → 回退到浏览器手动升级
                            WriteLog.Write("手动升级下载", ex);
                            // Any exception from the download, the signature check or the launch
                            // is logged, and the user is sent to the web page to upgrade manually.
                            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.memo-app.example/%e6%9b%b4%e6%96%b0%e6%97%a5%e5%bf%97/") { UseShellExecute = true });
                        }
                    }
                    else
                    {
                        // 非 exe 升级或无下载地址 → 浏览器打开更新日志
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://www.memo-app.example/%e6%9b%b4%e6%96%b0%e6%97%a5%e5%bf%97/") { UseShellExecute = true });
                    }
                }
            }
        }
        
        private void Version_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        #endregion

        #region 功能菜单

        /// <summary>
        /// One handler serves every footer grid, and sender is matched by reference against the
        /// named elements. A sender that is none of them, or not a Grid at all (g is then null),
        /// falls through every branch and does nothing.
        /// </summary>
        private void FooterBtn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Grid g = sender as Grid;
            if (g == LikeGrid)
            {
                //这里无安装包的情况可以通过以下代码跳转到Store评价

                NavigateUrlEx("ms-windows-store://review/?productid=STORE_PRODUCT_ID");

            }
            else if (g == CommentGrid)
            {
                // Customer service requires a valid login; otherwise a one-button notice is shown
                // and the handler returns early.
                if (!CState.loginShare.IsValid())
                {
                    //系统提示
                    WinMessage w = new WinMessage();
                    w.ShowMessage(ResourceUtils.GetResource("AccessFailureTip"), ResourceUtils.GetResource("LoginRetryMsg"), ResourceUtils.GetResource("ButtonConfirmText"));
                    w.ShowDialog();
                    return;
                }

                //打开用户反馈界面
                CState.windowControl.ShowCustomerServiceView();

            }
            else if (g == HelpGrid)
            {
                // sysLanguage picks between two help sites, true for the first and false for the
                // second.
                if (CState.sysLanguage)
                {
                    //跳转到帮助
                    NavigateUrlEx("https://www.memo-app.example/%e5%b0%8f%e9%bb%84%e6%9d%a1%e5%b8%ae%e5%8a%a9%e4%b8%ad%e5%bf%83/");
                }
                else
                {
                    NavigateUrlEx("https://www.memo-app-intl.example/en/guides/");
                }
            }

            else if (g == CopyGrid)
            {
                // If the clipboard cannot be written, for example because another process holds
                // it, the exception is swallowed and the click simply has no effect.
                try
                {
                    //系统提示
                    Clipboard.SetText(ResourceUtils.GetResource("TrayClipboardText"));

                }
                catch (Exception)
                {
                }

            }
            else if (g == OfficialUrlGrid)
            {
                // The official-site link follows the same sysLanguage choice as help.
                if (CState.sysLanguage)
                {
                    //跳转到官网 
                    NavigateUrlEx("https://www.memo-app.example");
                }
                else
                {
                    NavigateUrlEx("https://www.memo-app-intl.example");
                }
            }
            else if (g == Export)
            {
                try
                {
                    //保存到桌面
                    string targetFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                    // The name starts from today's date, and an existing file is never
                    // overwritten. If the plain name is taken, the loop tries "_1", then "_2", and
                    // so on until the name is free.
                    string fileName = $"小黄条导出{DateTime.Now:yyyyMMdd}.xlsx";
                    int i = 0;
                    while (File.Exists(Path.Combine(targetFolder, fileName)))
                    {
                        i = i + 1;
                        fileName = $"小黄条导出{DateTime.Now:yyyyMMdd}_{i}.xlsx";
                    }

                    //导出到Xlsx
                    if (ExportFile(Path.Combine(targetFolder, fileName)))
                    {
                        WinMessage w = new WinMessage();
                        w.ShowMessage(ResourceUtils.GetResource("ExportSuccessTip"), ResourceUtils.GetResource("ExportSuccessMsg") + fileName, ResourceUtils.GetResource("ButtonConfirmText"));
                        w.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            else if (g == ResetGrid)
            {
                //插件
                foreach (var wp in CState.windowControl.dicPlugin)
                {
                    // Every plugin window moves to the same point, 10,10 from the top-left, so
                    // they end up stacked. The weather and calendar-board windows are reset
                    // through their own methods.
                    wp.Value.Left = 10;
                    wp.Value.Top = 10;
                }
                //天气
                CState.windowControl.ResetLoacationWinWeather();
                //日历看板
                CState.windowControl.ResetLoacationWinCalenderBoard();
            }
        }

        //使用新进程跳转地址
        private static void NavigateUrlEx(string url)
        {
            try
            {
                // UseShellExecute is set explicitly because its default is false on .NET Core and
                // later, and then a URL or ms-windows-store URI cannot be started. Start failures
                // are ignored, so a bad link just does nothing.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception)
            {
            }
        }

        //导出文件
        private bool ExportFile(string fileName)
        {
            try
            {
                // A new ExportEvent is created per call, and any exception it throws is reported
                // only as a false return, leaving the caller to decide what to show.
                ExportEvent exportEvent = new ExportEvent();
                exportEvent.ExportFile(fileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion


    }
}
