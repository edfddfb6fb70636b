/*
 * Login request that carries device and client details, a nonce and a data payload. DataLogin
 * groups the credential fields: code, open id, nickname, union id, mail and password.
 */
namespace LorroRix.Model
{
    public class RootLogin
    {
        public string mac_addr { get; set; }

        public string m_type { get; set; }

        public string operater_info { get; set; }

        public string net_info { get; set; }

        public string system_info { get; set; }

        public string open_type { get; set; }

        public string client_type { get; set; }

        public string client_ver { get; set; }

        /// <summary>
        /// Typed as object, so Json.NET writes whatever payload is assigned using its runtime
        /// shape.
        /// </summary>
        public object data { get; set; }

        public string nonce { get; set; }

    }

    public class DataLogin
    {
        public string code { get; set; }

        public string open_id { get; set; }

        public string open_nick { get; set; }

        public string union_id { get; set; }

        public string mail { get; set; }

        public string passwd { get; set; }

    }
}
