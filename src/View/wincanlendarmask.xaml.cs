/*
 * Mask window whose text comes from localized resource keys and whose buttons either raise events
 * for the owner or act directly. Upgrade raises CloseVipMaskClicked for a valid login with
 * remaining VIP days and otherwise opens the benefits view. Close raises CloseMaskClicked. Export
 * writes a spreadsheet to the desktop. The activity button opens a web window after the login
 * token is checked.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Helper;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View
{
    /// <summary>
    /// WinCanlendarMask.xaml 的交互逻辑
    /// </summary>
    public partial class WinCanlendarMask : Window
    {
        public delegate void CloseMaskEventHandler(MaskEventArgs e);

        public event CloseVipMaskEventHandler CloseVipMaskClicked;
        public delegate void CloseVipMaskEventHandler(MaskEventArgs e);

        public event CloseMaskEventHandler CloseMaskClicked;

        /// <summary>
        /// One API client is held per window and used only for the token check.
        /// </summary>
        ApiV5 apiV5 = new ApiV5();

        /// <summary>
        /// 会员窗口
        /// </summary>
        public WinCanlendarMask()
        {
            this.InitializeComponent();
            //多语言化
            ResourceUtils.SetDynamicResourceKey(this.TbMember, TextBlock.TextProperty, "MaskTip1Text");
            ResourceUtils.SetDynamicResourceKey(this.TbMemberAlert, TextBlock.TextProperty, "MaskTip3Text");
            ResourceUtils.SetDynamicResourceKey(this.TbUpgradeMember, TextBlock.TextProperty, "ButtonUpgradeTipText");
            ResourceUtils.SetDynamicResourceKey(this.TbRefundNote, TextBlock.TextProperty, "MaskTip2Text");
            ResourceUtils.SetDynamicResourceKey(this.TbExportData, TextBlock.TextProperty, "MaskExportDataText");
            ResourceUtils.SetDynamicResourceKey(this.TbActivity, TextBlock.TextProperty, "MaskGetMembershipText");
            ResourceUtils.SetDynamicResourceKey(this.TbClose, TextBlock.TextProperty, "ButtonClosePluginText");
            // The refund note is hidden when CState.sysArea is false.
            if (!CState.sysArea)
            {
                TbRefundNote.Visibility = Visibility.Collapsed;
            }
        }

        private void UpgradeMember_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CState.loginShare.IsValid() && CState.loginShare.mVipDays > 0)
            {
                this.CloseVipMaskClicked(new MaskEventArgs());
                // After the owner has handled the event, the calendar filter is updated with
                // false.
                CState.windowControl.UpdateWinCalenderFilter(false);
            }
            else
            {
                CState.windowControl.ShowMemberBenefits();
            }
        }

        private void ExportData_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string baseFileName = $"小黄条导出{DateTime.Now:yyyyMMdd}.xlsx";
                string filePath = System.IO.Path.Combine(desktopPath, baseFileName);
                // Appends _1, _2 and so on until the name is free, so a second export on the same
                // day gets _1.
                int index = 0;
                while (System.IO.File.Exists(filePath))
                {
                    index++;
                    baseFileName = $"小黄条导出{DateTime.Now:yyyyMMdd}_{index}.xlsx";
                    filePath = System.IO.Path.Combine(desktopPath, baseFileName);
                }

                var exportEvent = new ExportEvent();
                exportEvent.ExportFile(filePath);
                // Opens Explorer with the new file selected. Any failure in naming, exporting or
                // launching is logged rather than shown.
                Process.Start("explorer.exe", $"/select,\"{filePath}\"");
            }
            catch (Exception ex)
            {
                WriteLog.Write("CanlendarMask ExportData", ex);
            }
        }

        private void ToActivity_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CState.loginShare.IsValid())
            {
                int code;
                // The window opens only when the check returns true, and a null or false result
                // does nothing.
                bool? res = apiV5.ApiUser.CheckToken(out code);
                if (res.HasValue && res.Value)
                {
                    string webUrl = "https://h5.notes.example/?param=";
                    // The uid and token are serialized to JSON, encrypted by AesUtils and
                    // URL-escaped before being appended as the query value.
                    string json = AesUtils.Encrypt(JsonConvert.SerializeObject(new ModelActivity()
                    {
                        uid = CState.loginShare.myUid,
                        token = CState.loginShare.token,
                    }));
                    WinActivity winActivity = new WinActivity(webUrl + Uri.EscapeDataString(json));
                    winActivity.Show();
                }
            }
        }

        private void Close_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Raised only when a handler is subscribed.
            if (this.CloseMaskClicked != null)
            {
                this.CloseMaskClicked(new MaskEventArgs());
            }
        }
    }
}
