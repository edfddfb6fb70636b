/*
 * Common request fields: app key, app id, signature and timestamp, all held as strings.
 */
namespace LorroRix.Model
{
    public class CommSend
    {
        public string appKey { get; set; }

        public string sign { get; set; }

        public string timestamp { get; set; }

        public string appId { get; set; }
    }
}
