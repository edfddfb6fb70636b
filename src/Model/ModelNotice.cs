namespace LorroRix.Model
{
    /// <summary>
    /// 通知数据模型
    /// </summary>
    public class ModelNotice
    {
        /// <summary>
        /// Record key; titles, texts, images and buttons come in Chinese and English pairs chosen
        /// by the language setting.
        /// </summary>
        public long id { set; get; }
        /// <summary>
        /// 中文标题
        /// </summary>
        public string titleCn { set; get; }
        /// <summary>
        /// 英文标题
        /// </summary>
        public string titleEn { set; get; }
        /// <summary>
        /// 中文文本
        /// </summary>
        public string contentCn { set; get; }
        /// <summary>
        /// 英文文本
        /// </summary>
        public string contentEn { set; get; }
        /// <summary>
        /// 中文图片URL
        /// </summary>
        public string imageCn { set; get; }
        /// <summary>
        /// 英文图片URL
        /// </summary>
        public string imageEn { set; get; }
        /// <summary>
        /// 中文按钮
        /// </summary>
        public string btnCn { set; get; }
        /// <summary>
        /// 英文按钮
        /// </summary>
        public string btnEn { set; get; }
        /// <summary>
        /// 超链接
        /// </summary>
        public string url { set; get; }
        /// <summary>
        /// 提示时间(秒)
        /// </summary>
        public int noticeTime { set; get; }
        /// <summary>
        /// 状态 1启用；0禁用
        /// </summary>
        public int state { set; get; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string createTime { set; get; }
    }
}
