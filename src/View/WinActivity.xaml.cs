/*
 * Shows a web page in an always-on-top, draggable window that hosts a WebView2 control keeping its
 * user data in a WebView folder under the document path. The constructor starts WebView2
 * initialization and then sets the page address. The close button, Closing and Closed each dispose
 * the control and clear the field.
 */
using Microsoft.Web.WebView2.Wpf;
using System;
using System.ComponentModel;
using System.Net.Cache;
using System.Windows;
using System.Windows.Input;
using LorroRix.Common;
using LorroRix.Module;
namespace LorroRix.View
{
    /// <summary>
    /// WinActivity.xaml 的交互逻辑
    /// </summary>
    public partial class WinActivity : Window
    {
        /// <summary>
        /// Page address given to the constructor; it is assigned to the browser's Source once, at
        /// construction.
        /// </summary>
        private string webUrl = "";
        public WinActivity(string url)
        {
            InitializeComponent();
            webUrl = url;
            GdClose.Background = GlobalGdiResources.GetBrush("NClose");
            // The part of InitializeAsync before its await runs synchronously, so the
            // CreationProperties are set before Source is assigned below.
            InitializeAsync();
            this.Topmost = true;
            this.webBrowser.Source =new Uri(webUrl);
        }

        private async void InitializeAsync()
        {
            try
            {
                string webViewPath = CMethod.GetDocumentPath()+ @"\WebView";
                var prop = new CoreWebView2CreationProperties
                {
                    UserDataFolder = webViewPath  // 自定义数据文件夹
                };
                webBrowser.CreationProperties = prop;
                // Errors from creating the WebView2 core are logged and swallowed, so a failed
                // initialization leaves the window open without content.
                await webBrowser.EnsureCoreWebView2Async();
            }
            catch (Exception ex)
            {
                WriteLog.Write("WebView Init", ex);
            }
        }
        private void SetNoCachePolicy()
        {
            // Sets the process-wide HttpWebRequest default policy so requests neither read from
            // nor store into the cache.
            System.Net.HttpWebRequest.DefaultCachePolicy = new HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left button is not pressed, and that exception is
                // ignored.
                DragMove();
            }
            catch (Exception ) { }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Clearing the field after disposing makes later close handlers skip disposal.
            if (this.webBrowser != null)
            {
                this.webBrowser.Dispose();
                this.webBrowser = null;
            }
        }

        public void Window_Closed(object sender, EventArgs e)
        {
            if (this.webBrowser != null)
            {
                webBrowser.Dispose();
                webBrowser = null;
            }
        }

        private void GdClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking here disposes the control, then Close raises Closing and Closed, which find
            // the field null and skip disposal.
            if (this.webBrowser != null)
            {
                webBrowser.Dispose();
                webBrowser = null;
            }
            this.Close();
        }
    }
}
