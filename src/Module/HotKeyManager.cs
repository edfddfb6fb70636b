using System;
using System.Windows.Interop;
using LorroRix.Common;
using LorroRix.Helper;

namespace LorroRix.Module
{
    public class HotKeyManager
    {
        private static IntPtr windowHandle;
        private static int hotKeyId;
        private static int hotKeyId2;
        public static void RegisterHotKey()
        {
            // 获取窗口句柄
            windowHandle = new WindowInteropHelper(CState.windowControl.mainWindow).Handle;

            // 注册热键
            hotKeyId = 111; // 热键的唯一标识符
            // The main window must already have a handle; WindowInteropHelper.Handle is zero
            // before the window's handle is created.
            User32Helper.RegisterHotKey(windowHandle, hotKeyId, (uint)User32Helper.HotkeyModifiers.Windows, (uint)System.Windows.Forms.Keys.D);
        }
        public static void UnregisterHotKey()
        {
            // Uses the handle and id stored by RegisterHotKey, so it only has an effect after that
            // call.
            User32Helper.UnregisterHotKey(windowHandle, hotKeyId);
        }
    }
}
