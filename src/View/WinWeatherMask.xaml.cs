/*
 * Implements a mask window with the same actions as WinMask: a help video page, an announcement
 * page, membership upgrade, data export to the desktop and an activity page. Its upgrade and close
 * handlers raise CloseVipMaskClicked or CloseMaskClicked instead of closing the window, and leave
 * the next step to the owner. The activity handler reads CState.loginShare and confirms the token
 * through the apiV5 client before it opens WinActivity. Only the export error log tag differs from
 * WinMask.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using System.IO;
using LorroRix.Module;

namespace LorroRix.View
{
    /// <summary>
    /// WinWeatherMask.xaml 的交互逻辑
    /// </summary>
    public partial class WinWeatherMask : Window
    {
       

        /// <summary>
        /// API client held for the window's lifetime; only the activity handler uses it, to
        /// validate the token.
        /// </summary>
        ApiV5 apiV5 = new ApiV5();

     

        public WinWeatherMask()
        {
            InitializeComponent();
            GdVideoPlay.Background = GlobalGdiResources.GetBrush("video_play");
            // Labels are tied to resource keys, so their text is looked up rather than fixed in
            // code.
            ResourceUtils.SetDynamicResourceKey(TbPayMember, TextBlock.TextProperty, "MaskTip1Text");
            ResourceUtils.SetDynamicResourceKey(TbRefundNote, TextBlock.TextProperty, "MaskTip2Text");
            ResourceUtils.SetDynamicResourceKey(TbPay, TextBlock.TextProperty, "ButtonUpgradeTipText");
            ResourceUtils.SetDynamicResourceKey(TbExportData, TextBlock.TextProperty, "MaskExportDataText");
            ResourceUtils.SetDynamicResourceKey(TbActivity, TextBlock.TextProperty, "MaskGetMembershipText");
            // The refund note stays visible only when CState.sysArea is true.
            if (!CState.sysArea)
                TbRefundNote.Visibility = Visibility.Collapsed;
        }


        //点击视频播放
        private void GdVideoPlay_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Setting UseShellExecute to true lets the shell open the URL in the default browser
            // instead of treating it as a program.
            Process.Start(new ProcessStartInfo("https://www.deskmemo.example/%e4%bd%bf%e7%94%a8%e8%af%b4%e6%98%8e/")
            {
                UseShellExecute = true
            });
        }

        // 升级会员
        private void UpgradeMember_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A valid login with more than zero VIP days raises CloseVipMaskClicked and refreshes
            // the calendar filter with false. Every other user is sent to the benefits window.
            if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
            {
                CloseVipMaskClicked(new MaskEventArgs());
                CState.windowControl.UpdateWinCalenderFilter(false);
                return;
            }

            CState.windowControl.ShowMemberBenefits(); //显示会员权益界面
        }

        // 导出数据
        private void ExportData_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                // The name carries the current date as yyyyMMdd plus the .xlsx extension.
                string fileName = $"小黄条导出{DateTime.Now:yyyyMMdd}.xlsx";
                string fullPath = Path.Combine(desktopPath, fileName);
                
                // 如果文件已存在，添加序号
                int counter = 0;
                // Adds a rising suffix until the path is unused. With the base name, _1 and _2
                // taken, the export goes to _3.
                while (File.Exists(fullPath))
                {
                    counter++;
                    fileName = $"小黄条导出{DateTime.Now:yyyyMMdd}_{counter}.xlsx";
                    fullPath = Path.Combine(desktopPath, fileName);
                }

                // The export completes before Explorer is started with /select to highlight the
                // written file.
                ExportEvent exportEvent = new ExportEvent();
                exportEvent.ExportFile(fullPath);
                
                // 打开文件所在文件夹
                Process.Start("explorer.exe", $"/select,\"{fullPath}\"");
            }
            catch (Exception ex)
            {
                // Errors are logged under a tag that identifies this window. Nothing is shown to
                // the user.
                WriteLog.Write("WeatherMask ExportData", ex);
            }
        }

        // 点击获取會員
        private void ToActivity_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (CState.loginShare.IsValid())
            {
                int result;
                // The nullable result must be true to continue, and the out code is not used. A
                // null or false result leaves the click without effect.
                var tokenResult = apiV5.ApiUser.CheckToken(out result);
                if (tokenResult != null && tokenResult.HasValue && tokenResult.Value)
                {
                    string baseUrl = "https://h5.deskmemo.example/?param=";

                    // The JSON with uid and token is encrypted, then escaped, so the result can be
                    // appended safely as the param query value.
                    string encryptedParam = AesUtils.Encrypt(JsonConvert.SerializeObject(new ModelActivity
                    {
                        uid = CState.loginShare.myUid,
                        token = CState.loginShare.token,

                    }));

                    var escapedParam = Uri.EscapeDataString(encryptedParam);
                    WinActivity win = new WinActivity(baseUrl + escapedParam);
                    win.Show();
                }
            }
        }

        //// 关闭遮罩层
        public delegate void CloseVipMaskEventHandler(MaskEventArgs e);

        /// <summary>
        /// Raised only from the upgrade handler, for logged-in users who still have VIP days.
        /// </summary>
        public event CloseVipMaskEventHandler CloseVipMaskClicked;

        /// <summary>
        /// 关闭窗口时触发的事件
        /// </summary>
        public delegate void CloseMaskEventHandler(MaskEventArgs e);

        public event CloseMaskEventHandler CloseMaskClicked;

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The null-conditional call makes a click with no subscriber a no-op, and the window
            // itself stays open.
            CloseMaskClicked?.Invoke(new MaskEventArgs());
        }

        // OperAnnounce公告
        private void TbOperAnnounce_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the announcement page through the shell in the default browser.
            Process.Start(new ProcessStartInfo("https://www.deskmemo.example/%e5%b0%8f%e9%bb%84%e6%9d%a1%e8%bf%90%e8%90%a5%e6%a8%a1%e5%bc%8f%e8%b0%83%e6%95%b4%e5%85%ac%e5%91%8a/")
            {
                UseShellExecute = true
            });
        }
    }
}
