/*
 * Entry record in which every date is a string and state is a nullable int, so missing values stay
 * null rather than becoming zero.
 */
using Newtonsoft.Json;

namespace LorroRix.Model
{
    class ModelItem
    {
        public string list_id { get; set; }
        public string client_time { get; set; }
        public string create_time { get; set; }
        public string modify_time { get; set; }
        public string done_time { get; set; }
        public string stick_time { get; set; }
        public string content { get; set; }
        public string checksum { get; set; }
        public int? state { get; set; }
    }


}
