/*
 * Stores user settings as integer flags and strings, and pairs three date strings with nullable
 * DateTime views: tipDateExpiredEx, initDateEx and lastSyncTimeEx. Each view parses its string
 * lazily on the first read while its cache is empty, caches the result, and blanks the string if
 * it cannot be parsed. Setting a non-null value writes the cache and regenerates the string
 * through TimeCov.ToDateTimeStr, so the string stays the stored form.
 */
using System;

namespace LorroRix.Model
{
    /// <summary>
    /// 系统设置数据模型类
    /// </summary>
    public class ModelSystem
    {
        /// <summary>
        /// 语言设置 0简体中文；1英语
        /// </summary>
        public int language { set; get; }
        /// <summary>
        /// 开机自启动设置 -1当前未设置自启动，1当前已设置自启动
        /// </summary>
        public int autoRun { set; get; }
        /// <summary>
        /// 贴边 1开启贴边效果；-1关闭贴边
        /// </summary>
        public int autoDock { set; get; }
        /// <summary>
        /// 自动获取桌面壁纸真实色，并重新着色
        /// </summary>
        public int changeWallpaper { set; get; }
        /// <summary>
        /// 忽略当前版本升级提醒，公告页会有用到
        /// </summary>
        public int ignoreUpgrade { set; get; }
        /// <summary>
        /// 会员提醒截止时间，截止到年月日
        /// </summary>
        public string tipDateExpired { set; get; }
        /// <summary>
        /// 会员提醒截止时间模型，截止到年月日
        /// </summary>
        private DateTime? _tipDateExpiredEx;
        /// <summary>
        /// 会员提醒截止时间模型，截止到年月日
        /// </summary>
        public DateTime? tipDateExpiredEx {
            get {
                // Parsing happens only while the cache is empty, so once a value is cached, later
                // edits to tipDateExpired are not seen by this getter; e.g. after a read returns
                // 2020-01-01 and a new string is then assigned, the old date is still returned.
                if (!_tipDateExpiredEx.HasValue && !string.IsNullOrWhiteSpace(tipDateExpired))
                {
                    DateTime temp;
                    if (DateTime.TryParse(tipDateExpired, out temp))
                    {
                        _tipDateExpiredEx = temp;
                    }
                    else {
                        //格式不对，清空
                        _tipDateExpiredEx = null;
                        // Clearing the string makes later reads skip parsing and keep returning
                        // null instead of retrying the same bad text.
                        tipDateExpired = null;
                    }
                }
                return _tipDateExpiredEx;
            }
            set {
                // Assigning null empties the cache but leaves tipDateExpired as it was, so the
                // next read parses that old string back into a value.
                _tipDateExpiredEx = value;
                if (_tipDateExpiredEx.HasValue && _tipDateExpiredEx.HasValue) {

                    tipDateExpired = TimeCov.ToDateTimeStr(_tipDateExpiredEx.Value, true);
                }
            }
        }
        /// <summary>
        /// 使用天数提醒基准日期，最后一次初始化的时间
        /// </summary>
        public string initDate { set; get; }
        /// <summary>
        /// 使用天数提醒基准日期，最后一次初始化的时间
        /// </summary>
        private DateTime? _initDateEx;
        /// <summary>
        /// 使用天数提醒基准日期，最后一次初始化的时间
        /// </summary>
        public DateTime? initDateEx
        {
            get
            {
                // Same lazy cache rule as tipDateExpiredEx: initDate is parsed only while nothing
                // is cached.
                if (!_initDateEx.HasValue && !string.IsNullOrWhiteSpace(initDate))
                {
                    DateTime temp;
                    if (DateTime.TryParse(initDate, out temp))
                    {
                        _initDateEx = temp;
                    }
                    else
                    {
                        _initDateEx = null;
                        initDate = null;
                    }
                }
                return _initDateEx;
            }
            set
            {
                _initDateEx = value;
                if (_initDateEx.HasValue && _initDateEx.HasValue)
                {

                    // Writing the string back keeps initDate matching the newly cached value.
                    initDate = TimeCov.ToDateTimeStr(_initDateEx.Value, true);
                }
            }
        }

        /// <summary>
        /// 天气模块打开状态，-1收缩；1展开
        /// </summary>
        public int weatherExpand { set; get; }
        /// <summary>
        /// 日期栏打开状态，-1收缩，1展开
        /// </summary>
        public int calendarExpand { set; get; }
        /// <summary>
        /// 应用字体
        /// </summary>
        public string font { set; get; }
        /// <summary>
        /// 上一次同步数据的时间
        /// </summary>
        public string lastSyncTime { set; get; }
        /// <summary>
        /// 上一次同步数据的时间
        /// </summary>
        private DateTime? _lastSyncTimeEx;
        /// <summary>
        /// 上一次同步数据的时间
        /// </summary>
        public DateTime? lastSyncTimeEx
        {
            get
            {
                // Same lazy parse as the other two date views; a bad lastSyncTime is cleared to
                // null.
                if (!_lastSyncTimeEx.HasValue && !string.IsNullOrWhiteSpace(lastSyncTime))
                {
                    DateTime temp;
                    if (DateTime.TryParse(lastSyncTime, out temp))
                    {
                        _lastSyncTimeEx = temp;
                    }
                    else
                    {
                        _lastSyncTimeEx = null;
                        lastSyncTime = null;
                    }
                }
                return _lastSyncTimeEx;
            }
            set
            {
                // Null clears only the cache; a non-null value also rewrites lastSyncTime through
                // TimeCov.ToDateTimeStr.
                _lastSyncTimeEx = value;
                if (_lastSyncTimeEx.HasValue && _lastSyncTimeEx.HasValue)
                {

                    lastSyncTime = TimeCov.ToDateTimeStr(_lastSyncTimeEx.Value, true);
                }
            }
        }
        /// <summary>
        /// 删除事项二次确认
        /// </summary>
        public int deleteConfirm { set; get; }
        /// <summary>
        /// 是否显示刷新提示
        /// </summary>
        public int displayChange { set; get; }
        /// <summary>
        /// 是否初始化过插件目录
        /// </summary>
        public int pluginInited { set; get; }
    }
}
