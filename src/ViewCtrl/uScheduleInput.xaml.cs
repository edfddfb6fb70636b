/*
 * Quick-entry box for new to-dos. Clicking the recognition button sends the typed text to
 * ApiConversation.Conversation. When the reply carries recognised content, a WinMainItem window
 * opens with it and the CloseScheduleInput routed event is raised. Otherwise the text is saved as
 * an all-day list item for today, and the plugin and calendar views are refreshed. Resizing the
 * control to zero height clears and disables the text box, and any other size enables it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Api;
using LorroRix.Common;
using LorroRix.EventArg;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using LorroRix.View;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uScheduleInput.xaml 的交互逻辑
    /// </summary>
    public partial class uScheduleInput : UserControl
    {
        //定义事件
        public static readonly RoutedEvent CloseScheduleInputEvent = EventManager.RegisterRoutedEvent("CloseScheduleInput", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        //定义一个自定义事件
        public event RoutedEventHandler CloseScheduleInput
        {
            add { this.AddHandler(CloseScheduleInputEvent, value); }
            remove { this.RemoveHandler(CloseScheduleInputEvent, value); }
        }

        public uScheduleInput()
        {
            InitializeComponent();
            // Button images come from GlobalGdiResources and the tooltip is bound to a resource
            // key; the watermark is set here and again on every size change.
            this.BtnOcr.Background = GlobalGdiResources.GetBrush("recognition");
            this.BtnLoading.Background = GlobalGdiResources.GetBrush("loading");
            ResourceUtils.SetDynamicResourceKey(this.BtnOcr, ToolTipProperty, "AutomaticRecognitionTip");
            Panuon.WPF.UI.TextBoxHelper.SetWatermarkForeground(this.TxtContent, Brushes.White);
            Panuon.WPF.UI.TextBoxHelper.SetWatermark(this.TxtContent, ResourceUtils.GetResource("TodoContentWatermark"));
        }

        private void uScheduleInput_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Zero height is treated as the control being hidden: the typed text is discarded and
            // the box is disabled, while any other height keeps the text and enables the box. Both
            // branches restore the recognition button, move keyboard focus to dummyButton and
            // clear the logical focus in TxtContent's focus scope, so the text box is left
            // unfocused.
            if (e.NewSize.Height == 0)
            {
                Panuon.WPF.UI.TextBoxHelper.SetWatermark(this.TxtContent, ResourceUtils.GetResource("TodoContentWatermark"));
                this.TxtContent.Text = string.Empty;
                this.BtnOcr.Visibility = Visibility.Visible;
                this.BtnLoading.Visibility = Visibility.Collapsed;

                this.dummyButton.Focus();
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(TxtContent), null);
                this.TxtContent.IsEnabled = false;
            }
            else
            {
                Panuon.WPF.UI.TextBoxHelper.SetWatermark(this.TxtContent, ResourceUtils.GetResource("TodoContentWatermark"));
                this.BtnOcr.Visibility = Visibility.Visible;
                this.BtnLoading.Visibility = Visibility.Collapsed;

                this.dummyButton.Focus();
                FocusManager.SetFocusedElement(FocusManager.GetFocusScope(TxtContent), null);
                this.TxtContent.IsEnabled = true;
            }
        }

        public void ClearFocus()
        {
            Keyboard.ClearFocus();
        }

        private ApiV5 apiV5 = new ApiV5();
        private void BtnOcr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Empty or whitespace-only text does nothing and leaves the event unhandled.
            if (string.IsNullOrEmpty(this.TxtContent.Text.Trim()))
            {
                return;
            }

            this.BtnOcr.Visibility = Visibility.Collapsed;
            this.BtnLoading.Visibility = Visibility.Visible;

            //获取智能句子
            ModelConversation resultParse = apiV5.ApiConversation.Conversation(this.TxtContent.Text.Trim());
            // A null reply, ocr_result false or empty content all fall back to AddNewList; only
            // non-empty content opens the editing window.
            if (resultParse != null)
            {
                if (resultParse.ocr_result)
                {
                    if (string.IsNullOrEmpty(resultParse.content))
                    {
                        //启动失败，则启动一条clock
                        AddNewList();
                        this.TxtContent.Text = string.Empty;

                        this.BtnOcr.Visibility = Visibility.Visible;
                        this.BtnLoading.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        //启动，创建一条日程
                        WinMainItem item = new WinMainItem();
                        item.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        item.InitDefault();
                        item.InitDataByConversation(resultParse);
                        item.Show();
                        item.Activate();

                        this.TxtContent.Text = string.Empty;

                        //触发关闭事件
                        RoutedEventArgs args = new RoutedEventArgs(CloseScheduleInputEvent, this);
                        // Unlike the fallback paths, this path does not swap the buttons back; the
                        // size-change handler does that when the control is resized.
                        this.RaiseEvent(args);
                    }
                }
                else
                {
                    //启动失败，则启动一条clock
                    AddNewList();
                    this.TxtContent.Text = string.Empty;

                    this.BtnOcr.Visibility = Visibility.Visible;
                    this.BtnLoading.Visibility = Visibility.Collapsed;
                }

            }
            else
            {
                //启动失败，则启动一条clock
                AddNewList();
                this.TxtContent.Text = string.Empty;

                this.BtnOcr.Visibility = Visibility.Visible;
                this.BtnLoading.Visibility = Visibility.Collapsed;
            }

            // Handled is set on every path past the empty-text check, which stops the click from
            // bubbling further.
            e.Handled = true;
        }

        /// <summary>
        /// Builds an all-day item from the trimmed text that runs from 00:00 to 23:59 of the
        /// current date, with state 0 and equal create and modify times. Its id comes from a
        /// timestamp and the to-do prefix. After CreateList, the plugin list and the calendar
        /// filter are refreshed.
        /// </summary>
        private void AddNewList()
        {
            //创建新数据
            ModelList item = new ModelList();
            item.list_id = CMethod.GetTimestampNewGuid(CString.Todo_Prefix);//时间戳
            item.content = this.TxtContent.Text.Trim();
            item.list_all_day = "1";
            item.list_begin_time = CMethod.GetDateTimeNow().ToString("yyyy-MM-dd") + " 00:00";
            item.list_end_time = CMethod.GetDateTimeNow().ToString("yyyy-MM-dd") + " 23:59";
            item.create_timeEx = item.modify_timeEx = CMethod.GetDateTimeNow();
            item.state = 0;//默认未完成
            CState.appData.appListData.CreateList(item);

            //刷新plugin
            CState.windowControl.RefreshPluginListData();

            //刷新calendar
            CState.windowControl.UpdateWinCalenderFilter(false);
        }
    }
}
