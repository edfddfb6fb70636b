/*
 * Request bodies for the memo calls. Each class copies its constructor arguments unchanged into
 * same-named public properties, with no checks, so a null or empty argument stays as given. Unlike
 * the JsonBase requests, none of them carries a nonce. Each one instead carries a Guid that the
 * caller passes as rand. The create/update body holds the whole memo. The recover, delete, done
 * and stick bodies hold the memo id and modify_time, plus the one field each change needs.
 */
using System;
using System.Collections.Generic;

namespace LorroRix.Api.Models
{
    /// <summary>
    /// memo/create and memo/update body.
    /// </summary>
    public class CreateMemoReq
    {
        /// <summary>
        /// state and memo_type are plain ints with no range check here, and every time is a string
        /// kept in whatever format the caller wrote it.
        /// </summary>
        public CreateMemoReq(string memo_id, string content, string checksum, string create_time, string modify_time, string done_time, string stick_time,
            int state, int memo_type, string memo_name, List<string> tag_list, Guid rand)
        {
            this.memo_id = memo_id;
            this.content = content;
            this.checksum = checksum;
            this.create_time = create_time;
            this.modify_time = modify_time;
            this.done_time = done_time;
            this.stick_time = stick_time;
            this.state = state;
            this.memo_type = memo_type;
            this.memo_name = memo_name;
            // The caller's list is stored by reference, so later changes to that list show in this
            // body.
            this.tag_list = tag_list;
            this.rand = rand;
        }

        public string memo_id { get; set; }
        public string content { get; set; }
        public string checksum { get; set; }
        public string create_time { get; set; }
        public string modify_time { get; set; }
        public string done_time { get; set; }
        public string stick_time { get; set; }
        public int state { get; set; }
        public int memo_type { get; set; }
        public string memo_name { get; set; }
        public List<string> tag_list { get; set; }
        public Guid rand { get; set; }
    }

    /// <summary>
    /// memo/recover and memo/delete body.
    /// </summary>
    public class UpDataMemoReq
    {
        public UpDataMemoReq(string memo_id, string modify_time, Guid rand)
        {
            this.memo_id = memo_id;
            this.modify_time = modify_time;
            this.rand = rand;
        }

        public string memo_id { get; set; }
        public string modify_time { get; set; }
        public Guid rand { get; set; }
    }

    /// <summary>
    /// memo/done body.
    /// </summary>
    public class DoMemoReq
    {
        /// <summary>
        /// done_time travels beside modify_time, and the constructor neither compares nor fills
        /// either of them.
        /// </summary>
        public DoMemoReq(string memo_id, string modify_time, string done_time, Guid rand)
        {
            this.memo_id = memo_id;
            this.modify_time = modify_time;
            this.done_time = done_time;
            this.rand = rand;
        }

        public string memo_id { get; set; }
        public string modify_time { get; set; }
        public string done_time { get; set; }
        public Guid rand { get; set; }
    }

    /// <summary>
    /// memo/stick body; stick 1 pins, 0 unpins.
    /// </summary>
    public class StickMemoReq
    {
        /// <summary>
        /// stick is taken as any int. Nothing here limits it to 1 or 0 or ties stick_time to it.
        /// </summary>
        public StickMemoReq(string memo_id, string modify_time, string stick_time, int stick, Guid rand)
        {
            this.memo_id = memo_id;
            this.modify_time = modify_time;
            this.stick_time = stick_time;
            this.stick = stick;
            this.rand = rand;
        }

        public string memo_id { get; set; }
        public string modify_time { get; set; }
        public string stick_time { get; set; }
        public int stick { get; set; }
        public Guid rand { get; set; }
    }
}
