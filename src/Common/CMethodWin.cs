/*
 * Provides WPF window utilities. It walks the visual tree up or down to find an element of a given
 * type, fetches a daily wallpaper image and applies it as the desktop background, and switches a
 * window between embedded-on-desktop, normal and always-on-top layering through Win32 calls. For
 * the wallpaper, SetBingBk asks GetImageFilePath for today's file, and only when that file is
 * absent does it ask GetBingBk for a URL, download it and apply it. SetFormStyle needs the
 * window's native handle, and it returns without doing anything when that handle does not exist
 * yet.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using LorroRix.Helper;
using LorroRix.Module;


namespace LorroRix.Common
{
    public  class CMethodWin
    {
        //获取他上一级窗口的上一级窗口需再传入DependencyObject
        public static T GetParent<U, T>(U tbUsing) where U : UIElement where T : UIElement
        {
            // The walk starts at tbUsing itself, so an argument that is already a T is returned as
            // is. U only constrains the argument type.
            for (DependencyObject obj = tbUsing; obj != null; obj = VisualTreeHelper.GetParent(obj))
            {
                T parent = obj as T;
                if (parent != null) return parent;
            }
            // Returns null when neither the element nor any ancestor is a T.
            return default(T);
        }


        public static childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            // Depth-first: each child is tested, then its whole subtree is searched before the
            // next sibling. A deeper match under an earlier child therefore wins over a direct
            // match in a later sibling.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            // Returns null when no descendant is a childItem.
            return default(childItem);
        }


        #region 必应壁纸
        public static void SetBingBk()
        {
            // All errors are swallowed, so a failed lookup, download or apply simply leaves the
            // wallpaper unchanged.
            try
            {
                string filepath = GetImageFilePath();
                // The file name is the local date, so once today's file exists no network call
                // happens again until the date changes.
                if (!File.Exists(filepath))
                {
                    string url = GetBingBk();
                    if (!string.IsNullOrWhiteSpace(url))
                    {
                        using (WebClientEx webClient = new WebClientEx(6000))
                        {
                            webClient.DownloadFile(url, filepath);
                        }

                        // Action 20 applies the downloaded file as the desktop wallpaper. It runs
                        // only right after a successful download.
                        User32Helper.SystemParametersInfo(20, 1, filepath, 1);
                    }
                }
            }
            catch (Exception)
            {
                        
            }
        }


        public static string GetImageFilePath()
        {
            // Creates the Image folder under the document path when it is missing, so HasBingBak
            // has this side effect too.
            string path = CMethod.GetDocumentPath();
            path += @"\Image";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Named yyyyMMdd.jpg from the local date, which gives one file per day.
            string filepath = Path.Combine(path, DateTime.Now.ToString("yyyyMMdd") + ".jpg");
            return filepath;
        }

        public static bool HasBingBak()
        {
            return File.Exists(GetImageFilePath());
        }

        /// <summary>
        /// Has no catch, so network and JSON errors reach the caller. SetBingBk catches them.
        /// </summary>
        public static string GetBingBk(bool bEn = true)
        {
            string url = string.Empty;
            using (WebClientEx webClient = new WebClientEx(6000))
            {
                webClient.Encoding = System.Text.Encoding.UTF8;
                string httpUrl = "https://raw.onmicrosoft.cn/Bing-Wallpaper-Action/main/data/zh-CN_update.json";
                dynamic json_data = JsonConvert.DeserializeObject(webClient.DownloadString(httpUrl));
                // Only the first entry of the images array is examined.
                string startDate = json_data["images"][0].startdate;
                // The first entry is used only when its start date equals today's local date.
                // Otherwise the archive query below supplies the image.
                if (startDate == DateTime.Now.ToString("yyyyMMdd"))
                {
                    string json_url = json_data["images"][0].url;
                    // The feed's url field is a path, so it is appended to the image host to make
                    // a full address.
                    url = "https://s.cn.bing.net" + json_url;
                }
                else
                {
                    httpUrl = "https://cn.bing.com/HPImageArchive.aspx?idx=0&n=1";
                    string result = webClient.DownloadString(string.Format("{0}", httpUrl, bEn?"&ensearch=1":""));
                    // The non-greedy capture stops at the first closing tag, and only the first
                    // match is used.
                    var regex = new Regex("<url>(?<MyUrl>.*?)</url>", RegexOptions.IgnoreCase);
                    var match = regex.Matches(result);
                    var imageName = match[0].Groups["MyUrl"].Value;
                    // When the captured text is empty, url stays empty and an empty string is
                    // returned.
                    if (!string.IsNullOrEmpty(imageName))
                    {
                        url = "https://s.cn.bing.net" + imageName;
                    }
                }
            }

            return url;
        }

        #endregion

        #region 窗体样式设置
        //-------------------窗体样式相关变量
        private const uint GW_HWNDLAST = 1;

        private const uint GW_HWNDNEXT = 2;

        private const uint GW_HWNDPREV = 3;
        //常量定义区：详细说明见E-MSDN
        // 描述：渐变产生窗口效果
        private const int WS_EX_LAYERED = 0x00080000;
        // 描述：创建一个子窗口 
        private const int WS_CHILD = 0x40000000;
        // 描述：创建一个弹出窗口，此风格不能与WS_CHILD风格同时使用
        private const int WS_POPUP = unchecked((int)(0x80000000L));
        //---------------窗体样式代码块
        public static void SetFormStyle(Window win, ETypeLayer sTypeLayter)
        {
            // The handle is zero until the window's native window has been created. Nothing is
            // changed in that case.
            IntPtr hwnd = new WindowInteropHelper(win).Handle;
            if (hwnd == IntPtr.Zero) return;

            try
            {
                // Every mode hides the window from the taskbar.
                win.ShowInTaskbar = false;

                switch (sTypeLayter)
                {
                    case ETypeLayer.embed:
                        // Setting Topmost to true and then false guarantees a real change to
                        // false, so WPF clears the topmost state even when the property already
                        // read false.
                        win.Topmost = true; win.Topmost = false;

                        IntPtr hWndWorkerW = User32Helper.GetDesktopPtr();
                        // GWL_HWNDPARENT sets the owner window. Owning the window by the desktop
                        // handle and then placing it at HWND_BOTTOM keeps it down in the desktop
                        // layer.
                        User32Helper.SetWindowLong(hwnd, GWLParameter.GWL_HWNDPARENT, hWndWorkerW.ToInt32());
                        User32Helper.SetWindowPos(hwnd, CStatus.HWND_BOTTOM, 0, 0, 0, 0,
                        0x653u);//恢复活动状态
                        User32Helper.SetWindowLong(hwnd, GWLParameter.GWL_STYLE, 0x16000000);
                        User32Helper.GetWindowLong(hwnd, CStatus.GWL_EXSTYLE);
                        break;
                    case ETypeLayer.normal:
                        win.Topmost = true; win.Topmost = false;
                        // Clearing the owner to 0 detaches a window that was earlier embedded on
                        // the desktop.
                        User32Helper.SetWindowLong(hwnd, GWLParameter.GWL_HWNDPARENT, 0);
                        User32Helper.SetWindowPos(hwnd, CStatus.HWND_NOTOPMOST, 0, 0, 0, 0,
                        0x653u);//恢复活动状态
                        break;
                    case ETypeLayer.topmost:
                        User32Helper.SetWindowLong(hwnd, GWLParameter.GWL_HWNDPARENT, 0);
                        User32Helper.SetWindowPos(hwnd, CStatus.HWND_NOTOPMOST, 0, 0, 0, 0,
                        0x653u);//恢复活动状态
                        // SetWindowPos just made the window non-topmost. Setting Topmost to false
                        // and then true forces WPF to reapply the topmost state rather than skip
                        // an unchanged value.
                        win.Topmost = false;
                        win.Topmost = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, so the window may be left with only some of the steps
                // applied.
                WriteLog.Write("Change WinMode", ex);
            }
        } 
        #endregion
    }
}
