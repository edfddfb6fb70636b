using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Input;
using Newtonsoft.Json;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.Common
{
    /// <summary>
    /// Shared helpers: the server-corrected clock, ids, JSON of tag lists, the data folder,
    /// tooltips, hot-key texts, brushes, system facts, and the weather and holiday lookups.
    /// The clock, id and JSON members touch no WPF type and no CState.
    /// </summary>
    public class CMethod
    {
        #region 时间

        /// <summary>
        /// Seconds the server clock is ahead of the local clock, from the last reply header.
        /// </summary>
        private static long diffTimeStamp = 0;

        /// <summary>
        /// Keeps the difference between the server time and the local time, in seconds.
        /// </summary>
        public static void AddDiffTimeStamp(long diff)
        {
            Interlocked.Exchange(ref diffTimeStamp, diff);
        }

        /// <summary>
        /// Local now, moved by the server-time difference so that times agree with the server.
        /// </summary>
        public static DateTime GetDateTimeNow()
        {
            return DateTime.Now.AddSeconds(Interlocked.Read(ref diffTimeStamp));
        }

        /// <summary>
        /// Unix time stamp in seconds; an unspecified kind counts as local time.
        /// </summary>
        public static long GetTimeStamp(DateTime dt)
        {
            if (dt.Kind == DateTimeKind.Unspecified)
            {
                dt = DateTime.SpecifyKind(dt, DateTimeKind.Local);
            }
            return new DateTimeOffset(dt).ToUnixTimeSeconds();
        }

        /// <summary>
        /// A new id: prefix, the time stamp and a new guid, for example "Todo1767225600" followed
        /// by 32 hex digits.
        /// </summary>
        public static string GetTimestampNewGuid(string prefix)
        {
            return string.Format("{0}{1}{2}", prefix, GetTimeStamp(GetDateTimeNow()), Guid.NewGuid().ToString("N"));
        }

        #endregion

        #region Json

        public static string SerializeJson(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        /// <summary>
        /// Reads a JSON array of strings; empty or invalid text gives an empty list.
        /// </summary>
        public static List<string> DeserializeJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new List<string>();
            }
            try
            {
                return JsonConvert.DeserializeObject<List<string>>(json) ?? new List<string>();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        #endregion

        #region 文件夹

        private static string DocumentFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "LorroRix");
        }

        /// <summary>
        /// The data folder (Documents\LorroRix), created when missing.
        /// </summary>
        public static string GetDocumentPath()
        {
            string path = DocumentFolder();
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Whether the data folder already exists; it is not created here.
        /// </summary>
        public static bool HasDocumentPath()
        {
            return Directory.Exists(DocumentFolder());
        }

        #endregion

        #region 网络

        /// <summary>
        /// Records the outcome of the last server call and, when it changes, updates the network
        /// icon of the boards and the calendar.
        /// </summary>
        public static void RefreshNetworkDisconnected(bool disconnected)
        {
            if (CState.isNetworkDisconnected == disconnected)
            {
                return;
            }
            CState.isNetworkDisconnected = disconnected;
            // Posted to the UI thread: the calls come from request threads, which must not wait
            // for the UI, and the board list belongs to the UI thread.
            System.Windows.Application app = System.Windows.Application.Current;
            if (app == null)
            {
                return;
            }
            app.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    CState.windowControl.UpdateNetworkStatus();
                }
                catch (Exception ex)
                {
                    WriteLog.Write("CMethod.RefreshNetworkDisconnected", ex);
                }
            }));
        }

        #endregion

        #region 提示

        /// <summary>
        /// Tooltip of a to-do: content, description, place, and the app it comes from when given.
        /// </summary>
        public static string GetTipByList(ModelList l, string appName = "")
        {
            List<string> lines = new List<string>();
            if (l == null)
            {
                return string.Empty;
            }
            lines.Add(l.content);
            if (!string.IsNullOrWhiteSpace(l.describe))
            {
                lines.Add(l.describe);
            }
            if (!string.IsNullOrWhiteSpace(l.position))
            {
                lines.Add(l.position);
            }
            if (!string.IsNullOrWhiteSpace(appName))
            {
                lines.Add(appName);
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Tooltip of a memo: title, content and the local time of the last change.
        /// </summary>
        public static string GetTipsByMemo(ModelMemo m)
        {
            List<string> lines = new List<string>();
            if (m == null)
            {
                return string.Empty;
            }
            if (!string.IsNullOrWhiteSpace(m.memo_name))
            {
                lines.Add(m.memo_name);
            }
            if (!string.IsNullOrWhiteSpace(m.content))
            {
                lines.Add(m.content);
            }
            if (m.modify_timeEx.HasValue && m.modify_timeEx.Value > CState.dateNull)
            {
                lines.Add(m.modify_timeEx.ConversionTimeZone().ToString("yyyy-MM-dd HH:mm"));
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Tooltip of a schedule row: its time span (unless all-day) and the to-do's tooltip.
        /// </summary>
        public static string GetTipBySchedule(ModelScheduleItem i)
        {
            if (i == null || i.modelList == null)
            {
                return string.Empty;
            }
            string tip = GetTipByList(i.modelList);
            if (!i.is_allday && !string.IsNullOrEmpty(i.StartTime))
            {
                tip = string.Format("{0}-{1}{2}{3}", i.StartTime, i.EndTime, Environment.NewLine, tip);
            }
            return tip;
        }

        #endregion

        #region 快捷键

        private static Dictionary<Key, KeyFlags> dicSysKey;

        /// <summary>
        /// Modifier keys, left and right, with the hot-key flag each one stands for.
        /// </summary>
        public static Dictionary<Key, KeyFlags> DicSysKey
        {
            get
            {
                if (dicSysKey == null)
                {
                    dicSysKey = new Dictionary<Key, KeyFlags>
                    {
                        { Key.LeftCtrl, KeyFlags.Ctrl },
                        { Key.RightCtrl, KeyFlags.Ctrl },
                        { Key.LeftShift, KeyFlags.Shift },
                        { Key.RightShift, KeyFlags.Shift },
                        { Key.LeftAlt, KeyFlags.Alt },
                        { Key.RightAlt, KeyFlags.Alt },
                        { Key.LWin, KeyFlags.Win },
                        { Key.RWin, KeyFlags.Win },
                    };
                }
                return dicSysKey;
            }
        }

        public static string GetHotKeyText(List<KeyFlags> listKeySys, List<Keys> listKeyUser)
        {
            return CState.hotKeyTask.GetHotKeyText(listKeySys, listKeyUser);
        }

        /// <summary>
        /// Whether the combination differs from the stored board hot key.
        /// </summary>
        public static bool JudgeHotKeyChange(List<KeyFlags> listKeySys, List<Keys> listKeyUser)
        {
            return CState.hotKeyTask.JudgeHotKeyChange(CState.listKeySys, CState.listKeyUser, listKeySys, listKeyUser);
        }

        #endregion

        #region 画刷与颜色

        /// <summary>
        /// Bitmap to a frozen ImageBrush; a null bitmap gives null.
        /// </summary>
        public static System.Windows.Media.Brush CvtBmpToBsh(System.Drawing.Bitmap b)
        {
            if (b == null)
            {
                return null;
            }
            using (MemoryStream ms = new MemoryStream())
            {
                b.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
                image.BeginInit();
                image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                image.Freeze();
                System.Windows.Media.ImageBrush brush = new System.Windows.Media.ImageBrush(image);
                brush.Freeze();
                return brush;
            }
        }

        /// <summary>
        /// Colour text as Color.ToString writes it ("#AARRGGBB"); text that is no colour gives black.
        /// </summary>
        public static System.Windows.Media.Color CvtStr2Color(string s)
        {
            try
            {
                return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(s);
            }
            catch (Exception)
            {
                return System.Windows.Media.Colors.Black;
            }
        }

        /// <summary>
        /// Watermark brush showing hint in grey at the left of an empty text or password box.
        /// </summary>
        public static System.Windows.Media.VisualBrush GetHintBrush(System.Windows.Controls.Control box, string hint)
        {
            System.Windows.Controls.TextBlock text = new System.Windows.Controls.TextBlock
            {
                Text = hint,
                FontSize = box.FontSize,
                FontFamily = box.FontFamily,
                Foreground = System.Windows.Media.Brushes.Gray,
                Margin = new System.Windows.Thickness(box.Padding.Left + 2, 0, 0, 0),
            };
            return new System.Windows.Media.VisualBrush(text)
            {
                Stretch = System.Windows.Media.Stretch.None,
                AlignmentX = System.Windows.Media.AlignmentX.Left,
                AlignmentY = System.Windows.Media.AlignmentY.Center,
                TileMode = System.Windows.Media.TileMode.None,
            };
        }

        #endregion

        #region 系统信息

        /// <summary>
        /// True before Windows 11 (build 22000).
        /// </summary>
        public static bool IsWindows10OrBelow()
        {
            Version v = Environment.OSVersion.Version;
            return v.Major < 10 || (v.Major == 10 && v.Build < 22000);
        }

        /// <summary>
        /// Processor id of the first CPU; empty when it cannot be read.
        /// </summary>
        public static string GetCpuID()
        {
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select ProcessorId from Win32_Processor"))
                {
                    foreach (ManagementBaseObject mo in searcher.Get())
                    {
                        object id = mo["ProcessorId"];
                        if (id != null)
                        {
                            return id.ToString().Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// URL-encodes s for a query string.
        /// </summary>
        public static string EncodeStr(string s)
        {
            return Uri.EscapeDataString(s ?? string.Empty);
        }

        /// <summary>
        /// MAC addresses of the network adapters that are up, as ipconfig shows them
        /// ("00-1A-2B-3C-4D-5E"); loopback and tunnels are left out.
        /// </summary>
        public static List<string> GetMacByIPConfig()
        {
            List<string> macs = new List<string>();
            try
            {
                foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (ni.OperationalStatus != OperationalStatus.Up
                        || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback
                        || ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel)
                    {
                        continue;
                    }
                    byte[] bytes = ni.GetPhysicalAddress().GetAddressBytes();
                    if (bytes.Length == 0)
                    {
                        continue;
                    }
                    macs.Add(string.Join("-", bytes.Select(x => x.ToString("X2"))));
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("CMethod.GetMacByIPConfig", ex);
            }
            return macs;
        }

        #endregion

        #region 天气与节假日

        /// <summary>
        /// Fetches the forecast (at most once a day) and today's weather, then redraws the weather
        /// board.
        /// </summary>
        public void RefreshWeather()
        {
            try
            {
                bool hadWeather = HasWeather();
                CState.appData.appWeatherData.RefreshWeatherList(CState.appData.weatherList);
                CState.appData.appWeatherData.RefreshNowWeather(CState.appData.weatherList);
                RedrawWeather(hadWeather);
            }
            catch (Exception ex)
            {
                WriteLog.Write("CMethod.RefreshWeather", ex);
            }
        }

        /// <summary>
        /// Like RefreshWeather, without the once-a-day limit on the forecast.
        /// </summary>
        public void RefreshWeatherEx()
        {
            try
            {
                bool hadWeather = HasWeather();
                CState.appData.appWeatherData.RefreshWeatherListEx(CState.appData.weatherList);
                CState.appData.appWeatherData.RefreshNowWeather(CState.appData.weatherList);
                RedrawWeather(hadWeather);
            }
            catch (Exception ex)
            {
                WriteLog.Write("CMethod.RefreshWeatherEx", ex);
            }
        }

        /// <summary>
        /// Empties the weather in memory and in the local table (members only see weather), then
        /// redraws the weather board.
        /// </summary>
        public void ClearWeatherAll()
        {
            try
            {
                bool hadWeather = HasWeather();
                CState.appData.appWeatherData.ClearWeatherList();
                RedrawWeather(hadWeather);
            }
            catch (Exception ex)
            {
                WriteLog.Write("CMethod.ClearWeatherAll", ex);
            }
        }

        private static bool HasWeather()
        {
            if (CState.appData.weatherList == null)
            {
                CState.appData.weatherList = new List<ModelWeather>();
            }
            return CState.appData.weatherList.Count > 0;
        }

        /// <summary>
        /// The board draws placeholders itself when it has no weather and asks for a refresh from
        /// there, so it is redrawn only when there was or is weather to show.
        /// </summary>
        private static void RedrawWeather(bool hadWeather)
        {
            var win = CState.windowControl.winWeather;
            if (win != null && (hadWeather || CState.appData.weatherList.Count > 0))
            {
                win.InitData();
            }
        }

        /// <summary>
        /// res -1: an ordinary day; otherwise is_holiday of the day's entry (0 a holiday, 1 a
        /// make-up workday), with its name.
        /// </summary>
        public holidayResult IsHoliday(DateTime d)
        {
            holidayResult result = new holidayResult() { res = -1, name = string.Empty };
            List<ModelHoliday> list = CState.appData.holidayList;
            if (list == null)
            {
                return result;
            }
            foreach (ModelHoliday item in list)
            {
                DateTime? dt = item.dateTime;
                if (dt.HasValue && dt.Value.Date == d.Date)
                {
                    result.res = item.is_holiday;
                    result.name = item.name;
                    break;
                }
            }
            return result;
        }

        #endregion
    }
}
