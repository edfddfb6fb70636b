/*
 * Collects application-wide constants: numeric page identifiers, the product name and web
 * addresses, key names for the settings file, plan type and state codes, board names, and the
 * prefixes used by the sync service. Most members are static strings rather than consts, so they
 * are read at run time and can be reassigned. ExeName and ExeLnkName are looked up from resources
 * when the class is first initialized.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using LorroRix.Helper;
using LorroRix.Utils;
using LorroRix.Module;


namespace LorroRix
{
    public class CString
    {
        /// <summary>
        /// The page identifiers use each value from 0 to 13 exactly once, but not in declaration
        /// order (DesktopWeather is 13, RepeatTodo is 8). A new identifier needs a value not
        /// already taken, such as 14.
        /// </summary>
        public const int AppLogin = 0;
        public const int AppSetting = 1;
        public const int MemberBenefits = 2;
        public const int TagManagement = 3;
        public const int TodoBoard = 4;
        public const int EssaySetting = 5;
        public const int CalendarSetting = 6;
        public const int ProgrammeSetting = 7;

        public const int DesktopWeather = 13; 

        /// <summary>重复汇总看板</summary>
        public const int RepeatTodo = 8;

        public const int CalendarManagement = 9;
        public const int UseTutorial = 10;
        public const int AppNotice = 11;
        public const int CustomerService = 12;

        public CString()
        {
        }

        #region App常量定义

        public static string QuickName = "LorroRix";
        public static string Url = "www.memo-desk.example";

        public static string VersionUrl = "https://www.memo-desk.example/%e6%9b%b4%e6%96%b0%e8%ae%b0%e5%bd%95/";

        public static string UpgradeUrl = "https://d.memo-desk.example/windows_update/";

        /// <summary>
        /// This lookup runs in the static initializer, on the first use of any static member of
        /// CString.
        /// </summary>
        public static string ExeName = ResourceUtils.GetResource("ExeName");
        public static string iniSection = "Setting";
        public static string ExeLnkName = ResourceUtils.GetResource("ExeLnkName");

        //设置项常量
		public static string iniProxy = "Proxy";

        #region HotKey

        /// <summary>
        /// The ten hotkey key names differ only by their numeric suffix, from 1 to 10.
        /// </summary>
        public static string iniHotkey1 = "Hotkey1";
        public static string iniHotkey2 = "Hotkey2";
        public static string iniHotkey3 = "Hotkey3";
        public static string iniHotkey4 = "Hotkey4";
        public static string iniHotkey5 = "Hotkey5";
        public static string iniHotkey6 = "Hotkey6";
        public static string iniHotkey7 = "Hotkey7";
        public static string iniHotkey8 = "Hotkey8";
        public static string iniHotkey9 = "Hotkey9";
        public static string iniHotkey10 = "Hotkey10";

        #endregion

        public static string iniAutoDock = "AutoDock";
        public static string iniAutoRun = "AutoRun";
        public static string iniIgnoreUpgrade = "IgnoreUpgrade";

        public static string iniChangeImg = "ChangeImg";
        public static string iniLanguage = "Language";
        public static string iniSorption = "Sorption";
        /// <summary>
        /// Set to 1 once the user has closed the matching first-run mask.
        /// </summary>
        public static string iniMask1 = "Mask1";
        public static string iniMask2 = "Mask2";
        public static string iniMask3 = "Mask3";
        public static string iniMask4 = "Mask4";
        public static string iniMask5 = "Mask5";

        /// <summary>
        /// ModelPlan.plan_type (EnumUIPlanType); const because RepeatPlanSupport switches on them.
        /// </summary>
        public const int Plan_Type_RepeatDay = 1;
        public const int Plan_Type_RepeatWeek = 2;
        public const int Plan_Type_RepeatMonth = 3;
        public const int Plan_Type_RepeatYear = 4;
        public const int Plan_Type_Solar_Alarm = 5;//农历每年
        public const int Plan_State_1 = 1;
        public const int State_0 = 0;
        /// <summary>
        /// List_AllDay is the string "1", not an int, so it has to be compared with string values.
        /// </summary>
        public const string List_AllDay = "1";
        public const string yyyy_MM_dd = "yyyy-MM-dd";

        //用于控制输入液价格限制
        public static string iniLimit = "PriceLimit";
        public static string iniLimitStart = "PriceLimitStart";

        /// <summary>
        /// These four texts must stay equal to the keys of CState.FixBoard and the entries of
        /// CState.FixBoardName and CState.FixPluginBoardName.
        /// </summary>
        public static string countdown = "日期倒数清单";
        public static string calender = "日历视图看板";
        public static string schedule = "日程清单";
        public static string weather = "桌面天气看板";
        public static string iniWeatherExpand = "WeatherExpand";
        public static string iniCalendarExpand = "CalendarExpand";

        /// <summary>
        /// 数据同步服务采用的前缀标识,Tag标签,Board看板,Note便利贴
        /// </summary>
        public static string Tag_Prefix = "Tag";
        public static string Todo_Prefix = "Todo";
        public static string Todolist_Prefix = "Todolist";
        public static string Note_Prefix = "Note";
        public static string Notelist_Prefix = "Notelist";

        public static string Plan_Prefix = "Plan";
        public static string TA_Prefix = "TA";

        #endregion
    }
}
