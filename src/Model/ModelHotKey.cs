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

        /// <summary>
        /// Column names of the table, for the SQL the Local classes build.
        /// </summary>
        public static class TableColumns
        {
            public const string type = "type";
            public const string control_key = "control_key";
            public const string func_key = "func_key";
        }
    }
}
