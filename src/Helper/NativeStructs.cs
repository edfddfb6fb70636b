/*
 * Win32 GetWindowLong index constants and a window z-order position scale.
 */
namespace LorroRix.Helper
{
    public enum GWLParameter
    {
        GWL_EXSTYLE = -20,
        GWL_HINSTANCE = -6,
        GWL_HWNDPARENT = -8,
        GWL_ID = -12,
        GWL_STYLE = -16,
        GWL_USERDATA = -21,
        GWL_WNDPROC = -4,
    }
    enum ZPOSITION
    {
        /// <summary>
        /// Positions run from -2 (on desktop) to 2 (topmost), a lower value meaning further back.
        /// </summary>
        ZPOSITION_ONDESKTOP = -2,
        ZPOSITION_ONBOTTOM = -1,
        ZPOSITION_NORMAL = 0,
        ZPOSITION_ONTOP = 1,
        ZPOSITION_ONTOPMOST = 2,                                
    }
}
