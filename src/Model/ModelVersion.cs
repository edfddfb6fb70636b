namespace LorroRix.Model
{
    /// <summary>
    /// 版本数据模型
    /// </summary>
    public class ModelVersion
    {
        /// <summary>
        /// 版本号
        /// </summary>
        public string version { get; set; }
        /// <summary>
        /// 更新说明
        /// </summary>
        public string desc { get; set; }
        /// <summary>
        /// English update notes, read alongside desc (Chinese).
        /// </summary>
        public string desc_en { set; get; }
    }
}
