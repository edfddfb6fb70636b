using System;

namespace LorroRix.Model
{
    /// <summary>
    /// Hotkey binding stored as integer codes.
    /// </summary>
    public class ModelHotKey
    {
        public int Type { get; set; }

        public int ControlKey { get; set; }

        public int FuncKey { get; set; }
    }
}
