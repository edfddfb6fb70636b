/*
 * Login reply data: user id, nickname, token, login type, avatar address and the number of days
 * since registration.
 */
namespace LorroRix.Model
{
    public class DataLoginRtn
    {
        public int uid { get; set; }

        public string open_nick { get; set; }

        public string token { get; set; }

        public int login_type { get; set; }

        public string head_img_url { get; set; }

        public int register_days { get; set; }
    }
}
