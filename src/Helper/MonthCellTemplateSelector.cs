/*
 * Chooses a data template for each Syncfusion scheduler month cell and decorates the cell on the
 * way. It writes a lunar label into Name, a rest-day or work-day marker into Uid with the holiday
 * name as tooltip, and a weather icon brush into Tag with weather text into DateText. The holiday
 * kind picks the normal, holiday or work template family, and a weather entry for the cell's date
 * picks the weather variant of that family. The display switches come from the calendar board
 * setting; a null setting turns lunar, holiday and weather display on. MonitorHelper keeps popup
 * coordinates inside a monitor's working area, converting between device pixels and DPI-scaled
 * units.
 */
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Syncfusion.UI.Xaml.Scheduler;
using LorroRix.Common;
using LorroRix.Model;
using LorroRix.Utils;
using System;
using LorroRix.Module;

namespace LorroRix.Helper
{
    /// <summary>
    /// The six template properties default to null, so any one left unassigned makes SelectTemplate
    /// return null for its case.
    /// </summary>
    public class MonthCellTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Filled by the constructor; while it is null, every display check in this class treats
        /// its option as enabled.
        /// </summary>
        public ModelBoardSetting boardSetting;

        public MonthCellTemplateSelector()
        {
            // The lookup result may be null, which SelectTemplate and DisplayWeather both accept.
            boardSetting = CState.appData.appFixBoard.GetBoardSetting(CString.calender);
        }

        public DataTemplate MonthCellWithNormalTemplate { get; set; }

        public DataTemplate MonthCellWithWeatherNormalTemplate { get; set; }

        public DataTemplate MonthCellWithWorkTemplate { get; set; }

        public DataTemplate MonthCellWithWeatherWorkTemplate { get; set; }

        public DataTemplate MonthCellWithHolidayTemplate { get; set; }

        public DataTemplate MonthCellWithWeatherHolidayTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Only MonthCell containers are decorated; any other container, or null, falls through
            // to the plain normal template at the end.
            if (container is MonthCell monthCell)
            {
                // The colour has no visible effect because Opacity 0 makes the brush fully
                // transparent; a new brush is assigned on every selection.
                monthCell.Background = new SolidColorBrush() { Color = (System.Windows.Media.Color)ColorConverter.ConvertFromString("#FF1C1C1C"), Opacity = 0 };
                // Lunar labels and holiday markers are produced only when CState.sysLanguage is
                // true; otherwise only the weather check decides.
                if (CState.sysLanguage)
                {
                    if (boardSetting == null || boardSetting.DisplayLunar)
                    {
                        monthCell.Name = SolarToLunar(monthCell.DateTime.Date);
                    }
                    else
                    {
                        monthCell.Name = string.Empty;
                    }

                    if (boardSetting == null || boardSetting.DisplayHoliday)
                    {
                        // The branches below treat res -1 as an ordinary day, 0 as a holiday and
                        // any other value as an adjusted working day.
                        holidayResult isHoliday = new CMethod().IsHoliday(monthCell.DateTime.Date);
                        if (isHoliday.res == -1)
                        {
                            // Clearing both removes a marker or tooltip left on this cell by an
                            // earlier selection.
                            monthCell.Uid = string.Empty;
                            monthCell.ToolTip = null;
                            try
                            {
                                // If weather exists for this date, DisplayWeather has already set
                                // Tag and DateText on the cell before the weather variant is
                                // returned.
                                return DisplayWeather(monthCell) ? MonthCellWithWeatherNormalTemplate : MonthCellWithNormalTemplate;
                            }
                            catch
                            {
                                return MonthCellWithNormalTemplate;
                            }
                        }
                        else if (isHoliday.res == 0) // 节假日
                        {
                            // Uid gets a one-character rest-day marker and ToolTip the holiday
                            // name returned by IsHoliday.
                            monthCell.Uid = "休";
                            monthCell.ToolTip = isHoliday.name;
                            try
                            {
                                return DisplayWeather(monthCell) ? MonthCellWithWeatherHolidayTemplate : MonthCellWithHolidayTemplate;
                            }
                            catch
                            {
                                return MonthCellWithHolidayTemplate;
                            }
                        }
                        else // 调班
                        {
                            // Same as the holiday case, but with the work-day marker and the work
                            // template family.
                            monthCell.Uid = "班";
                            monthCell.ToolTip = isHoliday.name;
                            try
                            {
                                return DisplayWeather(monthCell) ? MonthCellWithWeatherWorkTemplate : MonthCellWithWorkTemplate;
                            }
                            catch
                            {
                                return MonthCellWithWorkTemplate;
                            }
                        }
                    }
                    else
                    {
                        // Holiday display is off, so no marker is shown and weather alone decides
                        // the template.
                        monthCell.Uid = string.Empty;
                        try
                        {
                            return DisplayWeather(monthCell) ? MonthCellWithWeatherNormalTemplate : MonthCellWithNormalTemplate;
                        }
                        catch
                        {
                            return MonthCellWithNormalTemplate;
                        }
                    }
                }
                else
                {
                    // Tag is reset before the weather check, and DisplayWeather may set it again
                    // to an icon brush.
                    monthCell.Tag = string.Empty;
                    monthCell.Uid = string.Empty;
                    try
                    {
                        return DisplayWeather(monthCell) ? MonthCellWithWeatherNormalTemplate : MonthCellWithNormalTemplate;
                    }
                    catch
                    {
                        return MonthCellWithNormalTemplate;
                    }
                }
            }
            return MonthCellWithNormalTemplate;
        }

        /// <summary>
        /// Returns true only when weather display is on (DisplayWeather equal to 1, or no setting)
        /// and the cached list holds an entry with the cell's year, month and day. The first such
        /// entry wins. As a side effect, it stores the icon brush in Tag and the tooltip text in
        /// DateText. A null or empty list, no matching date, or any exception gives false.
        /// </summary>
        private bool DisplayWeather(MonthCell monthCell)
        {
            try
            {
                if (boardSetting == null || boardSetting.DisplayWeather == 1)
                {
                    var can = CState.appData.appWeatherData.GetWeatherList();
                    if (can == null || can.Count == 0)
                        return false;

                    foreach (ModelWeather self in can)
                    {
                        // Comparing year, month and day ignores the time part of weather_date;
                        // entries that are null or have no date are skipped.
                        if (self != null && self.weather_date.HasValue && self.weather_date.Value.Year == monthCell.DateTime.Date.Year && self.weather_date.Value.Month == monthCell.DateTime.Date.Month && self.weather_date.Value.Day == monthCell.DateTime.Date.Day)
                        {
                            string weatherText = string.Empty;
                            // An unknown skycon yields a null brush and empty text, yet the method
                            // still returns true, so the weather template is chosen with no icon.
                            System.Windows.Media.Brush bru = GetWeatherIcon(self.skycon, out weatherText);
                            monthCell.Tag = bru;
                            // DateText receives the formatted weather tooltip, not a date.
                            monthCell.DateText = GetWeatherToolTip(weatherText, self);
                            return true;
                        }
                    }
                    return false;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Fills the CalendarWeatherTip resource format with the weather text as argument 0 and the
        /// day temperature as argument 1.
        /// </summary>
        private string GetWeatherToolTip(string weatherText, ModelWeather item)
        {
            return string.Format(ResourceUtils.GetResource("CalendarWeatherTip"), weatherText, item.dayTemperature);
        }

        /// <summary>
        /// Day and night codes share one icon and one text. Any unlisted code, including null,
        /// returns null and leaves weatherText empty.
        /// </summary>
        private System.Windows.Media.Brush GetWeatherIcon(string skycon, out string weatherText)
        {
            weatherText = string.Empty;
            switch (skycon)
            {
                case "CLEAR_DAY":
                case "CLEAR_NIGHT":
                    weatherText = ResourceUtils.GetResource("ClearDayText");
                    return Module.GlobalGdiResources.GetBrush("weather_sunny");
                case "PARTLY_CLOUDY_DAY":
                case "PARTLY_CLOUDY_NIGHT":
                    weatherText = ResourceUtils.GetResource("PartlyCloudyText");
                    return Module.GlobalGdiResources.GetBrush("weather_cloudy");
                case "CLOUDY":
                    weatherText = ResourceUtils.GetResource("CloudyText");
                    return Module.GlobalGdiResources.GetBrush("weather_yin");
                case "LIGHT_HAZE":
                    weatherText = ResourceUtils.GetResource("LightHazeText");
                    return Module.GlobalGdiResources.GetBrush("weather_lighthaze");
                case "MODERATE_HAZE":
                    weatherText = ResourceUtils.GetResource("ModerateHazeText");
                    return Module.GlobalGdiResources.GetBrush("weather_midhaze");
                case "HEAVY_HAZE":
                    weatherText = ResourceUtils.GetResource("HeavyHazeText");
                    return Module.GlobalGdiResources.GetBrush("weather_heavyhaze");
                case "LIGHT_RAIN":
                    weatherText = ResourceUtils.GetResource("LightRainText");
                    return Module.GlobalGdiResources.GetBrush("weather_lightrain");
                case "MODERATE_RAIN":
                    weatherText = ResourceUtils.GetResource("ModerateRainText");
                    return Module.GlobalGdiResources.GetBrush("weather_midrain");
                case "HEAVY_RAIN":
                    weatherText = ResourceUtils.GetResource("HeavyRainText");
                    return Module.GlobalGdiResources.GetBrush("weather_heavyrain");
                case "STORM_RAIN":
                    weatherText = ResourceUtils.GetResource("StormRainText");
                    return Module.GlobalGdiResources.GetBrush("weather_stormrain");
                case "FOG":
                    weatherText = ResourceUtils.GetResource("FogText");
                    return Module.GlobalGdiResources.GetBrush("weather_fog");
                case "LIGHT_SNOW":
                    weatherText = ResourceUtils.GetResource("LightSnowText");
                    return Module.GlobalGdiResources.GetBrush("weather_lightsnow");
                case "MODERATE_SNOW":
                    weatherText = ResourceUtils.GetResource("ModerateSnowText");
                    return Module.GlobalGdiResources.GetBrush("weather_midsnow");
                case "HEAVY_SNOW":
                    weatherText = ResourceUtils.GetResource("HeavySnowText");
                    return Module.GlobalGdiResources.GetBrush("weather_heavysnow");
                case "STORM_SNOW":
                    weatherText = ResourceUtils.GetResource("StormSnowText");
                    return Module.GlobalGdiResources.GetBrush("weather_stormsnow");
                case "DUST":
                    weatherText = ResourceUtils.GetResource("DustText");
                    return Module.GlobalGdiResources.GetBrush("weather_dust");
                case "SAND":
                    weatherText = ResourceUtils.GetResource("SandText");
                    return Module.GlobalGdiResources.GetBrush("weather_sand");
                case "WIND":
                    weatherText = ResourceUtils.GetResource("WindText");
                    return Module.GlobalGdiResources.GetBrush("weather_wind");
                default:
                    return null;
            }
        }

        private string SolarToLunar(DateTime dt)
        {
            var cal = new ChineseLunisolarCalendar();
            int year = cal.GetYear(dt);
            // GetLeapMonth returns 0 for a year without a leap month, and then no shift is
            // applied.
            int leap = cal.GetLeapMonth(year);
            int month = cal.GetMonth(dt);
            // The leap month and the months after it are shifted back by one to get the traditional
            // month number. For example, with leap = 5 the returned month 7 becomes 6, and the leap
            // month itself (month == leap) takes its base month's number 4.
            if (leap > 0 && month >= leap)
            {
                month--;
            }
            // The lunar day, 1 to 30, indexes the label table in GetChineseDateNumber.
            int day = cal.GetDayOfMonth(dt);
            return GetChineseDateNumber(month, day);
        }
        /// <summary>
        /// On day 1 of months 1, 11 and 12 this returns the month's name; every other day,
        /// including day 1 of other months, gets its day label. Example: month 12, day 1 gives the
        /// twelfth-month name, and month 6, day 15 gives the fifteenth-day label.
        /// </summary>
        private string GetChineseDateNumber(int month, int day)
        {
            if (day == 1)
            {
                switch (month)
                {
                    case 1:
                        return "正月";
                    case 12:
                        return "腊月";
                    case 11:
                        return "冬月";
                }
            }
            // Entry 0 is a placeholder, so the day number is used directly as the index; a day
            // outside 0 to 31 would throw IndexOutOfRangeException.
            return "零,初一,初二,初三,初四,初五,初六,初七,初八,初九,初十,十一,十二,十三,十四,十五,十六,十七,十八,十九,二十,廿一,廿二,廿三,廿四,廿五,廿六,廿七,廿八,廿九,三十,三十一"
                .Split(',')[day];
        }
    }

    /// <summary>
    /// 封装显示器相关工具方法，避免重复计算
    /// </summary>
    public static class MonitorHelper
    {
        /// <summary>
        /// 夹取屏幕坐标 考虑DPI缩放
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="popupWidth"></param>
        /// <param name="popupHeight"></param>
        public static void ClampToScreen(Window owner, ref double left, ref double top, double popupWidth, double popupHeight)
        {
            // The monitor is found from the owner's Win32 handle, which picks the screen holding
            // most of the window. A null owner, or any exception, leaves left and top unchanged.
            try
            {
                if (owner == null) return;
                var screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(owner).Handle);
                double dpiScale = GetDpiScale(owner);
                ClampToWorkArea(screen, dpiScale, ref left, ref top, popupWidth, popupHeight);
            }
            catch { }
        }
        /// <summary>
        /// 通过坐标进行调整 考虑DPI缩放
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="popupWidth"></param>
        /// <param name="popupHeight"></param>
        public static void ClampByPoint(ref double left, ref double top, double popupWidth, double popupHeight)
        {
            try
            {
                // Passing null takes the scale from the application's main window, or 1.0 if there
                // is none.
                double dpiScale = GetDpiScale(null);
                // WinForms screens are measured in device pixels, so the point is scaled up before
                // the lookup; for example, (800, 600) at scale 1.5 is looked up at (1200, 900).
                var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)(left * dpiScale), (int)(top * dpiScale)));
                ClampToWorkArea(screen, dpiScale, ref left, ref top, popupWidth, popupHeight);
            }
            catch { }
        }
        /// <summary>
        /// 根据DPI缩放逻辑坐标系夹取
        /// </summary>
        /// <param name="screen"></param>
        /// <param name="dpiScale"></param>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="popupWidth"></param>
        /// <param name="popupHeight"></param>
        private static void ClampToWorkArea(System.Windows.Forms.Screen screen, double dpiScale,
            ref double left, ref double top, double popupWidth, double popupHeight)
        {
            // Work-area bounds are divided by the scale to match the caller's units; for example,
            // a work area 1920 pixels wide at scale 1.5 ends at 1280. Both axes use the same
            // factor.
            double workLeft = screen.WorkingArea.Left / dpiScale;
            double workTop = screen.WorkingArea.Top / dpiScale;
            double workRight = screen.WorkingArea.Right / dpiScale;
            double workBottom = screen.WorkingArea.Bottom / dpiScale;

            if (popupWidth > 0)
            {
                // The far edge is checked before the near edge, so a popup wider than the work
                // area ends up aligned to the left edge. Example: workRight 1280, left 1200 and
                // width 200 give left 1080. A width of 0 or less skips horizontal clamping.
                if (left + popupWidth > workRight) left = workRight - popupWidth;
                if (left < workLeft) left = workLeft;
            }
            if (popupHeight > 0)
            {
                // Vertically, the same order aligns a popup taller than the work area to its top.
                if (top + popupHeight > workBottom) top = workBottom - popupHeight;
                if (top < workTop) top = workTop;
            }
        }

        /// <summary>
        /// 获取指定窗口所在屏幕的DPI缩放比例
        /// </summary>
        private static double GetDpiScale(Window window)
        {
            try
            {
                if (window != null)
                {
                    // A window with no presentation source yet falls through to the main window.
                    var source = System.Windows.PresentationSource.FromVisual(window);
                    if (source != null)
                    {
                        // M11 is the horizontal device scale, for example 1.5 at 144 DPI; callers
                        // use it for both axes.
                        var m = source.CompositionTarget.TransformToDevice;
                        return m.M11;
                    }
                }
                // 兜底：用应用主窗口
                var mainWin = System.Windows.Application.Current?.MainWindow;
                if (mainWin != null)
                {
                    var source = System.Windows.PresentationSource.FromVisual(mainWin);
                    if (source != null)
                    {
                        var m = source.CompositionTarget.TransformToDevice;
                        return m.M11;
                    }
                }
            }
            catch { }
            // Any failure, or the lack of a window, gives 1.0, meaning no scaling.
            return 1.0;
        }
    }
}
