using System.Windows;

namespace LorroRix.EventArg
{
    /// <summary>
    /// An action on a to-do or memo item: a key in its text (KeyDownType 1 Enter, 2 Escape),
    /// its edited text, or pinning.
    /// </summary>
    public class ListOperationEventArgs : RoutedEventArgs
    {
        public ListOperationEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public int KeyDownType { get; set; }
        public string NewContent { get; set; }
        public bool IsStick { get; set; }
    }
}
