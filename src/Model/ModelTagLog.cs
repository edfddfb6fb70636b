namespace LorroRix.Model
{
    /// <summary>
    /// 标签操作日志模型
    /// </summary>
    public class ModelTagLog : ModelTag
    {
        /// <summary>
        /// Log row key, separate from the tag's own id; operation and submitState follow the same
        /// codes as the note and plan logs.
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
