/*
 * Reply envelope with a numeric code, a message text and an untyped data payload.
 */
namespace LorroRix.Model
{
    public class CommRtnOther
    {
        public int code { get; set; }

        public string msg { get; set; }

        public object data { get; set; }
    }
}
