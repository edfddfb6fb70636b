using System.Windows;

namespace LorroRix.EventArg
{
    /// <summary>
    /// Base of the app's routed event args; the routed events are registered with
    /// EventHandler&lt;CustomRoutedEventArgs&gt;, so the args raised on them derive from it.
    /// </summary>
    public class CustomRoutedEventArgs : RoutedEventArgs
    {
        public CustomRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }
    }
}
