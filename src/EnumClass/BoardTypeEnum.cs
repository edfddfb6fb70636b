namespace LorroRix.EnumClass
{
    /// <summary>
    /// Members have implicit values 0 to 5 in declaration order.
    /// </summary>
    public enum BoardTypeEnum
    {
        Calendar,//日历
        Weather,//天气
        Board,//小黑板
        Note,//便签
        Programme,//计划
        Countdown//倒计时
    }
}
