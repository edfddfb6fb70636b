using System;

namespace LorroRix.Helper
{
    /// <summary>
    /// Win32 values the window-mode code passes to SetWindowPos and GetWindowLong.
    /// </summary>
    public static class CStatus
    {
        public static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        public const int GWL_EXSTYLE = -20;
    }
}
