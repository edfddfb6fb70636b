// Stand-in for Syncfusion.Themes.Windows11Dark.WPF (the settings of the Windows 11 dark theme).

using System.Windows.Media;

namespace Syncfusion.Themes.Windows11Dark.WPF
{
    public enum Windows11Palette
    {
        AmberDark
    }

    public class Windows11DarkThemeSettings
    {
        public Brush PrimaryBackground { get; set; }

        public Windows11Palette Palette { get; set; }
    }
}
