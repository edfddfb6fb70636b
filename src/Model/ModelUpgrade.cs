using System.Collections.Generic;

namespace LorroRix.Model
{
    /// <summary>
    /// 升级数据模型类
    /// </summary>
    public class ModelUpgrade
    {
        /// <summary>
        /// 通过版本号转换的数值（如1.0.0.0，则转换为100000）
        /// </summary>
        public int verInt { set; get; }
        /// <summary>
        /// 最新版本号
        /// </summary>
        public string VerNew { set; get; }
        /// <summary>
        /// 是否静默升级
        /// </summary>
        public bool IsAutoUpdate { set; get; }
        /// <summary>
        /// 最新版本描述，通过json返回了，但是，实际上从方法GetUpdateDes中返回
        /// </summary>
        public string VerNewDes { set; get; }
        /// <summary>
        /// 中文更新说明
        /// </summary>
        public List<string> VerDesCnList { set; get; }
        /// <summary>
        /// 英文更新说明
        /// </summary>
        public string VerNewEnDes { set; get; }
        /// <summary>
        /// 英文更新说明
        /// </summary>
        public List<string> VerDesEnList { set; get; }
        /// <summary>
        /// 是否强制升级
        /// </summary>
        public bool IsForceUpdate { set; get; }
        /// <summary>
        /// 下载地址
        /// </summary>
        public string DownloadUrl { set; get; }
        /// <summary>
        /// 下载地址
        /// </summary>
        public string urlFile { set; get; }
    }
}
