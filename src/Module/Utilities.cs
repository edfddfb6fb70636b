/*
 * Windows virtual-key codes and hotkey modifier values grouped under a static utility class.
 */
using LorroRix.Helper;

namespace LorroRix.Module
{
    /// <summary>
    /// 全局工具模块
    /// </summary>
    public static class Utilities
    {
        //常用快捷键
        public enum VkKeys
        {
            //方向键 
            Left = 0x25,
            Up = 0x26,
            Right = 0x27,
            Down = 0x28,
            //快捷键 	
            D = 0x44,
        }
        
        
        public enum KeyModifiers
        {
            /// <summary>
            /// Powers of two matching the Win32 hotkey modifier flags, so they combine by OR, for
            /// example Control|Shift = 6.
            /// </summary>
            Alt = 1,
            Control = 2,
            Shift = 4,
            Win = 8
        }
    }
}
