using System.Collections.Generic;
using System.Windows.Media;

namespace LorroRix.Model
{
    /// <summary>
    /// 时间线模型
    /// </summary>
    public class ModelProgramme
    {
        /// <summary>
        /// 日期
        /// </summary>
        public string ScheduleDate { get; set; }
        /// <summary>
        /// 左侧竖线颜色
        /// </summary>
        public Brush ScheduleBrush { get; set; }
        /// <summary>
        /// 是否显示日期
        /// </summary>
        public System.Windows.Visibility DateVb { get; set; }
        /// <summary>
        /// 事项列表
        /// </summary>
        public List<ProgrammeItem> ScheduleItems { get; set; }
    }


    /// <summary>
    /// 事项
    /// </summary>
    public class ProgrammeItem
    {
        /// <summary>
        /// 时间线模型
        /// </summary>
        public ModelProgrammeItem programmeItem { set; get; }
    }

    /// <summary>
    /// 时间线模型
    /// </summary>
    public class ModelProgrammeItem
    {
        /// <summary>
        /// 是否已生成过时间线
        /// </summary>
        public bool hasProgramme { set; get; }
        /// <summary>
        /// 状态
        /// </summary>
        public int state { set; get; }
        /// <summary>
        /// 事项ID
        /// </summary>
        public string listId { set; get; }
        /// <summary>
        /// 事项描述
        /// </summary>
        public string content { set; get; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public string startTime { set; get; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public string endTime { set; get; }

        /// <summary>
        /// Source item for this timeline entry; the text fields above hold a display copy of its
        /// data.
        /// </summary>
        public ModelList listItem { set; get; }
    }
}
