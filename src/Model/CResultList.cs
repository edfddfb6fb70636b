/*
 * Property bag for one list record with a uid, list_id, content, checksum, integer state and
 * timestamps. Only done_time and stick_time are nullable; the other dates stay at
 * DateTime.MinValue when unset.
 */
using System;
using Newtonsoft.Json;

namespace LorroRix.Model
{
    public class CResultList
    {
        public string uid { get; set; }
        public string list_id { get; set; }
        public DateTime client_time { get; set; }
        public DateTime create_time { get; set; }
        public DateTime modify_time { get; set; }
        public string content { get; set; }
        public string checksum { get; set; }
        public int state { get; set; }
        public DateTime? done_time { get; set; }
        public DateTime? stick_time { get; set; }
    }
}
