using System.Windows;
using Ical.Net.DataTypes;

namespace LorroRix.EventArg
{
    /// <summary>
    /// The repeat rule saved in WinRepeatRule: its pattern (null when cleared) and, for the
    /// yearly options, its display text.
    /// </summary>
    public class RepeatRoutedEventArgs : CustomRoutedEventArgs
    {
        public RepeatRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public RecurrencePattern pattern { get; set; }
        public string describe { get; set; }
    }
}
