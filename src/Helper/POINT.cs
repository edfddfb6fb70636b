using System.Runtime.InteropServices;

namespace LorroRix.Helper
{
    /// <summary>
    /// Screen point in physical pixels, as GetCursorPos fills it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;
    }
}
