/*
 * Extends ModelBoard with a long log id, an operation code and a submit state that starts at 0.
 */
namespace LorroRix.Model
{
    /// <summary>
    /// ModelBoardLog
    /// </summary>
    public class ModelBoardLog : ModelBoard
    {
       
        public long id { get; set; }
        
        public int operation  { get; set; }
        
        public int submitState { get; set; } = 0; //保存状态
    }
}
