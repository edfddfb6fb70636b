// Stand-in for Syncfusion.Themes.Windows11Dark.WPF (the settings of the Windows 11 dark theme).

using System.Windows.Media;
using Syncfusion.SfSkinManager;

namespace Syncfusion.Themes.Windows11Dark.WPF
{
    public enum Windows11Palette
    {
        Default,
        AmberDark
    }

    public class Windows11DarkThemeSettings : IThemeSetting
    {
        public Brush PrimaryBackground { get; set; }

        public Windows11Palette Palette { get; set; }
    }
}
