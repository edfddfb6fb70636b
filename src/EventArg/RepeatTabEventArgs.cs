using System.Windows;

namespace LorroRix.EventArg
{
    /// <summary>
    /// The repeat tab chosen on uRepeatTab.
    /// </summary>
    public class RepeatTabEventArgs : CustomRoutedEventArgs
    {
        public RepeatTabEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public int tabIndex { get; set; }
    }
}
