/*
 * Wraps user32 calls for WPF windows, and each helper stands alone with no shared state.
 * GetDesktopPtr finds the window that holds the desktop icons: it first messages Progman, then
 * enumerates the top-level windows. HideWinTab and RemoveIcon follow the same pattern: read the
 * extended style, change some bits, then write it back. RemoveIcon also clears the icons and
 * forces a frame redraw. KeyCodeToStr turns a Windows Forms key into the text a hot key shows, and
 * blank means the key cannot be used.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace LorroRix.Helper
{
    /// <summary>
    /// user32 calls the windows make: embedding in the desktop, z-order, styles, the wallpaper,
    /// the cursor position, hot keys and the display names of keys.
    /// </summary>
    public static class User32Helper
    {
        /// <summary>
        /// The values are the user32 MOD_* bits and combine with |, so Control | Shift is 6.
        /// </summary>
        [Flags]
        public enum HotkeyModifiers : uint
        {
            Alt = 1,
            Control = 2,
            Shift = 4,
            Windows = 8
        }

        private const int WS_EX_DLGMODALFRAME = 0x0001;
        private const int WS_EX_TOOLWINDOW = 0x0080;
        private const int WS_EX_APPWINDOW = 0x40000;
        /// <summary>
        /// Combined, these flags keep the window's position, size and z-order, and only make
        /// Windows re-read the frame after a style change.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_FRAMECHANGED = 0x0020;
        private const int WM_SETICON = 0x0080;

        /// <summary>
        /// Returning false stops EnumWindows at the current window.
        /// </summary>
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindowEx(IntPtr parent, IntPtr childAfter, string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc proc, IntPtr lParam);

        /// <summary>
        /// Bounds the wait, so a hung Explorer blocks the caller for at most the given timeout in
        /// milliseconds.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam, uint flags, uint timeout, out IntPtr result);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int SystemParametersInfo(int uAction, int uParam, string lpvParam, int fuWinIni);

        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        /// <summary>
        /// SetLastError lets a caller read the failure code with Marshal.GetLastWin32Error right
        /// after a false return.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Casts the GWLParameter index to the int that user32 expects.
        /// </summary>
        public static int SetWindowLong(IntPtr hWnd, GWLParameter nIndex, int dwNewLong)
        {
            return SetWindowLong32(hWnd, (int)nIndex, dwNewLong);
        }

        public static int GetWindowLong(IntPtr hWnd, int nIndex)
        {
            return GetWindowLong32(hWnd, nIndex);
        }

        /// <summary>
        /// The desktop window that holds the icons (SHELLDLL_DefView): Progman, or the WorkerW
        /// Explorer moves it to once it has been asked (0x052C) to make the wallpaper layer.
        /// </summary>
        public static IntPtr GetDesktopPtr()
        {
            IntPtr progman = FindWindow("Progman", null);
            if (progman != IntPtr.Zero)
            {
                // Flags 0 and a 1000 ms timeout; the reply is ignored, since the following lookups
                // show the outcome.
                SendMessageTimeout(progman, 0x052C, IntPtr.Zero, IntPtr.Zero, 0, 1000, out IntPtr unused);
                // If the icon view is still a child of Progman, Progman itself is the host.
                if (FindWindowEx(progman, IntPtr.Zero, "SHELLDLL_DefView", null) != IntPtr.Zero)
                {
                    return progman;
                }
            }
            IntPtr host = IntPtr.Zero;
            // Walks the top-level windows and takes the first one with a SHELLDLL_DefView child;
            // the lambda writes host and returns false to stop the walk.
            EnumWindows((hWnd, lParam) =>
            {
                if (FindWindowEx(hWnd, IntPtr.Zero, "SHELLDLL_DefView", null) != IntPtr.Zero)
                {
                    host = hWnd;
                    return false;
                }
                return true;
            }, IntPtr.Zero);
            // Falls back to Progman when no host was found, which is IntPtr.Zero if Progman was
            // missing too.
            return host != IntPtr.Zero ? host : progman;
        }

        /// <summary>
        /// Makes the window a tool window, so Alt+Tab and the taskbar do not list it.
        /// </summary>
        public static void HideWinTab(Window w)
        {
            // EnsureHandle creates the HWND if needed, so this works before the window is shown.
            IntPtr hwnd = new WindowInteropHelper(w).EnsureHandle();
            int exStyle = GetWindowLong32(hwnd, (int)GWLParameter.GWL_EXSTYLE);
            // WS_EX_APPWINDOW must be cleared as well, because it keeps a window on the taskbar
            // even with the tool-window bit set.
            SetWindowLong32(hwnd, (int)GWLParameter.GWL_EXSTYLE, (exStyle | WS_EX_TOOLWINDOW) & ~WS_EX_APPWINDOW);
        }

        /// <summary>
        /// Removes the icon from the window's caption.
        /// </summary>
        public static void RemoveIcon(Window w)
        {
            IntPtr hwnd = new WindowInteropHelper(w).EnsureHandle();
            int exStyle = GetWindowLong32(hwnd, (int)GWLParameter.GWL_EXSTYLE);
            SetWindowLong32(hwnd, (int)GWLParameter.GWL_EXSTYLE, exStyle | WS_EX_DLGMODALFRAME);
            // wParam 1 clears the big icon and 0 the small one; both are sent so neither shows in
            // the caption.
            SendMessage(hwnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
            SendMessage(hwnd, WM_SETICON, IntPtr.Zero, IntPtr.Zero);
            // Style changes do not redraw the frame until SWP_FRAMECHANGED is sent.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
        }

        /// <summary>
        /// Display name of a key for a hot key ("A", "5", "F5", "Num 3", "PageUp", ";"). Blank for
        /// the keys a hot key cannot end in: none, modifiers, mouse buttons, locks and IME keys.
        /// </summary>
        public static string KeyCodeToStr(Keys k)
        {
            // These range checks rely on contiguous key values; for example, D5 minus D0 is 5,
            // giving "5", and NumPad3 gives "Num 3".
            if (k >= Keys.A && k <= Keys.Z)
            {
                return k.ToString();
            }
            if (k >= Keys.D0 && k <= Keys.D9)
            {
                return ((int)(k - Keys.D0)).ToString();
            }
            if (k >= Keys.NumPad0 && k <= Keys.NumPad9)
            {
                return "Num " + (int)(k - Keys.NumPad0);
            }
            // Keys.ToString yields the names "F1" through "F24" unchanged.
            if (k >= Keys.F1 && k <= Keys.F24)
            {
                return k.ToString();
            }
            // Only keys outside the ranges above reach the switch; OemPipe and OemBackslash both
            // show as a backslash.
            switch (k)
            {
                case Keys.Back: return "Backspace";
                case Keys.Tab: return "Tab";
                case Keys.Enter: return "Enter";
                case Keys.Escape: return "Esc";
                case Keys.Space: return "Space";
                case Keys.PageUp: return "PageUp";
                case Keys.PageDown: return "PageDown";
                case Keys.End: return "End";
                case Keys.Home: return "Home";
                case Keys.Left: return "Left";
                case Keys.Up: return "Up";
                case Keys.Right: return "Right";
                case Keys.Down: return "Down";
                case Keys.Insert: return "Insert";
                case Keys.Delete: return "Delete";
                case Keys.PrintScreen: return "PrintScreen";
                case Keys.Pause: return "Pause";
                case Keys.Multiply: return "Num *";
                case Keys.Add: return "Num +";
                case Keys.Subtract: return "Num -";
                case Keys.Decimal: return "Num .";
                case Keys.Divide: return "Num /";
                case Keys.OemSemicolon: return ";";
                case Keys.Oemplus: return "=";
                case Keys.Oemcomma: return ",";
                case Keys.OemMinus: return "-";
                case Keys.OemPeriod: return ".";
                case Keys.OemQuestion: return "/";
                case Keys.Oemtilde: return "`";
                case Keys.OemOpenBrackets: return "[";
                case Keys.OemPipe: return "\\";
                case Keys.OemCloseBrackets: return "]";
                case Keys.OemQuotes: return "'";
                case Keys.OemBackslash: return "\\";
                // This covers None, the modifiers, mouse buttons, the lock keys and any other key
                // not listed, and blank marks each of them as unusable.
                default: return string.Empty;
            }
        }
    }
}
