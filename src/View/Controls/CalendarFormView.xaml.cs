/*
 * Drives the form for adding or editing a remote calendar account: it collects account, password,
 * server, name and one of six preset colours, then validates and saves them through the shared
 * application state. The constructor picks the CalDav or Exchange layout, and InitData fills the
 * fields when an existing calendar model is passed in. The model field is the pivot for the whole
 * file: when it is null the form is in create mode, which turns on the duplicate check, builds a
 * new model and chooses the return target. When it is set the form is in edit mode, and saving
 * updates that same object in place. Colour selection is kept in calendarColor and mirrored by a
 * white 2-pixel border on the chosen swatch.
 */
using Ical.Net;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Common;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// CalendarFormView.xaml 的交互逻辑
    /// </summary>
    public partial class CalendarFormView : Base.BaseControl
    {
        /// <summary>
        /// 日历类型
        /// 0=本地日历
        /// 1=Caldav日历
        /// 2=Exchange日历
        /// </summary>
        private int calendarType = 0;

        /// <summary>
        /// Null means a new calendar is being created; otherwise it is the calendar being edited,
        /// and SaveData writes the form values straight into this instance before handing it to
        /// ModifyCalendar.
        /// </summary>
        private Model.ModelCalendar model;

        /// <summary>
        /// 水印颜色
        /// </summary>
        private SolidColorBrush watermarkColor = Common.ColorHelper.GetBrush("#666666");

        /// <summary>
        /// 日历的颜色
        /// </summary>
        private string calendarColor = string.Empty;

        /// <summary>
        /// The type default is 1, so a caller that passes nothing gets the CalDav layout; any value
        /// other than 1 selects the Exchange layout and messages.
        /// </summary>
        public CalendarFormView(int type = 1, Model.ModelCalendar calendar = null)
        {
            InitializeComponent();

            // Both fields must be stored before InitData runs at the end, because InitData reads
            // model and the later validation reads calendarType.
            this.calendarType = type;
            this.model = calendar;
            this.CommitGrid.Background = GlobalGdiResources.GetBrush("NConfirm");
            this.ReturnGrid.Background = GlobalGdiResources.GetBrush("NClose_Setting");
            TbCaldavComment.Text = ResourceUtils.GetResource("ObtainCalendarAccountText");
            TbExchangeComment.Text = ResourceUtils.GetResource("ObtainCalendarAccountText");
            TbDingTalk.Text = ResourceUtils.GetResource("DingTalkCalendarText");
            TbLark.Text = ResourceUtils.GetResource("LarkCalendarText");
            TbWechat.Text = ResourceUtils.GetResource("WechatCalendarText");
            TbQqEmail.Text = ResourceUtils.GetResource("QQEmailCalendarText");
            TbExchange.Text = ResourceUtils.GetResource("ExchangeCalendarText");
            TbAccount.Text = ResourceUtils.GetResource("UserNameText");
            TbPassword.Text = ResourceUtils.GetResource("PasswordText");
            TbServer.Text = ResourceUtils.GetResource("ServerText");
            TbName.Text = ResourceUtils.GetResource("CalendarNameText");
            TbColor.Text = ResourceUtils.GetResource("CalendarColorText");

            Panuon.WPF.UI.TextBoxHelper.SetWatermark(TxtServer, ResourceUtils.GetResource("ServerAddressWatermark"));
            Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(TxtServer, watermarkColor);
            Panuon.WPF.UI.TextBoxHelper.SetWatermark(TxtName, ResourceUtils.GetResource("CalendarNameWatermark"));
            Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(TxtName, watermarkColor);

            // Only the account and password watermarks differ between the two layouts; the server
            // and name watermarks set above are shared.
            if (type == 1)
            {
                TbCalendarType.Text = ResourceUtils.GetResource("CalDavAccountText");
                CalDavSp.Visibility = Visibility.Visible;
                ExchangeSp.Visibility = Visibility.Collapsed;
                Panuon.WPF.UI.TextBoxHelper.SetWatermark(TxtAccount, ResourceUtils.GetResource("CaldavAccountWatermark"));
                Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(TxtAccount, watermarkColor);
                Panuon.WPF.UI.TextBoxHelper.SetWatermark(TxtPassword, ResourceUtils.GetResource("CaldavPasswordWatermark"));
                Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(TxtPassword, watermarkColor);
            }
            else
            {
                TbCalendarType.Text = ResourceUtils.GetResource("ExchangeAccountText");
                CalDavSp.Visibility = Visibility.Collapsed;
                ExchangeSp.Visibility = Visibility.Visible;
                Panuon.WPF.UI.TextBoxHelper.SetWatermark(TxtAccount, ResourceUtils.GetResource("ExchangeAccountWatermark"));
                Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(TxtAccount, watermarkColor);
                Panuon.WPF.UI.TextBoxHelper.SetWatermark(TxtPassword, ResourceUtils.GetResource("ExchangePasswordWatermark"));
                Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(TxtPassword, watermarkColor);
            }

            // Runs last so that values loaded from an existing model overwrite the empty text
            // boxes after all watermarks and labels are in place.
            InitData();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // In create mode nothing is prefilled, so the form starts empty and calendarColor
            // stays empty until a swatch is clicked.
            if (this.model != null)
            {
                this.TxtAccount.Text = this.model.account;
                this.TxtPassword.Text = this.model.password;
                this.TxtServer.Text = this.model.server_url;
                this.TxtName.Text = this.model.calendar_name;
                // The colour is copied even when it matches none of the six cases below, so an
                // edited calendar with another stored colour still passes the colour check but
                // shows no highlighted swatch.
                this.calendarColor = this.model.color;
                // Each case uses the same hex value that CalendarColor_PreviewMouseLeftButtonDown
                // assigns to the matching swatch; adding a colour needs a case here and a branch
                // there.
                switch (this.model.color)
                {
                    case "#FF9900":
                        this.BdColor1.BorderBrush = Brushes.White;
                        this.BdColor1.BorderThickness = new Thickness(2);
                        break;
                    case "#45D900":
                        this.BdColor2.BorderBrush = Brushes.White;
                        this.BdColor2.BorderThickness = new Thickness(2);
                        break;
                    case "#00ADD4":
                        this.BdColor3.BorderBrush = Brushes.White;
                        this.BdColor3.BorderThickness = new Thickness(2);
                        break;
                    case "#6808FF":
                        this.BdColor4.BorderBrush = Brushes.White;
                        this.BdColor4.BorderThickness = new Thickness(2);
                        break;
                    case "#A000EA":
                        this.BdColor5.BorderBrush = Brushes.White;
                        this.BdColor5.BorderThickness = new Thickness(2);
                        break;
                    case "#F80068":
                        this.BdColor6.BorderBrush = Brushes.White;
                        this.BdColor6.BorderThickness = new Thickness(2);
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops bindings and brushes when the control leaves the visual tree, so the view does
            // not keep holding them after navigation.
            BindingOperations.ClearAllBindings(this);
            ReleaseResources();
            // Detaching the handler from itself makes this cleanup run at most once per instance,
            // even if the control is unloaded again.
            Unloaded -= Window_Unloaded;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears the two button brushes set in the constructor and the model reference; after this
        /// the control should not be saved again, because model being null would switch SaveData to
        /// create mode.
        /// </summary>
        private void ReleaseResources()
        {
            this.CommitGrid.Background = null;
            this.ReturnGrid.Background = null;
            model = null;
        }

        /// <summary>
        /// 保存日历
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommitCalendar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The checks below run in a fixed order and stop at the first failure, so the error
            // text always names a single missing item: account, then password, server, name,
            // colour, and finally a duplicate.
            TbError.Text = string.Empty;
            bool error = false;
            // Inputs are trimmed before the emptiness test, so a field of only spaces counts as
            // empty.
            if (string.IsNullOrEmpty(TxtAccount.Text.Trim()))
            {
                error = true;
                if (this.calendarType == 1)
                {
                    TbError.Text = ResourceUtils.GetResource("CaldavAccountWatermark");
                }
                else
                {
                    TbError.Text = ResourceUtils.GetResource("ExchangeAccountWatermark");
                }
            }
            else if (string.IsNullOrEmpty(TxtPassword.Text.Trim()))
            {
                error = true;
                if (this.calendarType == 1)
                {
                    TbError.Text = ResourceUtils.GetResource("CaldavPasswordWatermark");
                }
                else
                {
                    TbError.Text = ResourceUtils.GetResource("ExchangePasswordWatermark");
                }
            }
            else if (string.IsNullOrEmpty(TxtServer.Text.Trim()))
            {
                error = true;
                TbError.Text = ResourceUtils.GetResource("ServerAddressWatermark");
            }
            else if (string.IsNullOrEmpty(TxtName.Text.Trim()))
            {
                error = true;
                TbError.Text = ResourceUtils.GetResource("CalendarNameMsg");
            }
            else if (string.IsNullOrEmpty(this.calendarColor))
            {
                error = true;
                TbError.Text = ResourceUtils.GetResource("CalendarColorMsg");
            }
            else if (this.model == null && CheckRepeatCalendar(TxtAccount.Text.Trim(), TxtServer.Text.Trim()))
            {
                error = true;
                TbError.Text = ResourceUtils.GetResource("RepeatCalendarMsg");
            }

            // On failure the message stays in TbError and nothing is saved or navigated; the next
            // click clears it first.
            if (error)
            {
                return;
            }

            SaveData();
        }

        /// <summary>
        /// 检测是否有重复的日历
        /// </summary>
        /// <param name="account"></param>
        /// <param name="server"></param>
        /// <returns></returns>
        private bool CheckRepeatCalendar(string account, string server)
        {
            // Returns false at once for an empty list; otherwise the loop below scans every stored
            // calendar.
            if (CState.appData.listBingObsCalendar.Count == 0)
            {
                return false;
            }

            foreach (Model.ModelCalendar modelCalendar in CState.appData.listBingObsCalendar)
            {
                // Entries without a calendar_id are ignored, so they never count as duplicates.
                if (string.IsNullOrEmpty(modelCalendar.calendar_id))
                {
                    continue;
                }

                // Both sides are compared trimmed and case-sensitively. For example, a stored
                // account " user1 " with server "s" matches the input account "user1" with server
                // "s", but "User1" would not match.
                if (modelCalendar.account.Trim() == account
                    && modelCalendar.server_url.Trim() == server)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 保存
        /// </summary>
        private void SaveData()
        {
            // Create mode builds a fresh model with a new timestamp-based id and the layout type,
            // then switches this.model to it before navigating away.
            if (this.model == null)
            {
                this.model = new Model.ModelCalendar();
                this.model.calendar_id = CMethod.GetTimestampNewGuid(CString.TA_Prefix);
                this.model.type = this.calendarType;
                // The calendar name is stored as typed, while account, password and server are
                // trimmed.
                this.model.calendar_name = TxtName.Text;
                this.model.account = TxtAccount.Text.Trim();
                this.model.password = TxtPassword.Text.Trim();
                this.model.server_url = TxtServer.Text.Trim();
                this.model.color = this.calendarColor;

                // 新建日历。将状态改为同步、也为状态改为正常
                this.model.sync_state = (int)E_SyncState.E_CreateCalendarPullEvent;
                this.model.state = (int)E_CalendarState.E_NORMAL;

                // Creation and modification times start equal for a new calendar; edits later
                // update only modify_timeEx.
                this.model.create_timeEx = this.model.modify_timeEx = CMethod.GetDateTimeNow();
                CState.appData.appCalendarData.CreateCalendar(this.model);
                // Both branches return to the management list page after saving.
                CState.windowControl.ShowCalendarManagementListPage();
            }
            else
            {
                // 检查服务器信息是否发生变化 服务器信息发生变化，则将状态改为同步，从而执行讲属于该日历的任务 日历任务 事件 重新拉取
                bool changeSyncState = IsChangeServerInfo();

                // IsChangeServerInfo must run before these assignments, because it compares the
                // stored model values with the text boxes; after the overwrite they would always
                // be equal.
                this.model.calendar_name = TxtName.Text;
                this.model.account = TxtAccount.Text.Trim();
                this.model.password = TxtPassword.Text.Trim();
                this.model.server_url = TxtServer.Text.Trim();
                this.model.color = this.calendarColor;
                // Only a change to account, password or server marks the calendar for
                // synchronization; renaming or recolouring alone leaves state unchanged, and the
                // same flag is passed on to ModifyCalendar.
                if (changeSyncState)
                {
                    this.model.state = (int)E_CalendarState.E_SYNCHRONIZATION;
                }

                this.model.modify_timeEx = CMethod.GetDateTimeNow();

                CState.appData.appCalendarData.ModifyCalendar(this.model, changeSyncState);
                CState.windowControl.ShowCalendarManagementListPage();
            }
        }

        /// <summary>
        /// 检查服务器信息是否发生变化
        /// </summary>
        /// <returns>true=变化 false=没变化</returns>
        private bool IsChangeServerInfo()
        {
            // Each field is compared trimmed against the stored value. For example, a stored
            // server "a" with input " a " counts as unchanged, while a password of "p1" changed to
            // "p2" counts as changed.
            bool bChange = false;
            if (this.model.account != TxtAccount.Text.Trim()
                || this.model.password != TxtPassword.Text.Trim()
                || this.model.server_url != TxtServer.Text.Trim())
            {
                bChange = true;
            }

            return bChange;
        }

        /// <summary>
        /// 打开日历管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ReturnGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In create mode, returning goes back to the management view; in edit mode it goes
            // back to the list page, matching where each mode is opened from.
            if (this.model == null)
            {
                CState.windowControl.ShowCalendarManagementView();
            }
            else
            {
                CState.windowControl.ShowCalendarManagementListPage();
            }
        }

        /// <summary>
        /// 获取指引页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void borderClick(object sender, MouseButtonEventArgs e)
        {
            // Each of the five guide borders opens its help page through the shell's default
            // handler; a sender that matches none of them does nothing.
            if (sender == this.b1)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://help.example/guide/dingtalk-calendar-sync/") { UseShellExecute = true });
            }
            else if (sender == this.b2)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://help.example/guide/lark-calendar-sync/") { UseShellExecute = true });
            }
            else if (sender == this.b3)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://help.example/guide/wecom-calendar-sync/") { UseShellExecute = true });
            }
            else if (sender == this.b4)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://help.example/guide/qq-mail-calendar-sync/") { UseShellExecute = true });
            }
            else if (sender == this.b5)
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("https://help.example/guide/exmail-calendar-sync/") { UseShellExecute = true });
            }
        }

        /// <summary>
        /// Handles clicks on all six colour swatches: it resets every border, then highlights the
        /// clicked swatch and records its colour, so at most one swatch is marked at a time.
        /// </summary>
        private void CalendarColor_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the thickness is reset, not the brush; a swatch with thickness 0 shows no
            // border, so the previous white brush has no effect.
            this.BdColor1.BorderThickness = new Thickness(0);
            this.BdColor2.BorderThickness = new Thickness(0);
            this.BdColor3.BorderThickness = new Thickness(0);
            this.BdColor4.BorderThickness = new Thickness(0);
            this.BdColor5.BorderThickness = new Thickness(0);
            this.BdColor6.BorderThickness = new Thickness(0);
            // Cleared first, so if the sender is not one of the six swatches no colour is
            // selected, and saving fails with the colour message.
            this.calendarColor = string.Empty;
            if (sender == this.BdColor1)
            {
                this.BdColor1.BorderBrush = Brushes.White;
                this.BdColor1.BorderThickness = new Thickness(2);
                this.calendarColor = "#FF9900";
            }
            else if (sender == this.BdColor2)
            {
                this.BdColor2.BorderBrush = Brushes.White;
                this.BdColor2.BorderThickness = new Thickness(2);
                this.calendarColor = "#45D900";
            }
            else if (sender == this.BdColor3)
            {
                this.BdColor3.BorderBrush = Brushes.White;
                this.BdColor3.BorderThickness = new Thickness(2);
                this.calendarColor = "#00ADD4";
            }
            else if (sender == this.BdColor4)
            {
                this.BdColor4.BorderBrush = Brushes.White;
                this.BdColor4.BorderThickness = new Thickness(2);
                this.calendarColor = "#6808FF";
            }
            else if (sender == this.BdColor5)
            {
                this.BdColor5.BorderBrush = Brushes.White;
                this.BdColor5.BorderThickness = new Thickness(2);
                this.calendarColor = "#A000EA";
            }
            else if (sender == this.BdColor6)
            {
                this.BdColor6.BorderBrush = Brushes.White;
                this.BdColor6.BorderThickness = new Thickness(2);
                this.calendarColor = "#F80068";
            }
        }
    }
}
