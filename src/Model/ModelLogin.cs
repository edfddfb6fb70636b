using System;
using Newtonsoft.Json;
using UserItem = LorroRix.Login.LoginShare;

namespace LorroRix.Model
{
    /// <summary>
    /// Login or registration request; login_type and action are ints whose meaning lives outside
    /// this class, while open_type is a string.
    /// </summary>
    class ModelLogin
    {
        /// <summary>
        /// 手机号
        /// </summary>
        public string mobile { get; set; }

        /// <summary>
        /// 登录ID
        /// </summary>
        public string open_id { get; set; }

        /// <summary>
        /// 登录账号昵称
        /// </summary>
        public string open_nick { get; set; }

        /// <summary>
        /// 登录类型
        /// </summary>
        public int login_type { get; set; }


        /// <summary>
        /// 客户端类型
        /// </summary>
        public string client_type { get; set; }

        /// <summary>
        /// 第三方登录类型
        /// </summary>
        public string open_type { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string passwd { get; set; }

        /// <summary>
        /// 客户端版本
        /// </summary>
        public string client_ver { get; set; }

        /// <summary>
        /// 客户端MAC地址
        /// </summary>
        public string mac_addr { get; set; }

        /// <summary>
        /// 客户端IP地址
        /// </summary>
        public string client_ip { get; set; }

        /// <summary>
        /// 操作类型
        /// </summary>
        public int action { get; set; }

        /// <summary>
        /// 客户端发送时间
        /// </summary>
        public string client_time { get; set; }

        /// <summary>
        /// 手机型号
        /// </summary>
        public string m_type { get; set; }

        /// <summary>
        /// 运营商信息
        /// </summary>
        public string operater_info { get; set; }

        /// <summary>
        /// 网络信息
        /// </summary>
        public string net_info { get; set; }

        /// <summary>
        /// 系统信息
        /// </summary>
        public string system_info { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string sex { get; set; }

        /// <summary>
        /// 省
        /// </summary>
        public string province { get; set; }

        /// <summary>
        /// 市
        /// </summary>
        public string city { get; set; }

        /// <summary>
        /// 国家
        /// </summary>
        public string country { get; set; }

        /// <summary>
        /// 权限
        /// </summary>
        public string privilege { get; set; }

        /// <summary>
        /// chanuid
        /// </summary>
        public string unionid { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime create_time { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string mail { get; set; }

    }

    /// <summary>
    /// Pairs a UserItem with an EUpdateStatus to mark what kind of change it carries.
    /// </summary>
    class UserItemObj
    {
        public UserItem item { get; set; }

        public EnumClass.EUpdateStatus status { get; set; }
    }

    /// <summary>
    /// Same pairing for a ModelTag.
    /// </summary>
    class ModelTagObj
    {
        public ModelTag item { get; set; }

        public EnumClass.EUpdateStatus status { get; set; }
    }

    /// <summary>
    /// Same pairing for a ModelPlan.
    /// </summary>
    class ModelPlanObj
    {
        public ModelPlan item { get; set; }

        public EnumClass.EUpdateStatus status { get; set; }
    }

    /// <summary>
    /// Same pairing for a ModelBoard.
    /// </summary>
    class ModelBoardObj
    {
        public ModelBoard item { get; set; }

        public EnumClass.EUpdateStatus status { get; set; }
    }

    /// <summary>
    /// Same pairing for a ModelList.
    /// </summary>
    class ModelListObj
    {
        public ModelList item { get; set; }

        public EnumClass.EUpdateStatus status { get; set; }
    }

   
}
