/*
 * Extends ModelCalendar with a long log id, an operation code and a submit state.
 */
namespace LorroRix.Model
{
    /// <summary>
    /// ModelCalendarLog
    /// </summary>
    public class ModelCalendarLog : ModelCalendar
    {
       
        public long id { get; set; }
        
        public int operation  { get; set; }
        
        public int submitState  { get; set; }
    }
}
