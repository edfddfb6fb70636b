/*
 * Wraps a single ModelCalendar in calendarItem, which is null until set.
 */
using LorroRix.Common;

namespace LorroRix.Model
{
    public class ModelCalendarList
    {
        public ModelCalendar calendarItem { get; set; }
    }
}
