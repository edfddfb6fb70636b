// Unqualified KeyFlags (files with `using HotKey;`) is the flags enum of the HotKey class.
global using KeyFlags = LorroRix.HotKey.KeyFlags;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using LorroRix.Helper;
using LorroRix.Module;

// Declared so that `using HotKey;` resolves; the type lives in LorroRix so that HotKey.KeyFlags
// names one type in every file.
namespace HotKey
{
}

namespace LorroRix
{
    /// <summary>
    /// One system-wide hot key on the main window: RegisterHotKey registers it with user32 and
    /// raises OnHotKey when WM_HOTKEY arrives for its id. Several instances (ids 100 to 500) share
    /// one window hook, which passes each message to the instance registered for its id.
    /// </summary>
    public class HotKey
    {
        /// <summary>
        /// user32 MOD_* values.
        /// </summary>
        [Flags]
        public enum KeyFlags
        {
            None = 0,
            Alt = 1,
            Ctrl = 2,
            Shift = 4,
            Win = 8
        }

        public delegate void OnHotKeyEventHandler();
        public event OnHotKeyEventHandler OnHotKey;

        /// <summary>
        /// Registrations that failed: id and reason. The settings page shows an error while it
        /// has entries, then clears it.
        /// </summary>
        public Dictionary<int, string> dicError = new Dictionary<int, string>();

        private const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// Window of the last registration, so that an instance that registered nothing can still
        /// unregister an id.
        /// </summary>
        private static IntPtr hwnd = IntPtr.Zero;
        private static HwndSource hookedSource;
        private static readonly Dictionary<int, HotKey> registered = new Dictionary<int, HotKey>();

        /// <summary>
        /// Registers mods + key under id on the window. No key means no hot key: nothing is
        /// registered. Returns false and records the failure in dicError when user32 refuses.
        /// </summary>
        public bool RegisterHotKey(Window window, KeyFlags mods, System.Windows.Forms.Keys key, int id)
        {
            if (key == System.Windows.Forms.Keys.None)
            {
                return true;
            }
            try
            {
                IntPtr handle = new WindowInteropHelper(window).EnsureHandle();
                HwndSource source = HwndSource.FromHwnd(handle);
                if (source != null && source != hookedSource)
                {
                    if (hookedSource != null)
                    {
                        hookedSource.RemoveHook(WndProc);
                    }
                    source.AddHook(WndProc);
                    hookedSource = source;
                }
                hwnd = handle;
                if (!User32Helper.RegisterHotKey(handle, id, (uint)mods, (uint)key))
                {
                    dicError[id] = string.Format("RegisterHotKey {0}+{1} failed: {2}", mods, key, Marshal.GetLastWin32Error());
                    return false;
                }
                lock (registered)
                {
                    registered[id] = this;
                }
                return true;
            }
            catch (Exception ex)
            {
                dicError[id] = ex.Message;
                WriteLog.Write("HotKey.RegisterHotKey", ex);
                return false;
            }
        }

        /// <summary>
        /// Unregisters id on the window of the last registration (or the main window).
        /// </summary>
        public void UnHotKey(int id)
        {
            try
            {
                IntPtr handle = hwnd;
                if (handle == IntPtr.Zero && CState.windowControl.mainWindow != null)
                {
                    handle = new WindowInteropHelper(CState.windowControl.mainWindow).Handle;
                }
                lock (registered)
                {
                    registered.Remove(id);
                }
                if (handle != IntPtr.Zero)
                {
                    User32Helper.UnregisterHotKey(handle, id);
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("HotKey.UnHotKey", ex);
            }
        }

        private static IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY)
            {
                HotKey target;
                lock (registered)
                {
                    registered.TryGetValue(wParam.ToInt32(), out target);
                }
                if (target != null)
                {
                    handled = true;
                    target.OnHotKey?.Invoke();
                }
            }
            return IntPtr.Zero;
        }
    }
}
