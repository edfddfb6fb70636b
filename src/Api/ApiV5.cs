/*
 * Wraps the version-5 server calls in per-area client classes: ApiV5 creates one instance of each
 * and returns it from read-only properties, so every caller of one ApiV5 shares it. The user
 * client builds a login or bind request from a LoginShare, posts it, and on success copies
 * identity, membership data and the downloaded avatar into the global CState.loginShare, whose
 * validity the membership and schedule calls check before contacting the server. The weather
 * client records in IsRetryable whether its last failure is worth retrying, and the schedule
 * client tries a compressed list request before the plain one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using LorroRix.Common;
using LorroRix.EnumClass;
using LorroRix.Login;
using LorroRix.Model;
using static LorroRix.Common.CMethod;
using LorroRix.Module;
using LorroRix.Local;
using System.IO;
using System.Runtime.InteropServices;

namespace LorroRix.Api
{

    /// <summary>
    /// Holds one client per area, each created once when ApiV5 is constructed; the getters hand out
    /// that same instance every time, so state such as ApiWeather.IsRetryable is shared by everyone
    /// using one ApiV5.
    /// </summary>
    public class ApiV5:ApiBase
    {
        private readonly ApiBoardV5 apiBoard = new ApiBoardV5();   
        private readonly ApiConversationV5 apiConversation = new ApiConversationV5();
        private readonly ApiEventsV5 apiEvents = new ApiEventsV5();
        private readonly ApiListV5 apiList = new ApiListV5();
        private readonly ApiMemberV5 apiMember = new ApiMemberV5();
        private readonly ApiMemoV5 apiMemo = new ApiMemoV5();
        private readonly ApiNoteV5 apiNote = new ApiNoteV5();
        private readonly ApiOtherV5 apiOther = new ApiOtherV5();
        private readonly ApiPayV5 apiPay = new ApiPayV5();
        private readonly ApiPlanV5 apiPlan = new ApiPlanV5();
        private readonly ApiProductV5 apiProduct = new ApiProductV5();
        private readonly ApiTagV5 apiTag = new ApiTagV5();
        private readonly ApiThirdCalendarV5 apiThirdCalendar=new ApiThirdCalendarV5();
        private readonly ApiThirdProgrammeV5 apiThirdProgramme = new ApiThirdProgrammeV5();
        private readonly ApiUserV5 apiUser = new ApiUserV5();
        private readonly ApiWeatherV5 apiWeather = new ApiWeatherV5();
        
        
        public ApiV5() {}
        

        public ApiBoardV5 ApiBoard
        {
            get{ return apiBoard;}
        }
        
        public ApiConversationV5 ApiConversation
        {
            get{ return apiConversation;}
        }
        public ApiEventsV5 ApiEvents
        {
            get{ return apiEvents;}
        }
        public ApiListV5 ApiList
        {
            get{ return apiList;}
        }
        public ApiMemberV5 ApiMember
        {
            get{ return apiMember;}
        }
         
        public ApiMemoV5 ApiMemo
        {
            get{ return apiMemo;}
        }
        public ApiNoteV5 ApiNote
        {
            get{ return apiNote;}
        }
        
        public ApiOtherV5 ApiOther
        {
            get{ return apiOther;}
        }
        public ApiPayV5 ApiPay
        {
            get{ return apiPay;}
        }
        public ApiPlanV5 ApiPlan
        {
            get{ return apiPlan;}
        }
        
        public ApiProductV5 ApiProduct
        {
            get{ return apiProduct;}
        }
        
        public ApiTagV5 ApiTag
        {
            get{ return apiTag;}
        }
        public ApiThirdCalendarV5 ApiThirdCalendar
        {
            get{ return apiThirdCalendar;}
        }
        public ApiThirdProgrammeV5 ApiThirdProgramme
        {
            get{ return apiThirdProgramme;}
        }
        public ApiUserV5 ApiUser
        {
            get{ return apiUser;}
        }
        
        public ApiWeatherV5 ApiWeather
        {
            get{ return apiWeather;}
        }               
    }

    /// <summary>
    /// Account operations: login, membership lookup, token check, logout and third-party account
    /// binding. Login and CheckToken write their outcome into CState.loginShare instead of
    /// returning it.
    /// </summary>
    public class ApiUserV5 : ApiBase
    {
        private readonly LocalDb localDb = new LocalDb();
        #region  登录接口
        /// <summary>
        /// 登录
        /// </summary>
        public bool Login(LoginShare loginShare,out string errtxt)
        {
            // Returns true only after the server data parsed into a login result and was copied
            // into CState.loginShare. Every other path returns false, with errtxt holding the
            // server message, a fixed notice for an empty reply, an exception message, or nothing
            // when the data parsed to null.
            errtxt = "";
            WriteLog.WriteOneDay("准备登录信息", "", 0);
            // Building the request also resets the shared avatar to the bundled default image, so
            // a skipped or failed download below leaves the default rather than a previous
            // account's picture.
            var dataLogin = GetHandleLoginInfo(loginShare);

            var result = PostUrlJson(EVersion.v5, EMethod.login, dataLogin);
            
            WriteLog.WriteOneDay("登录返回", $"{result}", 3);
            try
            {
                var login = JsonConvert.DeserializeObject<RootRtn>(result);
                if (login == null)
                {
                    errtxt = "服务端返回数据为空,请稍后再试";
                }
                else
                {                    
                    // A non-zero code counts as failure only when msg is non-blank; with a blank
                    // msg the reply is read as a success. If data is null, the ToString call on
                    // the next line throws and the catch below turns that into errtxt.
                    if(login.code != 0 && !string.IsNullOrWhiteSpace(login.msg))
                    {                        
                        errtxt = login.msg + ",请稍后再试";
                    }
                    else
                    {
                        var dataLoginRtn = JsonConvert.DeserializeObject<DataLoginRtn>(login.data.ToString());
                        if (dataLoginRtn != null)
                        {                                                                                                        
                            // These must be set before GetVipDays below runs, because it checks
                            // CState.loginShare.IsValid() before making its request.
                            CState.loginShare.token = dataLoginRtn.token;
                            CState.loginShare.myUid = dataLoginRtn.uid;
                            CState.loginShare.isExpire = false;
                            CState.loginShare.nickname = dataLoginRtn.open_nick;
                            CState.loginShare.login_type = dataLoginRtn.login_type;
                            CState.loginShare.enabled = true;
                            CState.loginShare.registerDays = dataLoginRtn.register_days;
                            
                            // A blank avatar URL keeps whatever url loginShare already held, and
                            // the download step below then uses that.
                            if (!string.IsNullOrWhiteSpace(dataLoginRtn.head_img_url))
                            {
                                CState.loginShare.url = dataLoginRtn.head_img_url;
                            }

                            MemoryWriter.WriteLoginData(CState.loginShare.myUid, CState.loginShare.token);
                            // Passing false means a failed membership request still yields a
                            // zeroed record, so the three membership fields are overwritten
                            // instead of keeping values from an earlier session; null comes back
                            // only if IsValid rejects the state just set.
                            var viData = GetVipDays(false);
                            if (viData != null)
                            {
                                CState.loginShare.mVipDays = viData.vip_days;
                                CState.loginShare.mHasRechargeRecord = viData.has_recharge_record;
                                CState.loginShare.expiration_date=viData.expiration_date;
                            }
                            //下载头像
                            if (!string.IsNullOrWhiteSpace(CState.loginShare.url))
                            {
                                var imageDirPath = GetDocumentPath() + @"\Image";
                                if (!Directory.Exists(imageDirPath))
                                {
                                    Directory.CreateDirectory(imageDirPath);
                                }
                                try
                                {
                                    // The file name is the current time to the second; if such a
                                    // file already exists the download is skipped and headImg
                                    // keeps the default. The temporary file is deleted after
                                    // conversion, and any download or decode error is swallowed so
                                    // the login still succeeds.
                                    var imageName = System.DateTime.Now.ToString("yyyyMMddhhmmss") + ".jpg";
                                    var filepath = Path.Combine(imageDirPath, imageName);
                                    if (!File.Exists(filepath))
                                    {
                                        var webClient = new WebClientEx(6000);
                                        webClient.DownloadFile(CState.loginShare.url, filepath);
                                        CState.loginShare.headImg = CvtBmpToBsh(new System.Drawing.Bitmap(filepath));
                                        File.Delete(filepath);
                                    }
                                }
                                catch (Exception)
                                {
                                }

                            }

                            WriteLog.WriteOneDay("登录成功","",0);
                            return true;
                        }
    
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged and surfaced through errtxt; fields already written to
                // CState.loginShare before the exception stay as they are.
                WriteLog.WriteOneDay("登录异常", e.Message, 0);
                errtxt = e.Message;
            }                              
            return false;
        }
        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <param name="isUpdate"></param>
        /// <returns></returns>
        public VipDaysRtn GetVipDays(bool isUpdate=false)
        {
            // Returns null without any request when the login state is invalid, whatever isUpdate
            // is.
            if (!CState.loginShare.IsValid())
            {
                return null;
            }    
            // A malformed reply throws from DeserializeObject, and nothing in this method catches
            // it.
            var dataLoginRtn = JsonConvert.DeserializeObject<RootRtn<VipDaysRtn>>(PostUrlJson<string>(EVersion.v5, EMethod.vip_days, null));
            if(dataLoginRtn!=null && dataLoginRtn.data!=null)
            {
                return dataLoginRtn.data;
            }

            // When the request gave no data, isUpdate true returns null, letting the caller tell a
            // failure apart from zero days; false returns a zeroed record with a blank expiration
            // date.
            if (isUpdate)
            {
                return null;
            }
            return new VipDaysRtn { vip_days = 0, has_recharge_record = 0 ,expiration_date=""};
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <returns></returns>
        public bool? CheckToken(out int code)
        {
            // The nullable result is never null here: it is false only when the data object parsed
            // and its Checked was anything but "1", and true in every other case, including an
            // empty reply, missing data and any exception. code holds the reply's code once the
            // envelope parsed and stays 0 otherwise.
            code = 0;
            try
            {
                var result = PostUrlJson<string>(EVersion.v5, EMethod.check_token, null);

              
                // bTokenVerify is cleared first and set true only once the data object parsed, so
                // it tells whether the server actually gave a verdict, as opposed to the default
                // true returned on the other paths.
                CState.loginShare.bTokenVerify = false;
                if (string.IsNullOrWhiteSpace(result))
                {
                    return true;
                }
                var login = JsonConvert.DeserializeObject<RootRtn>(result);

                if (login != null)
                {
                    code = login.code;
                    if (login.data != null)
                    {
                        var data = JsonConvert.DeserializeObject<TokenRtnCheck>(login.data.ToString());

                        if (data != null)
                        {
                            if (data.Checked == "1")
                            {
                                CState.loginShare.bTokenVerify = true;
                                // A confirmed token is written out again together with the current
                                // uid.
                                MemoryWriter.WriteLoginData(CState.loginShare.myUid, CState.loginShare.token);
                                return true;
                            }
                            CState.loginShare.bTokenVerify = true;
                            return false;                          
                        }
                    }
                    else
                    {
                        return true;
                    }
                }         
            }
            catch (Exception)
            {
                return true;
            }

            return true;
           
        }
        /// <summary>
        /// 退出登录
        /// </summary>
        public bool Logout(out string errtxt)
        {            
            // Sends an empty JsonBase to the user delete method and returns true only for code 0.
            // An exception is logged and its message returned in errtxt; an unparsed or non-zero
            // reply returns false with errtxt empty. CState.loginShare is not changed here.
            errtxt = "";

            var userGroup = new JsonBase();

            try
            {
                var listGroup = PostUrlJson(EVersion.v5, EClass.user, EMethod.delete, userGroup);
                var login = JsonConvert.DeserializeObject<CommRtnOther>(listGroup);
                if (login != null)
                {                  
                    if (login.code == 0)
                    {  
                         
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog.Write("login", e);
                errtxt = e.Message;
                return false;
            }
            return false;
        }

        /// <summary>
        /// 登录授权方式列表
        /// </summary>
        /// <returns></returns>
        public CommRtnOther LoginAuthList()
        {
            var userGroup = new JsonBase();
            var retStr = PostUrlJson(EVersion.v5, EClass.login_auth, EMethod.list, userGroup);
            // An empty reply gives null; malformed JSON throws to the caller.
            if (string.IsNullOrWhiteSpace(retStr))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<CommRtnOther>(retStr);
        }

        /// <summary>
        /// 查询登录授权是否已经绑定
        /// </summary>
        public bool LoginAuthQuery(string openType)
        {
            var loginShare = new Str<string>(openType);
            var login = JsonConvert.DeserializeObject<CommRtnOther>(PostUrlJson(EVersion.v5, EClass.login_auth, EMethod.get, loginShare));
            // The cast needs data to be a JSON boolean; the result is true only for code 0 with
            // data true.
            if (login != null && login.code == 0 && (bool)login.data == true)
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// 登录绑定接口
        /// </summary>
        public bool LoginAuthBind(LoginShare loginShare, out string errtxt, out int code)
        {
            errtxt = "";
            // code stays -1 and errtxt falls back to the ServerDbMsg resource when the reply could
            // not be parsed; a parsed failure copies the server's code and msg, still using the
            // resource text when msg is empty.
            code = -1;
            var dataLogin = GetHandleBindInfo(loginShare);
            var login = JsonConvert.DeserializeObject<CommRtnOther>(PostUrlJson(EVersion.v5, EClass.login_auth, EMethod.bind, dataLogin));

            if (login != null && login.code == 0)
            {
                return true;
            }

            if (login != null)
            {
                errtxt = login.msg;
                code = login.code;
            }   
            if (string.IsNullOrEmpty(errtxt))
            {
                errtxt = Utils.ResourceUtils.GetResource("ServerDbMsg");
            }

            return false;
        }
        
        /// <summary>
        /// 解绑接口
        /// </summary>
        public void LoginAuthUnBind(string openType)
        {
            // Each unbind sends a fresh Guid as nonce; the reply is not read, so callers get no
            // sign of failure.
            object info = new { open_type = openType, nonce = Guid.NewGuid() };
            PostUrlJson(EVersion.v5, EClass.login_auth, EMethod.unbind, info);
        }
                
        //组装登录数据  
        private RootLogin GetHandleLoginInfo(LoginShare userShare)
        {
            // Login requests send a null nonce, unlike the bind request built below. The MAC is
            // the first address from GetMacByIPConfig, or empty when it returns none.
            var rootLogin = new RootLogin
            {
                mac_addr = GetMacByIPConfig().Count>0 ? GetMacByIPConfig()[0] : "",
                m_type = "",
                operater_info = "",
                net_info = "",
                system_info = RuntimeInformation.OSDescription,
                open_type = userShare.eTypeLogin.ToString(),
                client_type = "pc",
                client_ver = CState.versionAndType,
                nonce=null,
            };
            var dataLogin = new DataLogin();
            // Only the fields of the chosen login type are filled; types not listed, such as none,
            // send an empty data object. For example weixin sends its code and switches
            // client_type to "pc2", while mail sends address and password.
            switch (userShare.eTypeLogin)
            {
                case ETypeLoginNew.weixin:
                    rootLogin.client_type = "pc2";
                    dataLogin.code = userShare.mlogin.code;
                    break;
                case ETypeLoginNew.mail:
                    dataLogin.mail = userShare.mlogin.mail;
                    dataLogin.passwd = userShare.mlogin.passwd;
                    break;
                case ETypeLoginNew.facebook:
                    dataLogin.code = userShare.mlogin.code;
                    break;
                // google and qq send the third-party identity (open_id, nickname, union_id)
                // instead of a code.
                case ETypeLoginNew.google:
                case ETypeLoginNew.qq:
                    dataLogin.open_id = userShare.mlogin.open_id;
                    dataLogin.open_nick = userShare.mlogin.open_nick;
                    dataLogin.union_id = userShare.mlogin.union_id;
                    break;
                case ETypeLoginNew.huawei:
                    dataLogin.code = userShare.mlogin.code;
                    break;
                case ETypeLoginNew.microsoft:
                    dataLogin.code = userShare.mlogin.code;
                    break;
                case ETypeLoginNew.apple:
                    dataLogin.code = userShare.mlogin.code;
                    break;
            }
            rootLogin.data = dataLogin;
            
            CState.loginShare.headImg = CvtBmpToBsh(Properties.Resources.Nuser);
            return rootLogin;
        }        

        //组装登录授权数据  
        private RootLogin GetHandleBindInfo(LoginShare userShare)
        { 
            // Same request layout and per-type data as GetHandleLoginInfo, except that each call
            // sets a fresh Guid nonce and the shared avatar is left untouched.
            var rootLogin = new RootLogin
            {
                mac_addr = GetMacByIPConfig().Count>0 ? GetMacByIPConfig()[0] : "",
                m_type = "",
                operater_info = "",
                net_info = "",
                system_info = RuntimeInformation.OSDescription,
                open_type = userShare.eTypeLogin.ToString(),
                client_type = "pc",
                client_ver = CState.versionAndType,
                nonce=Guid.NewGuid().ToString(),
            };
            var dataLogin = new DataLogin();
            switch (userShare.eTypeLogin)
            {
                case ETypeLoginNew.weixin:
                    rootLogin.client_type = "pc2";
                    dataLogin.code = userShare.mlogin.code;
                    break;
                case ETypeLoginNew.mail:
                    dataLogin.mail = userShare.mlogin.mail;
                    dataLogin.passwd = userShare.mlogin.passwd;
                    break;
                case ETypeLoginNew.facebook:
                    dataLogin.code = userShare.mlogin.code;
                    break;
                case ETypeLoginNew.google:
                case ETypeLoginNew.qq:
                    dataLogin.open_id = userShare.mlogin.open_id;
                    dataLogin.open_nick = userShare.mlogin.open_nick;
                    dataLogin.union_id = userShare.mlogin.union_id;
                    break;
                case ETypeLoginNew.huawei:
                    dataLogin.code = userShare.mlogin.code;
                    break;
                case ETypeLoginNew.microsoft:
                    dataLogin.code = userShare.mlogin.code;
                    break;
                case ETypeLoginNew.apple:
                    dataLogin.code = userShare.mlogin.code;
                    break;
            }
            rootLogin.data = dataLogin;
            
            return rootLogin;
        }
        

        #endregion
    }
    
    /// <summary>
    /// Weather calls catch every exception: failures return null and set IsRetryable. Both methods
    /// write the same property, so it reflects only the most recent call on this instance.
    /// </summary>
    public class ApiWeatherV5 : ApiBase
    {
        #region 和风天气请求，不会报错
        /// <summary>
        /// 获取指定位置的近十五天天气
        /// </summary>
        public List<ModelWeather> GetWeatherList(string postion)
        {
            try
            {
                var data = new PositionStr<string>(postion);
                var result = PostUrlJson(EVersion.v5, EClass.weather, EMethod.getlist, data, 15000);
                // An empty reply is treated as transient, so the caller may try again.
                if (string.IsNullOrEmpty(result))
                {
                    IsRetryable = true;
                    return null;
                }
                List<ModelWeather> daylyData = null;
                var root = JsonConvert.DeserializeObject<RootRtn>(result);
                // Code 0 counts as success even when data is null, in which case the method
                // returns null with IsRetryable true.
                if (root != null && root.code == 0)
                {
                    if (root.data != null)
                    {
                        // Ignoring nulls and unknown members lets null values, or fields the model
                        // lacks, pass without throwing.
                        var settings = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        daylyData = JsonConvert.DeserializeObject<List<ModelWeather>>(root.data.ToString(), settings);
                    }
                    IsRetryable = true;
                }
                else
                {
                    // Only a business error code, or a reply that parsed to null, sets IsRetryable
                    // false; root can be null here, hence the null-conditional access in the log
                    // line.
                    IsRetryable = false;
                    WriteLog.Write("ApiWeatherV5.GetWeatherList", $"服务端业务错误: code={root?.code}, msg={root?.msg}");
                }
                return daylyData;
            }
            catch (Exception e)
            {
                // Network and parse exceptions count as retryable.
                IsRetryable = true;
                WriteLog.Write("ApiWeatherV5.GetWeatherList", e);
                return null;
            }
        }
        /// <summary>
        /// 获取指定位置的实时天气
        /// </summary>
        public ModelWeather GetNowWeather(string postion)
        {
            try
            {
                var data = new PositionStr<string>(postion);
                var result = PostUrlJson(EVersion.v5, EClass.weather, EMethod.getnow, data, 15000);
                if (string.IsNullOrEmpty(result))
                {
                    IsRetryable = true;
                    return null;
                }
                ModelWeather weather = null;
                var root = JsonConvert.DeserializeObject<RootRtn>(result);
                if (root != null && root.code == 0)
                {
                    if (root.data != null)
                    {
                        var settings = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        weather = JsonConvert.DeserializeObject<ModelWeather>(root.data.ToString(), settings);
                    }
                    IsRetryable = true;
                }
                else
                {
                    // Same retry rules as GetWeatherList: a server-side business error is the only
                    // case reported as not retryable.
                    IsRetryable = false;
                    WriteLog.Write("ApiWeatherV5.GetNowWeather", $"服务端业务错误: code={root?.code}, msg={root?.msg}");
                }
                return weather;
            }
            catch (Exception e)
            {
                IsRetryable = true;
                WriteLog.Write("ApiWeatherV5.GetNowWeather", e);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Starts true, so a caller checking before any request has run sees retrying as allowed.
        /// </summary>
        public bool IsRetryable { get; private set; } = true;
    }


    /// <summary>
    /// Schedule downloads; each method first requires a valid login state in CState.loginShare.
    /// </summary>
    public class ApiThirdProgrammeV5 : ApiBase
    {
        /// <summary>
        /// 获取所有日程计划数据
        /// </summary>
        public bool GetAllCalendarProgramme(out List<ModelSchedule> scheduleList)
        {
            // Returns false with a null list only when the login state is invalid; once a request
            // is made the result is true, and a null list means the server reported an error or
            // sent no data.
            scheduleList = null;
            if (!CState.loginShare.IsValid())
            {
                return false;
            }
            var scheduleV4 = new JsonBase();
            // The compressed request is tried first; an empty reply or any parse failure falls
            // back to the plain getlist request.
            var retString = PostUrlJsonByCompress(EVersion.v5, EClass.programme, EMethod.getlistByCompress, scheduleV4);
            
                if (string.IsNullOrEmpty(retString))
                {                
                   return GetAllCalendarProgrammeNormal(out scheduleList);
                }
                    try
                    {
                        var login = JsonConvert.DeserializeObject<RootRtn>(retString);
                        if (login != null && login.code == 0)
                        {

                            if (login.data != null)
                            {
                                var settings = new JsonSerializerSettings
                                {
                                    NullValueHandling = NullValueHandling.Ignore,
                                    MissingMemberHandling = MissingMemberHandling.Ignore
                                };
                                scheduleList = JsonConvert.DeserializeObject<List<ModelSchedule>>(login.data.ToString(), settings);
                            }
                        }
                        return true;
                    }
                    catch
                    {
                        // A failed parse discards any partial list, because the fallback resets
                        // scheduleList to null before its own request.
                        return GetAllCalendarProgrammeNormal(out scheduleList);
                    }
            
        
        }
        /// <summary>
        /// Plain-request fallback: returns true whatever the reply, and parse exceptions are not
        /// caught here but go to the caller.
        /// </summary>
        bool GetAllCalendarProgrammeNormal(out List<ModelSchedule> scheduleList)
        {
            scheduleList = null;
            var scheduleV4 = new JsonBase();
            var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.programme, EMethod.getlist, scheduleV4,15000));
             if (result != null && result.code == 0)
               {
                
                   if (result.data != null)
                   {
                       var settings = new JsonSerializerSettings
                       {
                           NullValueHandling = NullValueHandling.Ignore,
                           MissingMemberHandling = MissingMemberHandling.Ignore
                       };
                       scheduleList = JsonConvert.DeserializeObject<List<ModelSchedule>>(result.data.ToString(), settings);
                   }                
               }
            return true;
        }


        /// <summary>
        /// 获取特定ID的任务数据
        /// </summary>
        public List<ModelSchedule> GetCalendarProgrammeById(string calendarId)
        {
            // Returns null for an invalid login state, a non-zero code or missing data; otherwise
            // the tasks belonging to calendarId.
            List<ModelSchedule> scheduleList = null;
            if (!CState.loginShare.IsValid())
            {
                return scheduleList;
            }    
            var schedule = new CommonIdStr<string>(calendarId);
            var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.programme, EMethod.getlistById, schedule,15000));
             if (result != null && result.code == 0)
              {
                
                   if (result.data != null)
                   {
                       var settings = new JsonSerializerSettings
                       {
                           NullValueHandling = NullValueHandling.Ignore,
                           MissingMemberHandling = MissingMemberHandling.Ignore
                       };
                       scheduleList = JsonConvert.DeserializeObject<List<ModelSchedule>>(result.data.ToString(), settings);
                   } 
               }

            return scheduleList;
        }
    }

}
