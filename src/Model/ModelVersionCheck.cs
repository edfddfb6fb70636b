namespace LorroRix.Model
{
    /// <summary>
    /// 服务器版本信息数据模型
    /// </summary>
    public class ModelVersionCheck
    {
        /// <summary>
        /// 下载版本号
        /// </summary>
        public string version { get; set; }

        /// <summary>
        /// 强制更新最低版本
        /// </summary>
        public string minVersion { get; set; }

        /// <summary>
        /// 是否强制更新
        /// </summary>
        public bool forceUpdate { get; set; }

        /// <summary>
        /// 下载地址
        /// </summary>
        public string downloadUrl { get; set; }

        /// <summary>
        /// 中文更新日志
        /// </summary>
        public string changelogZh { get; set; }

        /// <summary>
        /// 英文更新日志
        /// </summary>
        public string changelogEn { get; set; }

        /// <summary>
        /// 发布日期
        /// </summary>
        public string releaseDate { get; set; }
    }
}
