/*
 * Gives a WPF window resize borders by answering the Windows non-client hit-test message. WndProc
 * reads the cursor's screen position and converts it to device-independent units. It then reports
 * which corner or edge of the given window the cursor is in, so the system runs its own resize
 * behaviour. The converted point lives in a static field that every call overwrites.
 */
using System;
using System.Windows;

namespace LorroRix.Helper
{
    class ResizeWinHelper
    {
        const int WM_NCHITTEST = 0x0084;
        static Point mousePoint;
        #region 宽度值
        //以下为鼠标形状的宽度
        const int ResizeBorderAGWidth = 12;
        const int ResizeBorderThickness = 4;
        //以上为鼠标形状的宽度

        #endregion
        public enum HitTest
        {
            /// <summary>
            /// Win32 hit-test codes; the returned value tells Windows which resize cursor and drag
            /// to use.
            /// </summary>
            HTERROR = -2,
            HTTRANSPARENT = -1,
            HTNOWHERE = 0,
            HTCLIENT = 1,
            HTCAPTION = 2,
            HTSYSMENU = 3,
            HTGROWBOX = 4,
            HTSIZE = HTGROWBOX,
            HTMENU = 5,
            HTHSCROLL = 6,
            HTVSCROLL = 7,
            HTMINBUTTON = 8,
            HTMAXBUTTON = 9,
            HTLEFT = 10,
            HTRIGHT = 11,
            HTTOP = 12,
            HTTOPLEFT = 13,
            HTTOPRIGHT = 14,
            HTBOTTOM = 15,
            HTBOTTOMLEFT = 16,
            HTBOTTOMRIGHT = 17,
            HTBORDER = 18,
            HTREDUCE = HTMINBUTTON,
            HTZOOM = HTMAXBUTTON,
            HTSIZEFIRST = HTLEFT,
            HTSIZELAST = HTBOTTOMRIGHT,
            HTOBJECT = 19,
            HTCLOSE = 20,
            HTHELP = 21
        }
        /// <summary>
        /// The return value is the message result; handled becomes true only when a corner or edge
        /// matches, so normal processing continues otherwise.
        /// </summary>
        public static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled, Window win)
        {
            switch (msg)
            {
                case WM_NCHITTEST:
                    // lParam packs screen X in its low word and Y in its high word; casting to
                    // short keeps negative coordinates from monitors left of or above the primary
                    // one.
                    mousePoint.X = (short)(lParam.ToInt32() & 0xffff);
                    mousePoint.Y = (short)((lParam.ToInt32() >> 16) & 0xffff);
                    // Convert from physical pixels to device-independent units to match the window bounds.
                    var source = PresentationSource.FromVisual(win);
                    // Without a presentation source the raw pixel values are compared unchanged.
                    if (source != null && source.CompositionTarget != null)
                        mousePoint = source.CompositionTarget.TransformFromDevice.Transform(mousePoint);
                    //resize左上角
                    if ((mousePoint.Y - win.Top) <= ResizeBorderAGWidth
                        && (mousePoint.X - win.Left) <= ResizeBorderAGWidth)
                    {
                        // Corners are tested before edges because a corner point also passes an
                        // edge test: with Left 100 and Top 50, cursor (104, 53) would otherwise
                        // match HTLEFT.
                        handled = true;
                        return (IntPtr)HitTest.HTTOPLEFT;
                    }
                    //resize左下角
                    if (win.ActualHeight + win.Top - mousePoint.Y <= ResizeBorderAGWidth
                        && mousePoint.X - win.Left <= ResizeBorderAGWidth)
                    {
                        handled = true;
                        return (IntPtr)HitTest.HTBOTTOMLEFT;
                    }
                    //resize右上角
                    if ((mousePoint.Y - win.Top) <= ResizeBorderAGWidth
                        && win.ActualWidth + win.Left - mousePoint.X <= ResizeBorderAGWidth)
                    {
                        handled = true;
                        // For example, Left 100, ActualWidth 400 and cursor X 490 give 400+100-490
                        // = 10, inside the 12-unit corner zone.
                        return (IntPtr)HitTest.HTTOPRIGHT;
                    }
                    //resize右下角
                    if (win.ActualWidth + win.Left - mousePoint.X <= ResizeBorderAGWidth
                        && win.ActualHeight + win.Top - mousePoint.Y <= ResizeBorderAGWidth)
                    {
                        handled = true;
                        return (IntPtr)HitTest.HTBOTTOMRIGHT;
                    }
                    //resize左边
                    if ((mousePoint.X - win.Left) <= ResizeBorderThickness)
                    {
                        // Edges use the narrower 4-unit band, so along a side only the outermost 4
                        // units start a resize.
                        handled = true;
                        return (IntPtr)HitTest.HTLEFT;
                    }
                    //resize右边
                    if (win.ActualWidth + win.Left - mousePoint.X <= ResizeBorderThickness)
                    {
                        handled = true;
                        return (IntPtr)HitTest.HTRIGHT;
                    }
                    //resize上边
                    if (mousePoint.Y - win.Top <= ResizeBorderThickness)
                    {
                        handled = true;
                        return (IntPtr)HitTest.HTTOP;
                    }
                    //resize下边
                    if (win.ActualHeight + win.Top - mousePoint.Y <= ResizeBorderThickness)
                    {
                        handled = true;
                        return (IntPtr)HitTest.HTBOTTOM;
                    }
                    // No band matched; returning zero with handled still false passes the message
                    // to default handling.
                    return IntPtr.Zero;
            }
            return IntPtr.Zero;
        }
    }
}
