/*
 * Flat record of one event: a numeric uid, the event type, name and result, three device
 * identifier strings, and client and OS version strings.
 */
namespace LorroRix.Model
{
    public class ModelInfo
    {
        public long uid { get; set; }

        public string event_type { get; set; }

        public string event_name { get; set; }

        public string event_result { get; set; }

        public string device_id1 { get; set; }

        public string device_id2 { get; set; }

        public string device_id3 { get; set; }

        public string client_version { get; set; }

        public string os_version { get; set; }

    }
}
