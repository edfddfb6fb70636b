using System;
using System.Windows;

namespace LorroRix.EventArg
{
    /// <summary>
    /// The element whose time span was resized in the grid.
    /// </summary>
    public class TimeSizeChangedEventArgs : EventArgs
    {
        public UIElement element { get; set; }
    }
}
