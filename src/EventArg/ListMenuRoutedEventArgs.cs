using System.Windows;

namespace LorroRix.EventArg
{
    /// <summary>
    /// The board chosen in uListMenu: its id and kind ((int)ModuleID).
    /// </summary>
    public class ListMenuRoutedEventArgs : RoutedEventArgs
    {
        public ListMenuRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public string boardId { get; set; }
        public int boardType { get; set; }
    }
}
