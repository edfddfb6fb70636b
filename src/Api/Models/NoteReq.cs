/*
 * Request bodies for the note calls, each a set of public properties filled unchanged from its
 * constructor, with no checks. A note is addressed by board_id and carries a caller-supplied Guid
 * in data_version. None of these classes derives from JsonBase, so none carries a nonce. The
 * create body adds create_time to the update body's fields. The delete body keeps only board_id,
 * modify_time and data_version.
 */
using System;

namespace LorroRix.Api.Models
{
    /// <summary>
    /// note/create body, the same fields as the board create.
    /// </summary>
    public class CreateNoteReq
    {
        /// <summary>
        /// board_filter_type and state are ints taken as given. board_filter_rule and
        /// list_sort_result are strings stored as passed and not parsed here.
        /// </summary>
        public CreateNoteReq(string create_time, string modify_time, string board_id, string board_name, int board_filter_type, string board_filter_rule,
            string list_sort_result, int state, Guid data_version)
        {
            this.create_time = create_time;
            this.modify_time = modify_time;
            this.board_id = board_id;
            this.board_name = board_name;
            this.board_filter_type = board_filter_type;
            this.board_filter_rule = board_filter_rule;
            this.list_sort_result = list_sort_result;
            this.state = state;
            this.data_version = data_version;
        }

        public string create_time { get; set; }
        public string modify_time { get; set; }
        public string board_id { get; set; }
        public string board_name { get; set; }
        public int board_filter_type { get; set; }
        public string board_filter_rule { get; set; }
        public string list_sort_result { get; set; }
        public int state { get; set; }
        public Guid data_version { get; set; }
    }

    /// <summary>
    /// note/update body.
    /// </summary>
    public class UpdateNoteReq
    {
        /// <summary>
        /// These are the same fields as CreateNoteReq without create_time, so this body cannot
        /// carry a creation time.
        /// </summary>
        public UpdateNoteReq(string modify_time, string board_id, string board_name, int board_filter_type, string board_filter_rule,
            string list_sort_result, int state, Guid data_version)
        {
            this.modify_time = modify_time;
            this.board_id = board_id;
            this.board_name = board_name;
            this.board_filter_type = board_filter_type;
            this.board_filter_rule = board_filter_rule;
            this.list_sort_result = list_sort_result;
            this.state = state;
            this.data_version = data_version;
        }

        public string modify_time { get; set; }
        public string board_id { get; set; }
        public string board_name { get; set; }
        public int board_filter_type { get; set; }
        public string board_filter_rule { get; set; }
        public string list_sort_result { get; set; }
        public int state { get; set; }
        public Guid data_version { get; set; }
    }

    /// <summary>
    /// note/delete body.
    /// </summary>
    public class DeleteNoteReq
    {
        /// <summary>
        /// Nothing here generates data_version, so the caller must supply the Guid, as with the
        /// other note bodies.
        /// </summary>
        public DeleteNoteReq(string board_id, string modify_time, Guid data_version)
        {
            this.board_id = board_id;
            this.modify_time = modify_time;
            this.data_version = data_version;
        }

        public string board_id { get; set; }
        public string modify_time { get; set; }
        public Guid data_version { get; set; }
    }
}
