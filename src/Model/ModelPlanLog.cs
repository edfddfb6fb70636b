namespace LorroRix.Model
{
    /// <summary>
    /// 计划任务操作日志模型
    /// </summary>
    public class ModelPlanLog : ModelPlan
    {
        /// <summary>
        /// Log row key, separate from the plan's own id, so several queued edits of one plan stay
        /// distinct.
        /// </summary>
        public long id { set; get; }
        /// <summary>
        /// 操作：0新建，1删除，2编辑
        /// </summary>
        public int operation { set; get; }
        /// <summary>
        /// 是否提交服务器：0未提交（待提交），1提交服务器成功
        /// </summary>
        public int submitState { set; get; }
    }
}
