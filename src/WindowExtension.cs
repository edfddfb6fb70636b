/*
 * Turns on the blur-behind accent for a WPF window through user32's SetWindowCompositionAttribute.
 * EnableBlur copies an AccentPolicy into unmanaged memory, points a WindowCompositionAttributeData
 * at that buffer, and passes it with the window handle; the buffer is freed as soon as the call
 * returns.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace LorroRix
{
    //配置透明模糊显示
    public static class WindowExtension
    {
        [DllImport("user32.dll")]
        internal static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        /// <summary>
        /// 启用窗体模糊效果。
        /// </summary>    
        public static void EnableBlur(this Window @this)
        {
            var accent = new AccentPolicy();
            accent.AccentState = AccentState.ACCENT_ENABLE_BLURBEHIND;
            int accentStructSize = Marshal.SizeOf(accent);
            IntPtr accentPtr = Marshal.AllocHGlobal(accentStructSize);
            Marshal.StructureToPtr(accent, accentPtr, false);
            WindowCompositionAttributeData data = new WindowCompositionAttributeData();
            data.Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY;
            data.SizeOfData = accentStructSize;
            data.Data = accentPtr;
            // The handle is zero until the window's native window has been created, for example
            // before it is first shown.
            SetWindowCompositionAttribute(new WindowInteropHelper(@this).Handle, ref data);
            Marshal.FreeHGlobal(accentPtr);
        }
    }
}
