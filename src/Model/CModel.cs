/*
 * Defines plain data shapes for run settings, a create result, a unified-order result, login
 * request parameters and server replies. CParaReturn carries the error code, message and checksum
 * shared by the login and content replies that extend it. Apart from CParaLogin.GetValue, the
 * classes only hold fields or properties and have empty constructors.
 */
namespace LorroRix.Model
{
    /// <summary>
    /// 运行参数设置
    /// </summary>
    class CFormSetting
    {
        public CFormSetting() { }
        /// <summary>
        /// A new instance starts with sorption at 0 and both lock flags false.
        /// </summary>
        public int sorption;
        public bool bLock;

        public bool bsLock;
    }

    public class DataRtnCreate
    {
        public DataRtnCreate() { }
        public string list_id { get; set; }
    }

    public class UnifiedOrderRtn
    {
        public UnifiedOrderRtn() { }
        public string appid { get; set; }
        public string partnerid { get; set; }
        public string package { get; set; }
        public string noncestr { get; set; }
        public int timestamp { get; set; }
        public string prepayid { get; set; }
        public string sign { get; set; }
    }
    class CParaLogin
    {
        public CParaLogin() { }
        /// <summary>
        /// timestamp is not initialised, so it stays 0 until set, unlike the string fields below,
        /// which start empty.
        /// </summary>
        public int timestamp;

        public string GetValue()
        {
            string strRet = "";
            var mi = this.GetType().GetMembers();
            return strRet;
        }

        public string mobile = "";
        public string open_id = "";
        public string open_nick = "";
        public string open_type = "";
        public string passwd = "";
        public string client_ver = "";
        public string mac_addr = "";
        public string client_ip = "";
        /// <summary>
        /// action is the only field given a non-default starting value, 1.
        /// </summary>
        public int action = 1;
        public string m_type = "";
        public string operater_info = "";
        public string net_info = "";
        public string system_info = "";
    }
    class CParaReturn
    {
        public CParaReturn() { }
        //返回结果 0 成功 其他失败
        public int err_code;
        //错误消息
        public string err_msg;
        //返回内容校验码
        public string checksum;
    }

    /// <summary>
    /// Adds user id, priority and target_vet to the inherited err_code, err_msg and checksum.
    /// </summary>
    class CParaRetLogin :CParaReturn
    {
        public CParaRetLogin() { }
        //登陆成功返回用户编号
        public long uid;
        public int priority;
        public string target_vet;
    }

    /// <summary>
    /// Adds content, state and create_time to the inherited reply fields.
    /// </summary>
    class CParaRetContent : CParaReturn
    {
        public CParaRetContent() { }
        //请求内容
        public string content;

        public int state;

        public string create_time;

    }
}
