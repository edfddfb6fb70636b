using System;

namespace LorroRix.EventArg
{
    /// <summary>
    /// Raised when a board's mask (not signed in, no membership) is closed.
    /// </summary>
    public class MaskEventArgs : EventArgs
    {
    }
}
