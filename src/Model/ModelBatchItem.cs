/*
 * Describes one entry for JSON output, where the two nullable dates are written as fixed-format
 * text rather than as DateTime values. done_timedt is ignored by the serializer and appears as
 * "done_time" through done_timeStr. stick_timeStr is emitted as "stick_time".
 */
using System;
using Newtonsoft.Json;

namespace LorroRix.Model
{
    class ModelBatchItem
    {
        public string nid { get; set; }
        public string list_id { get; set; }
        public DateTime? create_time { get; set; }
        public DateTime modify_time { get; set; }
        [JsonIgnore]
        public DateTime? done_timedt { get; set; }
        public DateTime? stick_timedt { get; set; }
        public string content { get; set; }
        public string checksum { get; set; }
        public int state { get; set; }
        [JsonProperty("done_time")]
        public string done_timeStr
        {
            // Returns a 24-hour "yyyy-MM-dd HH:mm:ss" string, or the zero-date placeholder when no
            // date is set. The property has no setter, so it is only written out and is never
            // filled when JSON is read back.
            get
            {
                if (done_timedt.HasValue)
                {
                    return done_timedt.Value.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return "0000-00-00 00:00:00";
            }
        }

        [JsonProperty("stick_time")]
        public string stick_timeStr
        {
            get
            {
                if (stick_timedt.HasValue)
                {
                    return stick_timedt.Value.ToString("yyyy-MM-dd HH:mm:ss");
                }
                return "0000-00-00 00:00:00";
            }
        }
    }
}
