/*
 * Holds one list entry: its identifiers, text content, integer state and several timestamps.
 * done_time and stick_time are nullable, so either can be absent. The full constructor assigns
 * every property, while the shorter one takes no guid or list_id and leaves both null.
 */
using Newtonsoft.Json;
using System;

namespace LorroRix.Model
{
    public class CListOne
    {
        public string guid { get; set; }
        public string list_iduid { get; set; }
        public string list_id { get; set; }
        public string content { get; set; }
        public int state { get; set; }
        public DateTime create_time { get; set; }
        public DateTime update_time { get; set; }
        public DateTime client_time { get; set; }
        public DateTime? done_time { get; set; }
        public DateTime? stick_time { get; set; }

        /// <summary>
        /// Copies all ten arguments straight into the properties with no checks, so null strings
        /// are kept as given.
        /// </summary>
        public CListOne(string guid, string
            list_iduid, string list_id, string content
            , int state, DateTime create_time, DateTime update_time, DateTime client_time, DateTime? done_time
            , DateTime? stick_time
            )
        {
            this.guid = guid;
            this.list_iduid = list_iduid;
            this.list_id = list_id;
            this.content = content;
            this.state = state;
            this.create_time = create_time;
            this.update_time = update_time;
            this.client_time = client_time;
            this.done_time = done_time;
            this.stick_time = stick_time;
        }

        /// <summary>
        /// Same as the full constructor but without guid and list_id. A caller that needs those
        /// must set them afterwards through their public setters.
        /// </summary>
        public CListOne(string
             list_iduid, string content
            , int state, DateTime create_time, DateTime update_time, DateTime client_time, DateTime? done_time
            , DateTime? stick_time
            )
        {
            this.list_iduid = list_iduid;
            this.content = content;
            this.state = state;
            this.create_time = create_time;
            this.update_time = update_time;
            this.client_time = client_time;
            this.done_time = done_time;
            this.stick_time = stick_time;
        }
    }
}
