/*
 * Static helpers for WPF windows: they keep a window's top-left inside a screen's work area,
 * change its taskbar and z-order layering through user32 calls, hit-test a rectangle, find an
 * ancestor in the visual tree, and fetch Bing's home-page image. SetBingBk combines the last three
 * methods: GetImageFilePath names a per-day file, GetBingBk scrapes the image address, and the
 * download runs only when today's file is absent. RefreshTaskBar, AutoFitScreen and SetBingBk
 * swallow every exception, so failures there are silent.
 */
using System.Windows.Forms;
using System;
using System.Windows;
using LorroRix.Helper;
using System.IO;

namespace LorroRix
{
    class CMethodWin
    {
        #region 刷新状态栏，防止可视而没有显示
        /// <summary>
        /// 刷新状态栏，防止可视而没有显示
        /// </summary>
        public static void RefreshTaskBar(Window w)
        {
            // Setting true before false makes the property really change even when it was already
            // false, so WPF applies it; the window always ends without a taskbar button.
            try
            {
                w.ShowInTaskbar = true;
                w.ShowInTaskbar = false;
            }
            catch (Exception)
            {
            }
        }
        #endregion


        #region 程序保证在屏内
        /// <summary>
        /// 程序保证在屏内
        /// </summary>
        public static void AutoFitScreen(Window win, bool bMoveLeftTop = false)
        {
            try
            {
                // Null, hidden or collapsed windows are left untouched, so calling this before
                // Show does nothing.
                if (win != null && win.Visibility == Visibility.Visible)
                {
                    // Collects a description of the window and of each screen; it is logged only
                    // when a coordinate gets corrected.
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    Screen sc = null;
                    sb.AppendFormat("窗体{0} 位置:{1}*{2} 宽高:{3}*{4}\r\n", win.GetType().Name.Replace("frm", ""), win.Left, win.Top, win.Width, win.Height);
                    foreach (Screen s in Screen.AllScreens)
                    {
                        bool bInScreen = false;
                        // Only the top-left corner is tested, edges inclusive; if several screens
                        // contain it, the last one enumerated wins, and if none does, sc stays
                        // null.
                        if (win.Left >= s.Bounds.Left)
                        {
                            if (win.Left <= s.Bounds.Left + s.Bounds.Width)
                            {
                                if (win.Top >= s.Bounds.Top)
                                {
                                    if (win.Top <= s.Bounds.Top + s.Bounds.Height)
                                    {
                                        sc = s;
                                        bInScreen = true;
                                    }
                                }
                            }
                        }
                        sb.AppendFormat("屏幕名称:{0} 坐标:{1}*{2} 宽高:{3}*{4} {5}", s.DeviceName, s.Bounds.Left, s.Bounds.Top, s.Bounds.Width, s.Bounds.Height, s.Primary ? "主屏幕" : "");
                        if (bInScreen)
                            sb.AppendFormat("  在当前屏幕 有效工作区:{0}*{1} 宽高:{2}*{3}\r\n", s.WorkingArea.X, s.WorkingArea.Y, s.WorkingArea.Width, s.WorkingArea.Height);
                        else
                            sb.Append("\r\n");
                    }
                    var sCurScreen = Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(win).Handle);
#pragma warning disable CA1416 // 验证平台兼容性
                    // Fallback used when the corner lies on no screen: the primary work area,
                    // already in device-independent units.
                    Rect workingArea = System.Windows.SystemParameters.WorkArea;
#pragma warning restore CA1416 // 验证平台兼容性
                    if (sc != null)
                    {
                        workingArea = new Rect() { X = sc.WorkingArea.X, Y = sc.WorkingArea.Y, Width = sc.WorkingArea.Width, Height = sc.WorkingArea.Height };
                        var source = PresentationSource.FromVisual(win);
                        // Screen reports device pixels, so they are scaled to WPF units: at 150%
                        // scaling a 2880-pixel-wide area becomes 1920 wide. Without a presentation
                        // source the values stay in pixels.
                        if (source != null && source.CompositionTarget != null)
                            workingArea.Transform(source.CompositionTarget.TransformFromDevice);
                    }
                    else
                    {
                        sb.AppendFormat("位置未查找到有效屏幕,默认主屏有效工作区:{1}*{2} 宽高:{3}*{4}\r\n", "", workingArea.X, workingArea.Y, workingArea.Width, workingArea.Height);
                    }
                    if (bMoveLeftTop)
                    {
                        // Forced placement puts the corner 5 units inside the work area, whatever
                        // the current position, and writes no log.
                        win.Left = workingArea.X + 5;
                        win.Top = workingArea.Y + 5;
                    }
                    else
                    {
                        bool bOut = false;
                        // A zero-sized range would count every position as outside, so an empty
                        // axis is skipped.
                        if (workingArea.Width > 0)
                        {
                            // Left must lie in [X, X+Width); otherwise the window is
                            // right-aligned. Example: X 0, Width 1920, an 800-wide window at Left
                            // 2500 moves to 1120.
                            if (!(win.Left >= workingArea.X && win.Left < (workingArea.X + workingArea.Width)))
                            {
                                bOut = true;
                                sb.AppendFormat("修改X前后:{1} {2}\r\n", "", win.Left, workingArea.X + workingArea.Width - win.Width);
                                win.Left = workingArea.X + workingArea.Width - win.Width;
                            }
                        }
                        if (workingArea.Height > 0)
                        {
                            // A Top outside [Y, Y+Height) snaps to the top edge: Top 1060 on an
                            // area with Y 0 and Height 1040 becomes 0.
                            if (!(win.Top >= workingArea.Y && win.Top < (workingArea.Y + workingArea.Height)))
                            {
                                bOut = true;
                                sb.AppendFormat("修改Y前后:{1} {2}\r\n", "", win.Top, workingArea.Y);
                                win.Top = workingArea.Y;
                            }
                        }
                        if (bOut) WriteLog.WriteOneDay("位置调整", sb.ToString(), 1);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 是否在矩形之中
        public static bool IsPointInRect(Rect r, double x, double y)
        {
            // All four edges count as inside: for a 100×50 rect at the origin, (100, 50) is true
            // and (100.1, 0) false.
            return x >= r.Left && x <= r.Left + r.Width && y >= r.Top && y <= r.Top + r.Height;
        }
        #endregion

        #region 查找指定的父控件
        /// <summary>
        /// 查找指定的父控件
        /// </summary>
        public static T GetParent<U, T>(U tbUsing) where U : UIElement where T : UIElement
        {
            // The walk starts at the element itself, so an element that is already a T is
            // returned; reaching the root without a match gives null.
            for (var p = tbUsing as DependencyObject; p != null; p = System.Windows.Media.VisualTreeHelper.GetParent(p))
            {
                var text = p as T;
                if (text != null) return text;
            }
            return null;
        }
        #endregion


        #region 设置窗体模式
        /// <summary>
        /// 设置窗体模式
        /// </summary>
        public static void SetFormStyle(Window win, ETypeLayer sTypeLayter)
        {
            // WindowInteropHelper yields a zero handle until the native window exists.
            var ptr = new System.Windows.Interop.WindowInteropHelper(win).Handle;

            IntPtr hWnd = User32Helper.GetDesktopPtr();

            // Every mode, unrecognised values included, removes the taskbar button.
            win.ShowInTaskbar = false;
            switch (sTypeLayter)
            {
                default:
                    break;
                case ETypeLayer.embed:
                    win.Topmost = false;
                    User32Helper.SetWindowLong(ptr, GWLParameter.GWL_HWNDPARENT, hWnd.ToInt32()); //父窗口不能任务栏全屏工具
                    // Sends the window to the bottom of the z-order, using the flag mask shared by
                    // all three branches.
                    User32Helper.SetWindowPos(ptr, CStatus.HWND_BOTTOM, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0010 | 0x0200 | 0x0400);
                    break;
                case ETypeLayer.normal:
                    win.Topmost = false;
                    // An owner of 0 undoes the desktop owner that the embed mode sets.
                    User32Helper.SetWindowLong(ptr, GWLParameter.GWL_HWNDPARENT, 0);
                    User32Helper.SetWindowPos(ptr, CStatus.HWND_NOTOPMOST, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0010 | 0x0200 | 0x0400);
                    break;
                case ETypeLayer.topmost:
                    User32Helper.SetWindowLong(ptr, GWLParameter.GWL_HWNDPARENT, 0);
                    User32Helper.SetWindowPos(ptr, CStatus.HWND_NOTOPMOST, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0010 | 0x0200 | 0x0400);
                    // Going false then true makes WPF reapply topmost even if the property was
                    // already true, after the Win32 call above cleared it.
                    win.Topmost = false;
                    win.Topmost = true;
                    break;
            }
        }
        #endregion

        #region 获取Bing上的图片
        public static string GetBingBk(bool bEn = true)
        {
            WebClientEx cWeb = new WebClientEx(6000);
            string sStart = "https://cn.bing.com";
            var str返回值 = cWeb.DownloadString($"{sStart}/?FORM=BEHPTB" + (bEn ? "&ensearch=1" : ""));
            string str全路径 = null;
            string str分割 = ".jpg\"";
            // Takes the first quoted address ending in .jpg. Trace for x="/a.jpg": the match is at
            // 5, i becomes 9 (the closing quote), the backward search from 4 finds the quote at 2,
            // and Substring(3, 6) gives /a.jpg, which then gets the host prefixed.
            int i = str返回值.IndexOf(str分割);
            if (i > 0)
            {
                i += str分割.Length - 1;
                int i头 = str返回值.LastIndexOf("\"", i - str分割.Length) + 1;
                // When there is no opening quote, LastIndexOf returns -1, i头 becomes 0, and null
                // is returned.
                if (i头 > 0)
                {
                    str全路径 = $"{sStart}" + str返回值.Substring(i头, i - i头);
                }
            }
            return str全路径;
        }

        /// <summary>
        /// 从下载Bing图片
        /// </summary>
        public static void SetBingBk()
        {
            try
            {
                string filePath = GetImageFilePath();
                // The file name carries today's date, so an existing file means today's image is
                // already saved and nothing is downloaded.
                if (!System.IO.File.Exists(filePath))
                {
                    string strPath = GetBingBk(false);
                    if (!string.IsNullOrWhiteSpace(strPath))
                    {
                        WebClientEx cWeb = new WebClientEx(6000);
                        cWeb.DownloadFile(strPath, filePath);
                        User32Helper.SystemParametersInfo(20, 1, filePath, 1);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region 获取Blog下的Image目录
        /// <summary>
        /// 获取Blog下的Image目录
        /// </summary>
        public static string GetImageFilePath()
        {
            // The Image folder under the document path is created on demand, so any call may write
            // to disk.
            string filePath = CMethod.GetDocumentPath() + "\\Image";
            if (!Directory.Exists(filePath))
            {
                Directory.CreateDirectory(filePath);
            }
            // The name is the local date as eight digits (year, month, day) plus .jpg, so every
            // call on one day returns the same path.
            return Path.Combine(filePath, DateTime.Now.ToString("yyyyMMdd") + ".jpg");
        }
        #endregion

    }
}
