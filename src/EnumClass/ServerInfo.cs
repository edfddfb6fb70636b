namespace LorroRix.EnumClass
{
    /// <summary>
    /// Implicit values follow declaration order; inserting members shifts every later value.
    /// </summary>
    public enum OperationEnum
    {
        Add,//创建
        Update,//更新
        Delete,//删除
        Stick,//置顶
        UnStick,//取消置顶
        Done,//完成
        Archive,//归档
        Recover,//恢复
    }
    public enum SubmitState//提交状态
    {
        Failure,//失败
        Success,//成功
    }
}
