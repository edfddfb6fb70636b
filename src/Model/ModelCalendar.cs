/*
 * Holds one calendar account's settings on top of the id, timestamps and state from
 * ModelClientBase, with a nested set of table column names.
 */
using LorroRix.Common;

namespace LorroRix.Model {
    public class ModelCalendar : ModelClientBase {
        public string calendar_id { get; set; }
        public string calendar_name { get; set; }
        /// <summary>
        /// Stored in the calendar_type column; account and password likewise map to
        /// calendar_account and calendar_password, not to their property names.
        /// </summary>
        public int type { get; set; }
        public string account { get; set; }
        public string password { get; set; }
        public string server_url { get; set; }
        public string color { get; set; }
        public int sync_state { get; set; }
        /// <summary>
        /// list_index has no entry in TableColumns, while the state and timestamp columns there
        /// belong to properties inherited from the base class.
        /// </summary>
        public int list_index { get; set; }

        /// <summary>
        /// Column names of the table, for the SQL the Local classes build.
        /// </summary>
        public static class TableColumns
        {
            public const string calendar_id = "calendar_id";
            public const string calendar_name = "calendar_name";
            public const string calendar_type = "calendar_type";
            public const string calendar_account = "calendar_account";
            public const string calendar_password = "calendar_password";
            public const string server_url = "server_url";
            public const string color = "color";
            public const string sync_state = "sync_state";
            public const string state = "state";
            public const string create_time = "create_time";
            public const string modify_time = "modify_time";
        }
    }
}
