// Stand-in for Syncfusion.SfSkinManager.WPF (the skin manager that themes Syncfusion controls).
// It keeps the theme set on an element (inherited by its children) and the settings registered
// per theme name; no theme is rendered from them (the scheduler stand-in reads only the theme name).

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace Syncfusion.SfSkinManager
{
    public class Theme
    {
        public Theme(string themeName)
        {
            ThemeName = themeName;
        }

        public string ThemeName { get; }
    }

    public static class SfSkinManager
    {
        private static readonly Dictionary<string, object> themeSettings = new Dictionary<string, object>();

        private static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(Theme), typeof(SfSkinManager),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static Theme GetTheme(DependencyObject obj)
        {
            return (Theme)obj.GetValue(ThemeProperty);
        }

        public static void SetTheme(DependencyObject obj, Theme value)
        {
            obj.SetValue(ThemeProperty, value);
        }

        /// <summary>
        /// Keeps a theme's settings (colours, palette) under its name.
        /// </summary>
        public static void RegisterThemeSettings(string themeName, object themeSetting)
        {
            if (string.IsNullOrEmpty(themeName))
            {
                throw new ArgumentException("A theme name is required.", nameof(themeName));
            }
            themeSettings[themeName] = themeSetting;
        }
    }

    /// <summary>
    /// {SkinManagerExtension ThemeName=...} in XAML gives the Theme of that name.
    /// </summary>
    public class SkinManagerExtension : MarkupExtension
    {
        public string ThemeName { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new Theme(ThemeName);
        }
    }
}
