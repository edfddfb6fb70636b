using System.Collections.Generic;
using System.Windows;

namespace LorroRix.EventArg
{
    /// <summary>
    /// The archive filter: whether done to-dos and memos are shown, and the tags left out.
    /// </summary>
    public class ArchiveFilterEventArgs : RoutedEventArgs
    {
        public ArchiveFilterEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public bool IsTodoFilter { get; set; }
        public bool IsNoteFilter { get; set; }
        public List<string> NoContainTagList { get; set; }
    }
}
