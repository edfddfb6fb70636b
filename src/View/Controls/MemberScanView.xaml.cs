/*
 * Hosts a web page from the given address in a browser overlay laid over BdBrowser, with a return
 * area that switches the window to member benefits. On unload it clears bindings, drops the
 * overlay reference and detaches its own handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using LorroRix.Base;
using LorroRix.Module;
using LorroRix.Common;

namespace LorroRix.View.Controls
{
    public partial class MemberScanView : BaseControl
    {
        private WebBrowserOverlay webBrowserOverlay;

        public MemberScanView(string payUrl = "")
        {
            InitializeComponent();
            ReturnGrid.Background = GlobalGdiResources.GetBrush("NClose_Setting");

            webBrowserOverlay = new WebBrowserOverlay(BdBrowser);
            var webBrowser = webBrowserOverlay.WebBrowser;
            webBrowser.Navigate(new Uri(payUrl));
            // Disabled after navigation starts, so the page still loads but the user cannot
            // interact with it.
            webBrowser.IsEnabled = false;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            BindingOperations.ClearAllBindings(this);
            // 显式清理资源
            ReleaseResources();
            // Detaching the handler keeps a later unload from running this cleanup again.
            this.Unloaded -= Window_Unloaded;
            GC.SuppressFinalize(this);
        }

        private void ReleaseResources()
        {
            ReturnGrid.Background = null;

            // 清空 WebBrowserOverlay 引用
            webBrowserOverlay = null;
        }

        private void ReturnGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CState.windowControl.ShowMemberBenefits();
            // Hides the overlay as well, since it is a separate layer on top of the control.
            webBrowserOverlay.Visibility = Visibility.Hidden;
        }
    }
}
