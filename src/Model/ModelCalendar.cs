using LorroRix.Common;

namespace LorroRix.Model {
    /// <summary>
    /// Calendar account record; the password is kept in plain string form next to the server URL.
    /// </summary>
    public class ModelCalendar : ModelClientBase {
        public string calendar_id { get; set; }
        public string calendar_name { get; set; }
        public int type { get; set; }
        public string account { get; set; }
        public string password { get; set; }
        public string server_url { get; set; }
        public string color { get; set; }
        public int sync_state { get; set; }
        public int list_index { get; set; }
    }
}
