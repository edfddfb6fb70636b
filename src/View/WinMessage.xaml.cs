/*
 * Implements a general message dialog with a title, one or two message lines, optional left and
 * right buttons and an optional download panel. The ShowMessage overloads all hide the download
 * panel, and most of them delegate to SetMessage, which sets texts and shows each button only when
 * its text is non-empty. A button click raises the matching routed event while the window is still
 * open, then closes the window. When the window was opened with ShowDialog, the left button and
 * the close icon set DialogResult to false and the right button sets it to true. The window's
 * height follows the main grid's measured height once the window loads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroRix.Api;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.View
{
    /// <summary>
    /// WinMessage.xaml 的交互逻辑
    /// </summary>
    public partial class WinMessage : BaseWindow
    {
        // Create a custom routed event by first registering a RoutedEventID
        public static readonly RoutedEvent EventLeftClickEvent = EventManager.RegisterRoutedEvent("EventLeftClickEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        // Provide CLR accessors for the event
        public event RoutedEventHandler EventLeftClick
        {
            // Handlers attach through the routed-event system, so they run when
            // Button_PreviewMouseLeftButtonDown raises the event for the left button.
            add { AddHandler(EventLeftClickEvent, value); }
            remove { RemoveHandler(EventLeftClickEvent, value); }
        }


        // Create a custom routed event by first registering a RoutedEventID
        public static readonly RoutedEvent EventRightClickEvent = EventManager.RegisterRoutedEvent("EventRightClickEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(int));

        // Provide CLR accessors for the event
        public event RoutedEventHandler EventRightClick
        {
            // Raised for the right button before the window closes.
            add { AddHandler(EventRightClickEvent, value); }
            remove { RemoveHandler(EventRightClickEvent, value); }
        }


        public WinMessage()
        {
            InitializeComponent();

            GridClose.Background = GlobalGdiResources.GetBrush("NClose");

            // Resizing is switched off while the left button is held, so a press on the window
            // does not begin a resize.
            this.PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    ResizeMode = ResizeMode.NoResize;
                }
            };

            this.PreviewMouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                // On release, NoResize always switches back to CanResize. A window set to NoResize
                // elsewhere therefore becomes resizable after the first click.
                if (ResizeMode == ResizeMode.NoResize)
                    ResizeMode = ResizeMode.CanResize;
            };

        }

        // The older settings window hands the message to the constructor.
        public WinMessage(string message) : this()
        {
            // The message is applied after the parameterless constructor has built the controls,
            // because SetMessage writes into them.
            ShowMessage(message);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Forced topmost at load, after XAML settings are applied. The height is then taken
            // from the already measured content.
            Topmost = true;
            RefreshHeight();
        }

        public void RefreshHeight()
        {
            // DesiredSize holds the result of the last layout measure. Before the grid is measured
            // it is zero, so this call is only meaningful once layout has run, as it has at
            // Loaded.
            Height = GridMain.DesiredSize.Height;
        }

        
        public void ShowMessage(string message)
        {
            // Each overload hides the download panel. A caller that wants the panel must call
            // ShowDownloadLink(true) after ShowMessage.
            ShowDownloadLink(false);
            SetMessage(null, message, null, null);
        }

        public void ShowMessage(string tips, string message)
        {
            ShowDownloadLink(false);
            SetMessage(tips, message, null, null);
        }

        public void ShowMessage(string tips, string message, string rightText)
        {
            ShowDownloadLink(false);
            // For example, ShowMessage("t", "m", "OK") passes no left text, so only the right
            // button appears, labelled OK.
            SetMessage(tips, message, null, rightText);
        }

        public void ShowMessage(string tips, string message, string leftText, string rightText)
        {
            ShowDownloadLink(false);
            SetMessage(tips, message, leftText, rightText);
        }

        public void ShowMessage(string tips, string message1, string message2,string leftText, string rightText)
        {
            ShowDownloadLink(false);
            // Parameter order differs from SetMessage: message2 is passed last, and a non-empty
            // message2 moves message1 into the upper line.
            SetMessage(tips, message1, leftText, rightText, message2);
        }

        public void ShowMessage(string tips, string message, Dictionary<string, string> links, string leftText, string rightText)
        {
            ShowDownloadLink(false);
            // This overload bypasses SetMessage. It always shows both buttons, even when their
            // texts are null or empty, and always replaces the title.
            spForButton.Height = 56;

            TbTips.Text = tips;
            TbMsg.Text = message;
            // Links are appended only when the dictionary holds at least two entries; a single
            // entry adds nothing. Only keys equal to the localized clause or privacy text become
            // clickable, and any other key is skipped.
            if (links != null && links.Count > 1)
            {
                foreach (KeyValuePair<string, string> item in links)
                {
                    if (item.Key.Equals(ResourceUtils.GetResource("ClauseText")))
                    {
                        TextBlock text = new TextBlock();
                        text.Text = item.Key;
                        // Tag stores the link target that TbLinkClik opens. The TextBlock is
                        // appended as an inline after the message text.
                        text.Tag = item.Value;
                        text.Foreground = (Brush)ColorHelper.GetBrush("#FF9900");
                        text.Cursor = Cursors.Hand;
                        TbMsg.Inlines.Add(text);
                        text.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TbLinkClik);
                      
                    }
                    else if(item.Key.Equals(ResourceUtils.GetResource("PrivacyText")))
                    {
                        TextBlock text = new TextBlock();
                        text.Text = item.Key;
                        text.Tag = item.Value;
                        text.Foreground = (Brush)ColorHelper.GetBrush("#FF9900");
                        text.Cursor = Cursors.Hand;
                        TbMsg.Inlines.Add(text);
                        text.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(TbLinkClik);
                    }
                }
            }
            TbLeft.Text = leftText;
            TbRight.Text = rightText;

            BorderLeft.Visibility = Visibility.Visible;
            BorderRight.Visibility = Visibility.Visible;
        }

        private void TbLinkClik(object sender, EventArgs e)
        {
            // Opens the Tag of the clicked TextBlock through the shell.
            Process.Start(new ProcessStartInfo((sender as TextBlock).Tag as string)
            {
                UseShellExecute = true
            });
        }

        private void SetMessage(string tips, string message, string leftText = null, string rightText = null,string message2 = null)
        {
            ShowDownloadLink(false);

            // An empty or null title leaves the previous title text in place instead of clearing
            // it.
            if (!string.IsNullOrEmpty(tips))
            {
                TbTips.Text = tips;
            }
            // With message2 present, message fills the upper line TbMsg1 and message2 fills TbMsg.
            // Otherwise TbMsg1 is hidden and message goes to TbMsg.
            if (!string.IsNullOrEmpty(message2))
            {
                TbMsg1.Text = message;
                TbMsg1.Visibility = Visibility.Visible;
                TbMsg.Text = message2;
               
            }
            else
            {
                TbMsg1.Visibility = Visibility.Collapsed;
                TbMsg.Text = message;
            }

            // An empty label hides its button, and a visible button keeps the label set here.
            if (!string.IsNullOrEmpty(leftText))
            {
                BorderLeft.Visibility = Visibility.Visible;
                TbLeft.Text = leftText;
            }
            else
            {
                BorderLeft.Visibility = Visibility.Collapsed;
            }

            if (!string.IsNullOrEmpty(rightText))
            {
                BorderRight.Visibility = Visibility.Visible;
                TbRight.Text = rightText;
            }
            else
            {
                BorderRight.Visibility = Visibility.Collapsed;
            }
        }


        public void ShowDownloadLink(bool b)
        {
            // Showing the panel loads its background brushes and texts each time it is shown.
            // Hiding it only collapses the canvas.
            if (b)
            {
                canvasImg.Visibility = Visibility.Visible;
                gridDownLink.Background = GlobalGdiResources.GetBrush("DownApp");
                txtCodeDownApp.Text = ResourceUtils.GetResource("DownloadApp");


                // The second QR panel appears only when CState.sysArea is true.
                if (!CState.sysArea)
                {
                    MiniAppQrCode.Visibility = Visibility.Collapsed;

                }
                else
                {
                    MiniAppQrCode.Visibility = Visibility.Visible;
                    gridDownLink2.Background = GlobalGdiResources.GetBrush("NLittleApp");
                    txtCodeDownApp2.Text = ResourceUtils.GetResource("DownloadExperienceMiniApp");
                }
            }
            else
            {
                canvasImg.Visibility = Visibility.Collapsed;
            }
        }

        

        private void GridClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //查询窗口信息的字段
            var info = typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);
            //这个字段的get就是查询是否调用了showdialog
            if (info != null && (bool)info.GetValue(this))
            {
                // DialogResult may be set only on a window shown with ShowDialog; otherwise WPF
                // throws InvalidOperationException, which is why modality is checked first.
                DialogResult = false;
            }

            Close();
        }

        private void Button_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //查询窗口信息的字段
            var info = typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);
            //这个字段的get就是查询是否调用了showdialog
            bool ISModal = (info != null && (bool)info.GetValue(this));

            // The routed event is raised before DialogResult and Close, so handlers run while the
            // window is still open. The left button then reports false to a modal caller.
            if (sender == BorderLeft)
            {
                RoutedEventArgs routedEventArgs = new RoutedEventArgs(EventLeftClickEvent, this);
                RaiseEvent(routedEventArgs);
                if (ISModal)
                {
                    DialogResult = false;
                }
                Close();
            }
            else if (sender == BorderRight)
            {
                RoutedEventArgs routedEventArgs = new RoutedEventArgs(EventRightClickEvent, this);
                RaiseEvent(routedEventArgs);

                if (ISModal)
                {
                    // The right button reports true to a modal caller, so ShowDialog returns true.
                    DialogResult = true;
                }
                Close();
            }
        }
    }
}
