namespace LorroRix.Model
{
    /// <summary>
    /// 窗口尺寸
    /// </summary>
    public class ModelSize
    {
        /// <summary>
        /// 单元格宽度
        /// </summary>
        public double CellWidth { get; set; }
        /// <summary>
        /// 单元格高度
        /// </summary>
        public double CellHeight { get; set; }
        /// <summary>
        /// 第1列单元格离左边框距离
        /// </summary>
        public double CellLeft1 { get; set; }
        /// <summary>
        /// 第2列单元格离左边框距离
        /// </summary>
        public double CellLeft2 { get; set; }

        /// <summary>
        /// 第3列单元格离左边框距离
        /// </summary>
        public double CellLeft3 { get; set; }

        /// <summary>
        /// 第4列单元格离左边框距离
        /// </summary>
        public double CellLeft4 { get; set; }

        /// <summary>
        /// 第5列单元格离左边框距离
        /// </summary>
        public double CellLeft5 { get; set; }

        /// <summary>
        /// 第6列单元格离左边框距离
        /// </summary>
        public double CellLeft6 { get; set; }

        /// <summary>
        /// 第7列单元格离左边框距离
        /// </summary>
        public double CellLeft7 { get; set; }

        /// <summary>
        /// 总共可以有几行
        /// </summary>
        public int CellRow { get; set; }
    }
}
