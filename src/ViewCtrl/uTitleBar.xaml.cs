/*
 * A title bar control that loads its logo, notice, exit and close images, and binds the title text
 * and exit tooltip to resource keys. InitNotice reads CState.appData.noticeList and uses
 * CState.sysLanguage to choose between contentCn and contentEn text for NoticeBar. When several
 * notices have text, it rotates through them on a timer. The exit button removes the tray icon,
 * clears the memory-mapped file and the GDI brushes, then ends the process. The close button only
 * raises the bubbling CloseEx routed event, so a containing element decides what closing means.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Utils;
using LorroRix.Module;
using System.Linq;
using System;

namespace LorroRix.ViewCtrl
{
    /// <summary>
    /// uTitleBar.xaml 的交互逻辑
    /// </summary>
    public partial class uTitleBar : UserControl
    {
        public uTitleBar()
        {
            InitializeComponent();
            logoGrid.Background = GlobalGdiResources.GetBrush("Nlogo");
            // Bound by resource key rather than read once, so the title follows any later
            // replacement of the "ExeName" resource.
            ResourceUtils.SetDynamicResourceKey(TbTitle, TextBlock.TextProperty, "ExeName");
            GdInfo.Background = GlobalGdiResources.GetBrush("notice");
            btnExit.Background = GlobalGdiResources.GetBrush("NExit");
            btnClose.Background = GlobalGdiResources.GetBrush("NClose_Setting");
            ResourceUtils.SetDynamicResourceKey(btnExit, ToolTipProperty, "TrayExitClientText");
        }

        /// <summary>
        /// Shows CState.appData.noticeList, which WinView fetches off the UI thread. Callers cannot
        /// await this. A null or empty list, or no notice with text in the current language, hides
        /// the icon and the bar. With two or more usable notices the method never
        /// returns.
        /// </summary>
        public async void InitNotice()
        {
            // The list reference is read once, so a list assigned to CState.appData.noticeList
            // later is not seen by a rotation that is already running.
            var ticket = CState.appData.noticeList;
            if (ticket != null)
            {
                if (ticket.Count == 0)
                {
                    GdInfo.Visibility = Visibility.Collapsed;
                    NoticeBar.Visibility = Visibility.Collapsed;
                }
                else if (ticket.Count == 1)
                {
                    var item = ticket.First();
                    // When CState.sysLanguage is true the contentCn text is used, with escaped
                    // newlines turned into real ones. The English branch below passes contentEn
                    // through unchanged.
                    if (CState.sysLanguage && !string.IsNullOrEmpty(item.contentCn))
                    {
                        NoticeBar.SetNoticeData(RepalceNewLine(item.contentCn), item.url);
                        GdInfo.Visibility = Visibility.Visible;
                        NoticeBar.Visibility = Visibility.Visible;
                    }
                    else if (!CState.sysLanguage && !string.IsNullOrEmpty(item.contentEn))
                    {
                        NoticeBar.SetNoticeData(item.contentEn, item.url);
                        GdInfo.Visibility = Visibility.Visible;
                        NoticeBar.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        GdInfo.Visibility = Visibility.Collapsed;
                        NoticeBar.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    // Only notices with non-empty text in the current language are kept. For
                    // example, three notices where just one has contentCn behave like a single
                    // notice: it is shown once with no rotation.
                    List<ModelNotice> newList = new List<ModelNotice>();
                    if (CState.sysLanguage)
                    {
                        foreach (var item in ticket)
                        {
                            if (!string.IsNullOrEmpty(item.contentCn))
                            {
                                newList.Add(item);
                            }
                        }

                        if (newList.Count == 0)
                        {
                            GdInfo.Visibility = Visibility.Collapsed;
                            NoticeBar.Visibility = Visibility.Collapsed;
                        }
                        else if (newList.Count == 1)
                        {
                            var item = newList.First();
                            NoticeBar.SetNoticeData(RepalceNewLine(item.contentCn), item.url);
                            GdInfo.Visibility = Visibility.Visible;
                            NoticeBar.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            GdInfo.Visibility = Visibility.Visible;
                            NoticeBar.Visibility = Visibility.Visible;

                            // Each notice is shown for its noticeTime in seconds, or 30 seconds
                            // when noticeTime is 0. For example, noticeTime 5 waits
                            // Task.Delay(5000) before the next one is shown.
                            for (int i = 0; i < newList.Count; i++)
                            {
                                if (i == newList.Count - 1)
                                {
                                    var item = newList[i];
                                    NoticeBar.SetNoticeData(RepalceNewLine(item.contentCn), item.url);
                                    await Task.Delay((item.noticeTime == 0 ? 30 : item.noticeTime) * 1000);
                                    // Setting i to -1 makes the loop's i++ restart at 0, so after
                                    // the last notice the rotation goes back to the first instead
                                    // of leaving the loop.
                                    i = -1;
                                }
                                else
                                {
                                    var item = newList[i];
                                    NoticeBar.SetNoticeData(RepalceNewLine(item.contentCn), item.url);
                                    await Task.Delay((item.noticeTime == 0 ? 30 : item.noticeTime) * 1000);
                                }

                            }
                        }
                    }
                    else
                    {
                        foreach (var item in ticket)
                        {
                            if (!string.IsNullOrEmpty(item.contentEn))
                            {
                                newList.Add(item);
                            }
                        }

                        if (newList.Count == 0)
                        {
                            GdInfo.Visibility = Visibility.Collapsed;
                            NoticeBar.Visibility = Visibility.Collapsed;
                        }
                        else if (newList.Count == 1)
                        {
                            var item = newList.First();
                            NoticeBar.SetNoticeData(item.contentEn, item.url);
                            GdInfo.Visibility = Visibility.Visible;
                            NoticeBar.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            GdInfo.Visibility = Visibility.Visible;
                            NoticeBar.Visibility = Visibility.Visible;

                            // Same rotation as the Chinese branch, including the 30-second default
                            // and the restart at index 0, but contentEn is shown without newline
                            // conversion.
                            for (int i = 0; i < newList.Count; i++)
                            {
                                if (i == newList.Count - 1)
                                {
                                    var item = newList[i];
                                    NoticeBar.SetNoticeData(item.contentEn, item.url);
                                    await Task.Delay((item.noticeTime == 0 ? 30 : item.noticeTime) * 1000);
                                    i = -1;
                                }
                                else
                                {
                                    var item = newList[i];
                                    NoticeBar.SetNoticeData(item.contentEn, item.url);
                                    await Task.Delay((item.noticeTime == 0 ? 30 : item.noticeTime) * 1000);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // A null list is treated like an empty one: both the notice icon and the bar are
                // hidden.
                GdInfo.Visibility = Visibility.Collapsed;
                NoticeBar.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Turns the literal text backslash-r-backslash-n, and then backslash-n, into real line
        /// breaks. The two-character-pair form is replaced first; replacing backslash-n first would
        /// leave a stray backslash-r in front of each break. For example, a, backslash, r,
        /// backslash, n, b becomes "a" + NewLine + "b".
        /// </summary>
        private string RepalceNewLine(string content)
        {
            return content.Replace("\\r\\n", System.Environment.NewLine).Replace("\\n", System.Environment.NewLine);
        }

        /// <summary>
        /// Handled on the tunnelling Preview event, so it runs before the button's own mouse
        /// handling. The tray icon, the memory-mapped file and the GDI brushes are all released
        /// first, because Environment.Exit(0) ends the process at once.
        /// </summary>
        private void btnExit_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CState.windowControl.mainWindow.CloseTray();
            MemoryWriter.ClearMemoryMappedFile();
            GlobalGdiResources.Cleanup();
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Closes nothing itself. It only raises CloseEx, which bubbles up to whichever ancestor
        /// subscribed.
        /// </summary>
        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs args = new RoutedEventArgs(CloseExEvent, this);
            base.RaiseEvent(args);
        }

        public event RoutedEventHandler CloseEx
        {
            add { AddHandler(CloseExEvent, value); }
            remove { RemoveHandler(CloseExEvent, value); }
        }

        /// <summary>
        /// The owner type is uTitleBar, so handlers can also be attached in XAML on ancestors as
        /// uTitleBar.CloseEx.
        /// </summary>
        public static readonly RoutedEvent CloseExEvent = EventManager.RegisterRoutedEvent("CloseExEvent",
            RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(uTitleBar));
    }
}
