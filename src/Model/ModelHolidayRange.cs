/*
 * A span between two dates, start and end, both non-nullable DateTime values.
 */
using System;

namespace LorroRix.Model
{
    public class ModelHolidayRange
    {
        public DateTime start { get; set; }

        public DateTime end { get; set; }
    }
}
