/*
 * Enum and struct layouts for the SetWindowCompositionAttribute call: an AccentPolicy sits in
 * memory, and WindowCompositionAttributeData points to it under attribute 19 with its size.
 */
using System;
using System.Runtime.InteropServices;

namespace LorroRix
{
    // Structures SetWindowCompositionAttribute takes (WindowExtension.EnableBlur).

    internal enum AccentState
    {
        ACCENT_DISABLED = 0,
        ACCENT_ENABLE_GRADIENT = 1,
        ACCENT_ENABLE_TRANSPARENTGRADIENT = 2,
        ACCENT_ENABLE_BLURBEHIND = 3,
        ACCENT_ENABLE_ACRYLICBLURBEHIND = 4,
        ACCENT_INVALID_STATE = 5
    }

    /// <summary>
    /// Sequential layout keeps field order and sizes matching the native struct, which is read
    /// through a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct AccentPolicy
    {
        public AccentState AccentState;
        public int AccentFlags;
        public int GradientColor;
        public int AnimationId;
    }

    internal enum WindowCompositionAttribute
    {
        WCA_ACCENT_POLICY = 19
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct WindowCompositionAttributeData
    {
        public WindowCompositionAttribute Attribute;
        /// <summary>
        /// Points to an AccentPolicy in unmanaged memory. SizeOfData must equal its marshaled size.
        /// </summary>
        public IntPtr Data;
        public int SizeOfData;
    }
}
