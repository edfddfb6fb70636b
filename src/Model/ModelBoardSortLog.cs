/*
 * Extends ModelBoardSort with a long log id, an operation code and a submit state.
 */
namespace LorroRix.Model
{
    /// <summary>
    /// ModelBoardSortLog
    /// </summary>
    public class ModelBoardSortLog : ModelBoardSort
    {
       
        public long id { get; set; }
        
        public int operation  { get; set; }
        
        public int submitState  { get; set; }
    }
}
