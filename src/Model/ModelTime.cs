namespace LorroRix.Model
{
    /// <summary>
    /// 时间轴模型
    /// </summary>
    public class ModelTime
    {
        /// <summary>
        /// 开始小时
        /// </summary>
        public int startHour { set; get; }
        /// <summary>
        /// 结束小时
        /// </summary>
        public int endHour { set; get; }
        /// <summary>
        /// 上边距
        /// </summary>
        public double marginTop { set; get; }
        /// <summary>
        /// 高度
        /// </summary>
        public double height { set; get; }
        /// <summary>
        /// 事项描述
        /// </summary>
        public string content { set; get; }
        /// <summary>
        /// 事项模型
        /// </summary>
        public ModelList modelList { get; set; }
    }
}
