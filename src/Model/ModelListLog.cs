/*
 * Extends ModelList with a long log id, an operation code and a submit state that starts at 0,
 * plus the column names of its log table.
 */
namespace LorroRix.Model
{
    /// <summary>
    /// ModelListLog
    /// </summary>
    public class ModelListLog : ModelList
    {
       
        public long id { get; set; }
        
        public int operation { get; set; }
        
        public int submitState { get; set; } = 0; //保存状态

        /// <summary>
        /// Column names of the table, for the SQL the Local classes build.
        /// </summary>
        public static class TableColumns
        {
            /// <summary>
            /// Each value is a literal string, so renaming a constant leaves the column name it
            /// supplies unchanged.
            /// </summary>
            public const string uid = "uid";
            public const string list_id = "list_id";
            public const string content = "content";
            public const string plan_id = "plan_id";
            public const string tag_list = "tag_list";
            public const string state = "state";
            public const string target_date = "target_date";
            public const string remind_date = "remind_date";
            public const string remind_time = "remind_time";
            public const string list_begin_time = "list_begin_time";
            public const string list_end_time = "list_end_time";
            public const string list_all_day = "list_all_day";
            public const string create_time = "create_time";
            /// <summary>
            /// The last two columns pair with the operation and submitState properties; the table
            /// spells the second one submit_state.
            /// </summary>
            public const string operation = "operation";
            public const string submit_state = "submit_state";
        }
    }
}
