namespace LorroRix.Model
{
    /// <summary>
    /// ModelListLog
    /// </summary>
    public class ModelListLog : ModelList
    {
       
        /// <summary>
        /// Pending-change record for a list.
        /// </summary>
        public long id { get; set; }
        
        public int operation { get; set; }
        
        public int submitState { get; set; } = 0; //保存状态
    }
}
