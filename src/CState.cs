/*
 * Holds the application's process-wide state as static members: one shared instance each of the
 * window controller, data, sync, hotkey and auto-run services, plus version strings, session
 * flags, login objects, display defaults, weekday and month name tables, fixed board names and
 * hotkey lists. Nothing here runs by itself. Other code reads and writes these fields directly, so
 * a value set here is seen everywhere for the life of the process. The static initializers create
 * the service objects the first time CState is touched. userShare, fStart and CvtBmpToBsh only
 * forward to other members or classes.
 */
using HelperLib;
using HotKey;
using Lierda.WPFHelper;
using System;
using System.Collections.Generic;
using System.Windows; using System.Windows.Controls; using System.Windows.Data; using System.Windows.Documents; using System.Windows.Input; using System.Windows.Media; using System.Windows.Media.Imaging; using System.Windows.Navigation; using System.Windows.Shapes;
using System.Windows.Forms;
using LorroRix.Common;
using LorroRix.Helper;
using LorroRix.Login;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Operation;
using LorroRix.Async;


namespace LorroRix
{
    public class CState
    {
        #region Func

        /// <summary>
        /// Has no initializer, so it stays null until some other code assigns it.
        /// </summary>
        public static IniFileHelper ini;

        public static CWindow windowControl = new CWindow();
        public static AppDataInit appDataInit = new AppDataInit();
        /// <summary>
        /// readonly fixes only the reference: the AppData object's own contents can still change,
        /// but the field can never point at another instance.
        /// </summary>
        public static readonly AppData appData = new AppData();
        public static AsyncApp asyncApp = new AsyncApp();
        public static SyncServerData syncServerData = new SyncServerData();
        public static HotKeyTask hotKeyTask = new HotKeyTask();
        public static AutoRun autoRunTask = new AutoRun();

        //=====版本

        public const string versionValue = "26.07.12";
        /// <summary>
        /// version is a compile-time const built from versionValue. Changing versionValue changes
        /// version, versionAndType and versionAndType2 together.
        /// </summary>
        public const string internalVersion = "4.9.7";
        public const string version = "pc_" + CState.versionValue;

        /// <summary>
        /// An empty value means versionAndType has not been built yet.
        /// </summary>
        private static string _versionAndType = "";
        //Client_type=0:个人用户版;Client_type=1:企业版;Client_type=2:教育版
        public static string versionAndType
        {
            get
            {
                // The built string always starts with "pc_V", so it is never blank after the first
                // read. The client_type setting is therefore read once, and later changes to it
                // are not seen until restart. For example, a client_type of "2" yields "pc_V" +
                // versionValue + "_2".
                if (string.IsNullOrWhiteSpace(_versionAndType))
                {
                    _versionAndType = $"pc_V{versionValue}_" + Helper.ConfigHelper.GetAppConfig("client_type", System.Windows.Forms.Application.ExecutablePath);
                }

                return _versionAndType;
            }
        }

        //Client_type=0:个人用户版;Client_type=1:企业版;Client_type=2:教育版
        public static string versionAndType2
        {
            get
            {
                // Unlike versionAndType, this carries no client type and no "pc_" prefix, only "V"
                // followed by versionValue.
                return $"V{versionValue}";
            }
        }
        //=====缓冲区

        //支付宝缓存
        public static string payTradeNo
        {
            get;
            set;
        }
        //支付宝金额
        public static int payAmount
        {
            get;
            set;
        }

        //外观、颜色、字体相关定义
        //App外观
        public static bool sysArea = true;
        //App语言
        public static bool sysLanguage = true;
        //是否开机启动
        public static bool isStartUp = false;
        public static DateTime dateNullDefault = new DateTime(1970, 1, 1, 8, 0, 1);
        public static DateTime dateNull = new DateTime(2016, 11, 14);

        public static long UidNull = 0L;

        //网络是否状态
        public static bool isNetworkDisconnected { get; set; }

        //是否初始化中
        public static bool isInitStart { get; set; }

        //是否新建数据库
        public static bool isNewDb { get; set; }

        //是否正在等待同步登录初始化完成
        public static bool isWaitingForSyncInit { get; set; }

        //是否有未读公告
        public static bool hasUnReadNotice { get; set; }

        //设备定位
        public static string deviceLocation { get; set; }

        /// <summary>用于更新天气</summary>
        public static bool isUpdateWeather { get; set; }

        //是否有新版本
        public static bool hasNewVersion = false;

        //系统升级对象实体

        public static ModelUpgrade upgradeEntity = null;

       

        //配置文件变量

        public static List<string> contain_listDefault = new List<string>() { "1","2"};
        /// <summary>
        /// Both default lists are shared mutable objects, so any caller that adds to or removes
        /// from them changes the default for every later reader.
        /// </summary>
        public static List<string> contain_note_listDefault = new List<string>() { "1" };

        /// <summary>
        /// weekdaysZh, weekdaysZhSim, weekdaysEn and weekdayEnSim start at Sunday, matching
        /// DayOfWeek where Sunday is 0, so (int)date.DayOfWeek indexes them directly.
        /// </summary>
        public static string[] weekdaysZh = new string[] { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
        public static string[] weekdaysZhSim = new string[] { "周日", "周一", "周二", "周三", "周四", "周五", "周六" };
        /// <summary>
        /// weekdaysZhSimple, weekdaysCalendar and weekdaysEnCalendar start at Monday, so a
        /// DayOfWeek needs ((int)day + 6) % 7 first: Sunday 0 maps to 6, Monday 1 maps to 0.
        /// </summary>
        public static string[] weekdaysZhSimple = new string[] { "周一", "周二", "周三", "周四", "周五", "周六", "周日" };
        public static string[] weekdaysCalendar = new string[] { "一", "二", "三", "四", "五", "六", "日" };
        public static string[] weekdaysEn = new string[] { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };
        public static string[] weekdayEnSim = new string[] { "Sun", "Mon", "Tue", "Wed", "Thur", "Fri", "Sat" };
        public static string[] weekdaysEnCalendar = new string[] { "Mon", "Tue", "Wed", "Thur", "Fri", "Sat", "Sun" };
        /// <summary>
        /// Index with Month - 1: March (3) gives index 2, "Mar".
        /// </summary>
        public static string[] monthsEn = new string[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sept", "Oct", "Nov", "Dec" };

        //当前视图对象实体

        public static FrmViewModel frmViewModelEntity = new FrmViewModel();

        //登录相关

        public static LoginShare loginShare = new LoginShare();
        /// <summary>
        /// A separate instance from loginShare, so changes made through one are not visible through
        /// the other.
        /// </summary>
        public static LoginShare userShareForBinding = new LoginShare();
        // The older windows call the signed-in user userShare; it is the same object as loginShare.
        public static LoginShare userShare { get { return loginShare; } set { loginShare = value; } }

        //账号类型

        public static int un_member_tags = 3;  //非会员标签数
        public static int un_member_boards = 2;//非会员看板数
        public static int un_member_plans = 5;  //非会员计划数

        //app字体
        public static System.Windows.Media.FontFamily fontFamily = new System.Windows.Media.FontFamily("Microsoft YaHei UI");

        //多行便利贴字体大小
        public static double fontSize = 20;
        public static System.Windows.Media.Brush fontColor = System.Windows.Media.Brushes.Black;
        public static int fontMargin = 1;

        // Settings, texts and flags the older windows read.
        internal static CLanguage clan = new CLanguage();
        /// <summary>
        /// Both are internal, so only code in this assembly can reach these settings and texts.
        /// </summary>
        internal static LorroRix.Model.CFormSetting cSetting = new LorroRix.Model.CFormSetting();
        public static bool isTest = false;
        public static bool is_start_up = false;
        // The older windows' main window is MainWindow.
        public static MainWindow fStart { get { return windowControl.mainWindow; } }

        // The older code converts bitmaps through CState; same function as CMethod.CvtBmpToBsh.
        public static System.Windows.Media.Brush CvtBmpToBsh(System.Drawing.Bitmap bmp)
        {
            // Pure forwarder: the result and any exception come from CMethod.CvtBmpToBsh.
            return CMethod.CvtBmpToBsh(bmp);
        }

        #region 设置项值
		//所有标签
        public static string allTag = "allTag";
		//无标签
        public static string noTag = "noTag";
		
        /// <summary>
        /// FixBoardName and FixPluginBoardName together hold exactly the four keys of FixBoard. The
        /// same texts appear as CString.calender, weather, schedule and countdown, so renaming one
        /// means keeping all of them in step.
        /// </summary>
        public static string[] FixBoardName = new string[2] { "日历视图看板", "桌面天气看板" }; 
        public static string[] FixPluginBoardName = new string[2] { "日程清单", "日期倒数清单" };
        /// <summary>
        /// Every value starts as null, and a lookup by any other name throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<string, string> FixBoard = new Dictionary<string, string>
        {
            { "日历视图看板", null},
            { "桌面天气看板", null },
            { "日程清单", null },
            { "日期倒数清单", null }
        };

        /// <summary>
        /// The system hotkey lists hold HotKey.KeyFlags, and the user lists below hold
        /// System.Windows.Forms.Keys. Both come in sets with the same suffixes (Voice, none, New,
        /// Lock, Sync), and all of them start empty.
        /// </summary>
        public static List<KeyFlags> listKeySysVoice = new List<HotKey.KeyFlags>();
        public static List<KeyFlags> listKeySys = new List<HotKey.KeyFlags>();


        public static List<KeyFlags> listKeySysNew = new List<HotKey.KeyFlags>();
        
        public static List<KeyFlags> listKeySysLock = new List<HotKey.KeyFlags>();
        
        public static List<KeyFlags> listKeySysSync = new List<HotKey.KeyFlags>();

        public static List<Keys> listKeyUserVoice = new List<System.Windows.Forms.Keys>();
        public static List<Keys> listKeyUser = new System.Collections.Generic.List<System.Windows.Forms.Keys>();
        public static List<Keys> listKeyUserNew = new System.Collections.Generic.List<System.Windows.Forms.Keys>();
        public static List<Keys> listKeyUserLock = new System.Collections.Generic.List<System.Windows.Forms.Keys>();
         
        public static List<Keys> listKeyUserSync = new System.Collections.Generic.List<System.Windows.Forms.Keys>();

        #endregion

       

        #endregion
    }
}
