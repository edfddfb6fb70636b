/*
 * Supplies interface text in Simplified Chinese or English by two separate routes. GetTxt reads a
 * key from the INI store in CState.ini, picking the section "language0" or "language1" from the
 * current thread's culture, and the public string fields act as those keys. GetLanFromEnum skips
 * the INI and returns one of two literals compiled into a switch over the nested EMulLanguage
 * enum, chosen by the same culture test. WriteIniNew asks GetLans how many languages the INI
 * declares and, when it finds none, writes the Set string resource to Set.ini in the document
 * folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Text;
using System.Threading;
using System.Management;
using System.Drawing;
using LorroRix.Common;

namespace LorroRix
{
    /// <summary>
    /// Holds no per-instance data beyond the key fields, and its methods work only through
    /// CState.ini and the thread culture, so separate instances give the same results as long as no
    /// field has been reassigned.
    /// </summary>
    class CLanguage
    {
        /// <summary>
        /// Each key field holds its own name as its value, so GetTxt(strLanguage) reads the INI key
        /// "strLanguage" from the active language section. The fields are public and not readonly,
        /// so a caller can point a key at a different INI entry for this one instance.
        /// </summary>
        public string strLanguage = "strLanguage";
        public string strSetting = "strSetting";
        public string strsync = "strsync";

        /// <summary>
        /// These position keys are numbered 0 to 2, while the matching enum members run strPos1 to
        /// strPos3; the fields feed GetTxt and the enum feeds GetLanFromEnum, and nothing in this
        /// class links one numbering to the other.
        /// </summary>
        public string strPos = "strPos";
        public string strPos0 = "strPos0";
        public string strPos1 = "strPos1";
        public string strPos2 = "strPos2";

        /// <summary>
        /// Skin keys follow the same 0 to 2 numbering as the position keys above, against strSkin1
        /// to strSkin3 in the enum.
        /// </summary>
        public string strSkin = "strSkin";
        public string strSkin0 = "strSkin0";
        public string strSkin1 = "strSkin1";
        public string strSkin2 = "strSkin2";

        /// <summary>
        /// Both autorun keys are resolved in whichever language section GetLanUsingIndex selects at
        /// the moment GetTxt is called.
        /// </summary>
        public string strAutoRun = "strAutoRun";
        public string strAutoRun1 = "strAutoRun1";

        /// <summary>
        /// Keys for the login and sign-up screens; their text comes from the INI through GetTxt, so
        /// wording for them lives in the language sections of the INI rather than in this class.
        /// </summary>
        public string strLoginSignUp = "strLoginSignUp";
        public string strLogin = "strLogin";
        public string strSignUp = "strSignUp";
        public string strEmailLogin = "strEmailLogin";
        public string strEmailSignUp = "strEmailSignUp";
        public string strEmailTip = "strEmailTip";
        public string strEnterNick = "strEnterNick";
        public string strEnterEmail = "strEnterEmail";
        public string strEnterPassword = "strEnterPassword";
        public string strEnterCheck = "strEnterCheck";
        public string strErrEmail = "strErrEmail";
        public string strErrPwdShort = "strErrPwdShort";
        public string strLoginWechat = "strLoginWechat";
        public string strLoginFacebook = "strLoginFacebook";
        public string strLoginGoogle = "strLoginGoogle";
        public string strMore = "strMore";
        public string strBack = "strBack";

        /// <summary>
        /// Read only by GetLans, which appends an index to it to reach the per-language sections;
        /// GetTxt and WriteLanUsing spell the same "language" text inline, so changing this field
        /// alone would make GetLans look in different sections from those two methods.
        /// </summary>
        private string section = "language";
        /// <summary>
        /// No setup is needed here because every method reads either CState.ini or the thread
        /// culture at call time.
        /// </summary>
        public CLanguage()
        {
        }
        /// <summary>
        /// Builds the section name by appending the culture index to "language": under a "zh-CN"
        /// thread culture the key is looked up in "language0", under "en-US" or any other culture
        /// in "language1". The index is recomputed on each call, so changing the thread culture
        /// changes the result of the next call without recreating this object.
        /// </summary>
        public string GetTxt(string key)
        {
            return CState.ini.IniReadValue("language"+ GetLanUsingIndex().ToString(), key);
        }

        /// <summary>
        /// Stores the given index as an integer under the key "lanUsing" in the plain "language"
        /// section, the same section that holds the "lanNum" count GetLans reads. The value is
        /// passed through unchecked, so any int, negatives included, is written.
        /// </summary>
        public void WriteLanUsing(int keyindex)
        {
            CState.ini.IniWriteInt("language", "lanUsing", keyindex);
        }

        /// <summary>
        /// Returns a map from each language's index, as decimal text, to the value of that
        /// language's "strLangLocal" key. With lanNum = 2 the result is {"0": value from section
        /// "language0", "1": value from section "language1"}, and those keys match the section
        /// suffixes GetTxt builds.
        /// </summary>
        public Dictionary<string, string> GetLans()
        {
            Dictionary<string, string> dicLans = new Dictionary<string, string>();
            // A missing "lanNum" reads as 0, and 0 or any negative count skips the loop and yields
            // an empty dictionary, which is the case WriteIniNew takes as an INI with no
            // languages.
            int intLanNum = CState.ini.IniReadInt(section, "lanNum", 0);
            for (int i = 0; i < intLanNum; i++)
            {
                // Keys come from distinct loop indexes, so Dictionary.Add cannot meet a duplicate
                // key here.
                dicLans.Add(i.ToString(), CState.ini.IniReadValue(section + i.ToString(), "strLangLocal"));
            }
            return dicLans;
        }
        /// <summary>
        /// Compares the current thread's culture name with "zh-CN" by exact, case-sensitive string
        /// equality: "zh-CN" gives 0, while "zh-TW", "zh-Hans" and "en-US" all give 1. Because
        /// CurrentCulture belongs to the thread, code on a thread with a different culture can get
        /// a different index from the UI thread.
        /// </summary>
        public int GetLanUsingIndex()
        {
            if (System.Threading.Thread.CurrentThread.CurrentCulture.Name == "zh-CN") { return 0; } return 1;
        }

        /// <summary>
        /// 写入新配置文件
        /// </summary>
        public void WriteIniNew()
        {
            // GetLans returns no entries when "lanNum" is missing or not positive, so the file is
            // written only when the INI declares no languages; an INI that already lists languages
            // is left as it is.
            if (GetLans().Count == 0)
            {
                // The target folder comes from CMethod.GetDocumentPath and the file name is fixed
                // as "Set.ini".
                string path = System.IO.Path.Combine(CMethod.GetDocumentPath(), "Set.ini");

                // WriteAllText creates the file or replaces any existing content, and
                // Encoding.Unicode writes UTF-16 little-endian with a byte order mark, so the Set
                // resource text lands as a complete new file in that encoding.
                System.IO.File.WriteAllText(path, LorroRix.Properties.Resources.Set, Encoding.Unicode);
            }
        }

        /// <summary>
        /// Returns compiled-in text for a member of EMulLanguage and never reads the INI, so these
        /// strings are available even before Set.ini exists. The Chinese literal is chosen only
        /// when GetLanUsingIndex returns 0, meaning a "zh-CN" thread culture; every other culture
        /// gets the English literal.
        /// </summary>
        public string GetLanFromEnum(EMulLanguage e)
        {
            // Starts empty so that a value with no matching case, such as an integer cast to
            // EMulLanguage outside the declared members, comes back as an empty string rather than
            // null.
            string str = "";
            // Evaluated once per call, so the whole switch in this call uses a single culture
            // decision.
            bool boolChineseSimple = (GetLanUsingIndex() == 0); //是否简体中文
            // Every declared EMulLanguage member has a case below; a new member added to the enum
            // returns an empty string until a case for it is added here.
            switch (e)
            {
                case EMulLanguage.ExistSoft:
                    str = boolChineseSimple ? "退出程序" : "Exit Program ";
                    break;
                case EMulLanguage.login:
                    str = boolChineseSimple ? "登录" : "Login";
                    break;
                case EMulLanguage.loginEx:
                    str = boolChineseSimple ? "未登录，登录后支持免费跨平台同步" : "Login";
                    break;
                case EMulLanguage.loginExit:
                    str = boolChineseSimple ? "退出登录" : "SignOut";
                    break;
                case EMulLanguage.Exit:
                    str = boolChineseSimple ? "退出" : "SignOut";
                    break;
                case EMulLanguage.autoRun:
                    str = boolChineseSimple ? "开机启动小黄条" : "Startup Auto Run";
                    break;
                case EMulLanguage.autoRunMission:
                    str = boolChineseSimple ? "开机启动" : "Startup Auto Run";
                    break;
                case EMulLanguage.autoRunMissionCancel:
                    str = boolChineseSimple ? "取消开机启动" : "Cancel Auto Run";
                    break;
                case EMulLanguage.Font:
                    str = boolChineseSimple ? "文字字体" : "Font";
                    break;
                case EMulLanguage.FontSize:
                    str = boolChineseSimple ? "文字大小" : "FontSize";
                    break;
                case EMulLanguage.FontMargin:
                    str = boolChineseSimple ? "文字间距" : "Margin";
                    break;
                case EMulLanguage.FontColor:
                    str = boolChineseSimple ? "文字颜色" : "Color";
                    break;
                case EMulLanguage.hotKeyErr:
                    str = boolChineseSimple ? "热键注册失败" : "Hotkey registration failed";
                    break;
                case EMulLanguage.hotKey:
                    str = boolChineseSimple ? "显示/隐藏所有看板" : "Show/hide all Board";
                    break;
                case EMulLanguage.tipRefresh:
                    str = boolChineseSimple ? "同步数据" : "Synchro data";
                    break;
                case EMulLanguage.tipAddTask:
                    str = boolChineseSimple ? "添加任务" : "Add task";
                    break;
                case EMulLanguage.tipAddAgenda:
                    str = boolChineseSimple ? "添加日程" : "Add agenda";
                    break;
                case EMulLanguage.tipFiltrate:
                    str = boolChineseSimple ? "筛选数据" : "Filter data";
                    break;
                case EMulLanguage.tipClose:
                    str = boolChineseSimple ? "关闭" : "Close";
                    break;
                case EMulLanguage.tiplogin:
                    str = boolChineseSimple ? "登录" : "Login";
                    break;
                case EMulLanguage.tipSetting:
                    str = boolChineseSimple ? "设置" : "Setting";
                    break;
                case EMulLanguage.tipExport:
                    str = boolChineseSimple ? "导出" : "Export";
                    break;
                case EMulLanguage.tipUrl:
                    str = boolChineseSimple ? "官方网站" : "Official website";
                    break;
                case EMulLanguage.ExistAndClearData:
                    str = boolChineseSimple ? "是否清除本地数据 ?" : "Exit and Clear Data?";
                    break;
                case EMulLanguage.tip:
                    str = boolChineseSimple ? "提示" : "Tip";
                    break;
                case EMulLanguage.noLoginTip:
                    str = boolChineseSimple ? "未登录" : "No Login";
                    break;
                case EMulLanguage.noLoginTipExpire:
                    str = boolChineseSimple ? "已过期" : "No Login";
                    break;
                case EMulLanguage.tipSorption:
                    str = boolChineseSimple ? "贴近屏幕边缘自动隐藏界面" : "Hidden UI in edge";
                    break;
                case EMulLanguage.tipLengthMaxErr:
                    str = boolChineseSimple ? "密码过长，不要超过16位" : "the password is too long";
                    break;
                case EMulLanguage.tipCopyUrl:
                    str = boolChineseSimple ? "复制下载链接" : "Copy Download Link";
                    break;
                case EMulLanguage.tipComment:
                    str = boolChineseSimple ? "吐槽" : "Make complaints/ Suggest";
                    break;
                case EMulLanguage.tipHelp:
                    str = boolChineseSimple ? "使用说明" : "Instructions for use";
                    break;
                case EMulLanguage.tipReset:
                    str = boolChineseSimple ? "重置看板位置" : "Reset kanban position";
                    break;
                case EMulLanguage.tipOfficial:
                    str = boolChineseSimple ? "官网" : "Official website";
                    break;
                // The Chinese lock text holds CR LF pairs, so it shows as three lines where the
                // control renders line breaks, while the English branch is a single word.
                case EMulLanguage.tipLock:
                    str = boolChineseSimple ? "当前状态：已锁定\r\n可新建待办\r\n无法编辑待办、调整界面位置、大小" : "Lock";
                    break;
                case EMulLanguage.tipUnLock:
                    str = boolChineseSimple ? "当前状态：未锁定" : "UnLock";
                    break;
                case EMulLanguage.tipEssayLock:
                    str = boolChineseSimple ? "当前状态：已锁定\r\n可新建随笔\r\n无法编辑随笔、调整界面位置、大小" : "Lock";
                    break;
                case EMulLanguage.tipAddEssay:
                    str = boolChineseSimple ? "新建随笔" : "Add New";
                    break;
                case EMulLanguage.tipFilterEssay:
                    str = boolChineseSimple ? "筛选随笔" : "Filter";
                    break;
                case EMulLanguage.tipLoginFailed:
                    str = boolChineseSimple ? "登录失败" : "Login Failed";
                    break;
                case EMulLanguage.tipProxy:
                    str = boolChineseSimple ? "设置IE代理" : "Set IE Proxy";
                    break;
                case EMulLanguage.tipProxyCancel:
                    str = boolChineseSimple ? "取消IE代理" : "Cancel IE Proxy";
                    break;
                case EMulLanguage.tipResetLocation:
                    str = boolChineseSimple ? "重置看板到屏幕左上角" : "Reset board to top left";
                    break;
                case EMulLanguage.tipUseTutorial:
                    str = boolChineseSimple ? "使用向导" : "Use tutorial";
                    break;

                // Title and body of the logout prompt are separate members, so showing both takes
                // two calls.
                case EMulLanguage.tipExitUserTitle:
                    str = boolChineseSimple ? "退出登录" : "Logout";
                    break;
                case EMulLanguage.tipExitUserContent:
                    str = boolChineseSimple ? "退出登录后，将无法看到当前账号的数据，登录后即可恢复。" : "After logging out, you will not be able to see the data of the current account, and you can restore it after logging in.";
                    break;

                case EMulLanguage.tipRecharge:
                    str = boolChineseSimple ? "充值" : "Recharge";
                    break;
                case EMulLanguage.tipRenewal:
                    str = boolChineseSimple ? "续费" : "Renewal";
                    break;
                case EMulLanguage.tipExpired:
                    str = boolChineseSimple ? "到期" : "Expired";
                    break;
                case EMulLanguage.tipBuySync:
                    str = boolChineseSimple ? "请购买跨平台数据同步服务" : "Please buy sync service";
                    break;
                // Both branches hold two paragraphs split by CR LF: the offer on the first line,
                // the sharing steps on the second.
                case EMulLanguage.tipActivityTitle:
                    str = boolChineseSimple ? "12元购买365天多端同步服务\r\n扫码后，将页面分享给好友，6个好友在微信或者QQ点开链接即可获取优惠，被邀请人无需下载App" : "12 yuan to purchase 365 days of multi-terminal synchronization service\r\nAfter scanning the code, share the page with friends, 6 friends can click on the link on WeChat or QQ to get the discount, the invitee does not need to download the App";
                    break;
                // The doubled backslash in each literal is a C# escape and produces a single
                // backslash between the two app names in the displayed text.
                case EMulLanguage.tipActivityDes:
                    str = boolChineseSimple ? "请使用登录小黄条的微信\\QQ扫码参加活动" : "Please use WeChat\\QQ to scan the QR code to participate in the activity";
                    break;
                case EMulLanguage.tipUsingWeixin:
                    str = boolChineseSimple ? "请使用微信扫码支付" : "Please use WeChat scan";
                    break;
                case EMulLanguage.tipPay:
                    str = boolChineseSimple ? "支付" : "";
                    break;
                case EMulLanguage.tipRefreshVipDays:
                    str = boolChineseSimple ? "刷新VIP日期" : "Refresh VIP date";
                    break;
                // The enum names for layer positions are numbered 1 to 3, one higher than the
                // strPos0 to strPos2 key fields at the top of the class.
                case EMulLanguage.strPos:
                    str = boolChineseSimple ? "图层位置" : "Position";
                    break;
                case EMulLanguage.strPos1:
                    str = boolChineseSimple ? "嵌入桌面" : "On Desktop";
                    break;
                case EMulLanguage.strPos2:
                    str = boolChineseSimple ? "普通" : "Normal";
                    break;
                case EMulLanguage.strPos3:
                    str = boolChineseSimple ? "置于顶层" : "On Top";
                    break;
                // Skins follow the same 1 to 3 numbering as the positions above.
                case EMulLanguage.strSkin:
                    str = boolChineseSimple ? "界面风格" : "Skins";
                    break;
                case EMulLanguage.strSkin1:
                    str = boolChineseSimple ? "极简" : "Minimalist";
                    break;
                case EMulLanguage.strSkin2:
                    str = boolChineseSimple ? "透明" : "Transparent";
                    break;
                case EMulLanguage.strSkin3:
                    str = boolChineseSimple ? "便签" : "Normal";
                    break;
                case EMulLanguage.txtLoginSignUp:
                    str = boolChineseSimple ? "登录/注册" : "Login/Sign Up";
                    break;
                case EMulLanguage.strSignUp:
                    str = boolChineseSimple ? "注册" : "Sign Up";
                    break;
                case EMulLanguage.strLogin:
                    str = boolChineseSimple ? "登录" : "Login";
                    break;
                case EMulLanguage.strErrEmail:
                    str = boolChineseSimple ? "请输入正确的Email地址" : "Please check your email";
                    break;
                case EMulLanguage.strErrPwdShort:
                    str = boolChineseSimple ? "密码过短" : "Password is too short";
                    break;
                case EMulLanguage.strEnterNick:
                    str = boolChineseSimple ? "请输入你的昵称" : "Please enter your nick";
                    break;
                case EMulLanguage.strEnterEmail:
                    str = boolChineseSimple ? "请输入你的邮箱" : "Please enter your email";
                    break;
                case EMulLanguage.strEnterPassword:
                    str = boolChineseSimple ? "请输入你的密码" : "Please enter your password";
                    break;
                case EMulLanguage.strEmailTip:
                    str = boolChineseSimple ? "请务必使用本人私人邮箱注册，非本人邮箱注册可能导致您泄漏隐私" : "Please be sure to use my own private mailbox registration,non-my e-mail registration mya lead you to leak privacy";
                    break;
                case EMulLanguage.strMore:
                    str = boolChineseSimple ? "更多" : "More";
                    break;
                case EMulLanguage.strEmailSignUp:
                    str = boolChineseSimple ? "Email注册" : "Email Sign Up";
                    break;
                case EMulLanguage.strEmailLogin:
                    str = boolChineseSimple ? "Email登录" : "Email Login";
                    break;
                case EMulLanguage.strLoginExpired:
                    str = boolChineseSimple ? "登录已失效，请重新登录" : "Login has expired, please log in again";
                    break;
                case EMulLanguage.strLoginWeixin:
                    str = boolChineseSimple ? "微信登录" : "Sign Up with Wechat";
                    break;
                case EMulLanguage.strLoginQQ:
                    str = boolChineseSimple ? "QQ登录" : "Sign Up with QQ";
                    break;
                case EMulLanguage.strLoginGoogle:
                    str = boolChineseSimple ? "谷歌登录" : "Sign Up with Google";
                    break;
                case EMulLanguage.strLoginFacebook:
                    str = boolChineseSimple ? "脸书登录" : "Sign Up with Facebook";
                    break;
                case EMulLanguage.strLoginApple:
                    str = boolChineseSimple ? "苹果登录" : "Sign Up with Apple";
                    break;
                case EMulLanguage.strLoginLenovo:
                    str = boolChineseSimple ? "联想登录" : "Sign Up with Lenovo";
                    break;
                case EMulLanguage.tipExportDesk:
                    str = boolChineseSimple ? "导出所有任务记录到桌面" : "Export all task records to desktop";
                    break;
                case EMulLanguage.tipBoard:
                    str = boolChineseSimple ? "设置看板过滤规则、图层、字体、字号、背景颜色" : "Set Board filtering rules, layer, font, font size and background color";
                    break;
                // Steps are separated by CR LF, and the Chinese and English versions carry the
                // same three steps in the same order.
                case EMulLanguage.tipHotKey:
                    str = boolChineseSimple ? "设置步骤：\r\n1、点击右侧输入框\r\n2、按下组合快捷键，例如Crtl + 1\r\n3、点击输入框，退格键可删除快捷键" : "Setting steps:\r\n1.Click the input box on the right\r\n2.Press the combination shortcut key, such as crtl + 1\r\n3.Click the input box and backspace to delete the shortcut key";
                    break;
                // Three numbered steps, each on its own line after a CR LF; the quote marks around
                // option names are ordinary characters inside the literal, not escapes.
                case EMulLanguage.tipAutoRun:
                    str = boolChineseSimple ? "设置步骤：\r\n1、在小黄条程序图标上弹出右键菜单\r\n2、选择“以管理员身份运行”\r\n3、在小黄条设置页面勾选“开机启动小黄条”" : "Setting steps:\r\n1. Pop up the right-click menu on the small yellow bar program icon\r\n2. Select run as Administrator\r\n3. Check 'Startup Auto Run' on the setting page";
                    break;
                // Two lines: where the wallpaper comes from, then the right-click hint for opening
                // its folder.
                case EMulLanguage.tipChangeImg:
                    str = boolChineseSimple ? "壁纸来源：微软Bing中国\r\n单击鼠标右键打开壁纸文件夹" : "Wallpaper source: Microsoft Bing\r\nClick the right mouse button to open the wallpaper folder";
                    break;
                case EMulLanguage.strNoneProductList:
                    str = boolChineseSimple ? "未查询到产品列表，请稍后再试！" : "No product list found, please try again later!";
                    break;
                case EMulLanguage.strCash:
                    str = boolChineseSimple ? "赚现金红包" : "Earn cash red envelopes";
                    break;
                case EMulLanguage.strTag:
                    str = boolChineseSimple ? "标签" : "Tag";
                    break;
                case EMulLanguage.strClassTag:
                    str = boolChineseSimple ? "分类标签" : "Tag";
                    break;
                case EMulLanguage.strSuggest:
                    str = boolChineseSimple ? "建议标签，点击建议标签可添加到个人标签" : "Suggestion tag, click the suggestion tag to add to the personal tag";
                    break;

                case EMulLanguage.strBoard:
                    str = boolChineseSimple ? "待办看板" : "Todo Board";
                    break;
                case EMulLanguage.strPlan:
                    str = boolChineseSimple ? "计划" : "Plan";
                    break;
                case EMulLanguage.strRepeat:
                    str = boolChineseSimple ? "重复待办" : "Repeat Todo";
                    break;
                case EMulLanguage.strSetting:
                    str = boolChineseSimple ? "其它设置" : "Other setting";
                    break;
                case EMulLanguage.strBoardSet:
                    str = boolChineseSimple ? "看板设置" : "Board setting";
                    break;
                case EMulLanguage.strPlanSet:
                    str = boolChineseSimple ? "计划" : "Plan";
                    break;
                case EMulLanguage.strCodeDownApp:
                    str = boolChineseSimple ? "扫码下载App" : "Scan code to download app";
                    break;
                case EMulLanguage.strChangeImg:
                    str = boolChineseSimple ? "每天自动更新壁纸" : "Auto update wallpaper every day";
                    break;
                case EMulLanguage.strSubscribe:
                    str = boolChineseSimple ? "订阅" : "Subscribe";
                    break;
                case EMulLanguage.strViewAllTodo:
                    str = boolChineseSimple ? "显示所有未完成的任务" : "Show all Todo tasks";
                    break;
                case EMulLanguage.strTagDes:
                    str = boolChineseSimple ? "在看板上显示如下的标签内容：" : "Display the following tag on the board:";
                    break;
                case EMulLanguage.strBkgOpacityTitle:
                    str = boolChineseSimple ? "背景透明度" : "Bkg transparency";
                    break;
                case EMulLanguage.strBkgColor:
                    str = boolChineseSimple ? "背景颜色" : "Bkg color";
                    break;
                case EMulLanguage.strBoardHide:
                    str = boolChineseSimple ? "看板不显示在桌面上" : "Board is not displayed on the desktop";
                    break;
                case EMulLanguage.strChooseTag:
                    str = boolChineseSimple ? "请为重复待办 选择标签" : "Please select a tag for the duplicate Todo list";
                    break;
                case EMulLanguage.strSuggestTag:
                    str = boolChineseSimple ? "建议标签，点击建议标签可添加到个人标签" : "Suggestion tag, click the suggestion tag to add to the personal tag";
                    break;
                case EMulLanguage.strCycle:
                    str = boolChineseSimple ? "重复周期" : "Repetition period";
                    break;

                // Each repeat period has a long form and a short form; the short forms are one
                // character in both languages, for example strWeekShort gives "周" or "W".
                case EMulLanguage.strDay:
                    str = boolChineseSimple ? "每天" : "Day";
                    break;
                case EMulLanguage.strWeek:
                    str = boolChineseSimple ? "每周" : "Week";
                    break;
                case EMulLanguage.strMonth:
                    str = boolChineseSimple ? "每月" : "Month";
                    break;
                case EMulLanguage.strYear:
                    str = boolChineseSimple ? "每年" : "Year";
                    break;
                case EMulLanguage.strDayShort:
                    str = boolChineseSimple ? "天" : "D";
                    break;
                case EMulLanguage.strWeekShort:
                    str = boolChineseSimple ? "周" : "W";
                    break;
                case EMulLanguage.strMonthShort:
                    str = boolChineseSimple ? "月" : "M";
                    break;
                case EMulLanguage.strYearShort:
                    str = boolChineseSimple ? "年" : "Y";
                    break;

                // These plan-source labels pair with the four periods above, day through year, in
                // the same order.
                case EMulLanguage.strFromDay:
                    str = boolChineseSimple ? "由日计划" : "by the day plan";
                    break;
                case EMulLanguage.strFromWeek:
                    str = boolChineseSimple ? "由周计划" : "by the week plan";
                    break;
                case EMulLanguage.strFromMonth:
                    str = boolChineseSimple ? "由月计划" : "by the month plan";
                    break;
                case EMulLanguage.strFromYear:
                    str = boolChineseSimple ? "由年计划" : "by the year plan";
                    break;
                case EMulLanguage.strWayDiscount:
                    str = boolChineseSimple ? "请使用微信、QQ扫码获取优惠" : "Please use wechat and QQ to scan the code to get the discount";
                    break;
                case EMulLanguage.strAgreePrivacy:
                    str = boolChineseSimple ? "我已阅读并同意小黄条" : "Registration/login is deemed to agree to the following agreement";
                    break;
                // In Chinese, strPrivacy and strClause carry 《》 title brackets inside the literal,
                // while the English names carry none.
                case EMulLanguage.strPrivacy:
                    str = boolChineseSimple ? "《隐私协议》" : "LorroRix User privacy agreement";
                    break;
                case EMulLanguage.strClause:
                    str = boolChineseSimple ? "《服务条款》" : "LorroRix Terms of Service";
                    break;

                case EMulLanguage.strSynDes1:
                    str = boolChineseSimple ? "免费支持多端跨平台同步" : "Free support for multi terminal cross platform synchronization";
                    break;
                case EMulLanguage.strSynDes2:
                    str = boolChineseSimple ? "并支持手机、电脑双向同步" : "And support mobile phone and computer synchronization";
                    break;
                case EMulLanguage.strLimitedActivity:
                    str = boolChineseSimple ? "限时活动" : "Limited time activities";
                    break;
                
                case EMulLanguage.tipDragSort:
                    str = boolChineseSimple ? "拖动排序" : "Drag sort";
                    break;

                case EMulLanguage.txtAccountMang:
                    str = boolChineseSimple ? "账号管理" : "AccountManagment";
                    break;

                // Unbound and bound labels are separate members, so the caller chooses one from
                // its own binding state.
                case EMulLanguage.txtBindingNone:
                    str = boolChineseSimple ? "未绑定" : "Unbound";
                    break;
                case EMulLanguage.txtBindingDone:
                    str = boolChineseSimple ? "已绑定" : "Bound";
                    break;
                case EMulLanguage.strQRForCash:
                    str = boolChineseSimple ? "手机扫码赚现金红包" : "Use WeChat to scan the QR code to earn cash Lucky Money";
                    break;
                case EMulLanguage.strMoreClientDes:
                    str = boolChineseSimple ? "支持多种登录方式，登录到同一个账号， 方便多端同步" : "Support multiple login methods, log in to the same account, convenient for multi-terminal synchronization";
                    break;


                // Setup-wizard text starts here; the tag, board and task steps that follow each
                // come as a title, a button label and two note lines.
                case EMulLanguage.strHiddenBtn:
                    str = boolChineseSimple ? "关闭使用向导" : "Hide to tray icon right-click menu";
                    break;
                case EMulLanguage.strStepTagTitle:
                    str = boolChineseSimple ? "添加分类标签" : "Add category tag";
                    break;
                case EMulLanguage.strStepTagBtn:
                    str = boolChineseSimple ? "添加标签" : "Add tag";
                    break;
                case EMulLanguage.strStepTagNote1:
                    str = boolChineseSimple ? "通过分类标签可以对任务、日程进行分类" : "Tasks and schedules can be classified through classification tags";
                    break;
                case EMulLanguage.strStepTagNote2:
                    str = boolChineseSimple ? "方便筛选、查看任务、日程" : "Easy to filter and view tasks and schedules";
                    break;


                // The board step follows the same title, button and two-note pattern as the tag
                // step above.
                case EMulLanguage.strStepBoardTitle:
                    str = boolChineseSimple ? "添加看板(过滤器)" : "Add board (filter)";
                    break;
                case EMulLanguage.strStepBoardBtn:
                    str = boolChineseSimple ? "添加看板" : "Add board";
                    break;
                case EMulLanguage.strStepBoardNote1:
                    str = boolChineseSimple ? "看板是保存好的任务过滤器" : "Board is a saved task filter";
                    break;
                case EMulLanguage.strStepBoardNote2:
                    str = boolChineseSimple ? "通过切换看板操作，可快速筛选对应标签的任务" : "By switching board operation, you can quickly filter the tasks of corresponding tags";
                    break;


                // The task step is the last of the three wizard groups and keeps the same
                // four-part pattern.
                case EMulLanguage.strStepTaskTitle:
                    str = boolChineseSimple ? "添加待办事项（任务）" : "Add ToDo (task)";
                    break;
                case EMulLanguage.strStepTaskBtn:
                    str = boolChineseSimple ? "添加待办" : "Add Todo";
                    break;
                case EMulLanguage.strStepTaskNote1:
                    str = boolChineseSimple ? "记录待办事项，支持倒数日、提醒、日程规划，" : "Record Todo items, support countdown, reminder and schedule planning,";
                    break;
                case EMulLanguage.strStepTaskNote2:
                    str = boolChineseSimple ? "待办事项可被显示在不同的看板上" : "ToDo items can be displayed on different board";
                    break;
                // Last case, matching the final enum member, so a member appended after
                // strAllCheck needs its own case added after this one.
                case EMulLanguage.strAllCheck:
                    str = boolChineseSimple ? "全选" : "Check All";
                    break;
                
            }
            // Returns the literal chosen above, or the initial empty string when no case matched.
            return str;
        }

        /// <summary>
        /// Members have no explicit values, so each takes its declaration position starting at 0;
        /// inserting or reordering members renumbers every later one, which matters wherever a
        /// member is stored or cast as an integer. Being nested, it is named CLanguage.EMulLanguage
        /// outside this class.
        /// </summary>
        public enum EMulLanguage
        {
            ExistSoft,
            login,
            loginEx,
            loginExit,
            Exit,
            autoRun,
            autoRunMission,
            autoRunMissionCancel,
            Font,
            FontSize,
            FontMargin,
            FontColor,
            hotKeyErr,
            hotKey,
            tipRefresh,
            tipAddTask,
            tipAddAgenda,
            tipFiltrate,
            tipClose,
            tiplogin,
            tipSetting,
            tipExport,
            tipUrl,
            ExistAndClearData,
            tip,
            noLoginTip,
            noLoginTipExpire,
            tipSorption,
            tipLengthMaxErr,
            tipCopyUrl,
            tipComment,
            tipHelp,
            tipReset,
            tipOfficial,
            tipLock,
            tipUnLock,
            tipEssayLock,
            tipAddEssay,
            tipFilterEssay,
            tipLoginFailed,
            tipProxy,
            tipProxyCancel,
            tipResetLocation,
            tipUseTutorial,
            tipExitUserTitle,
            tipExitUserContent,
            tipRecharge,
            tipRenewal,
            tipExpired,
            tipBuySync,
            tipActivityTitle,
            tipActivityDes,
            tipUsingWeixin,
            tipPay,
            tipRefreshVipDays,
            /// <summary>
            /// The layer-position group starts here; the numbered members after strPos begin at 1,
            /// not 0.
            /// </summary>
            strPos,
            strPos1,
            strPos2,
            strPos3,
            strSkin,
            strSkin1,
            strSkin2,
            strSkin3,
            txtLoginSignUp,
            strSignUp,
            strLogin,
            strErrEmail,
            strErrPwdShort,
            strEnterNick,
            strEnterEmail,
            strEnterPassword,
            strEmailTip,
            strMore,
            strEmailSignUp,
            strEmailLogin,
            strLoginExpired,
            strLoginWeixin,
            strLoginQQ,
            strLoginGoogle,
            strLoginFacebook,
            strLoginApple,
            strLoginLenovo,
            tipBoard,
            tipExportDesk,
            tipHotKey,
            tipChangeImg,
            strNoneProductList,
            tipAutoRun,
            strCash,
            strTag,
            strClassTag,
            strSuggest,
            strBoard,
            strPlan,
            strRepeat,
            strSetting,
            strBoardSet,
            strPlanSet,
            strCodeDownApp,
            strChangeImg,
            strSubscribe,
            strViewAllTodo,
            strTagDes,
            strBkgOpacityTitle,
            strBkgColor,
            strBoardHide,
            strChooseTag,
            strSuggestTag,
            strCycle,
            /// <summary>
            /// Long period names come before their short forms, and the order of both sets is day,
            /// week, month, year.
            /// </summary>
            strDay,
            strWeek,
            strMonth,
            strYear,
            strDayShort,
            strWeekShort,
            strMonthShort,
            strYearShort,
            strFromDay,
            strFromWeek,
            strFromMonth,
            strFromYear,
            strWayDiscount,
            strAgreePrivacy,
            strPrivacy,
            strClause,
            strSynDes1,
            strSynDes2,
            strLimitedActivity,
            tipDragSort,
            txtAccountMang,
            txtBindingNone,
            txtBindingDone,
            strQRForCash,
            strMoreClientDes,
            strHiddenBtn,
            strStepTagTitle,
            strStepTagBtn,
            strStepTagNote1,
            strStepTagNote2,
            strStepBoardTitle,
            strStepBoardBtn,
            strStepBoardNote1,
            strStepBoardNote2,
            strStepTaskTitle,
            strStepTaskBtn,
            strStepTaskNote1,
            strStepTaskNote2,
            /// <summary>
            /// Appending new members after this one keeps the numeric value of every existing
            /// member unchanged.
            /// </summary>
            strAllCheck
        }
    }
}
