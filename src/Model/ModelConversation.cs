/*
 * Carries one parsed conversation reply: a success flag plus text fields, with every date and time
 * kept as a string rather than parsed.
 */
using LorroRix.Common;

namespace LorroRix.Model
{
    public class ModelConversation
    {
        public bool ocr_result { get; set; }
        public string content { get; set; }
        public string position { get; set; }
        public string freq { get; set; }
        public string target_date { get; set; }
        public string remind_time { get; set; }
        public string list_begin_time { get; set; }
        public string list_end_time { get; set; }
    }
}
