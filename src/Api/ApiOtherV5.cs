/*
 * Wraps v5 service calls that don't check the shared login state: server time, version lookup and
 * check, recent notices, holidays, an activation ping and crash reports. Most calls post an empty
 * or small anonymous object through ApiBase's PostUrlJson, deserialize the reply into a response
 * envelope, and read its data field only when code is 0. Failures are handled differently per
 * method. Some return null or false from a catch. The list methods let exceptions reach the
 * caller. The crash report swallows them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LorroRix.EnumClass;
using LorroRix.Helper;
using LorroRix.Model;
using LorroRix.Module;

namespace LorroRix.Api
{
    /// <summary>
    /// 其他接口（版本二）
    /// </summary>
    public class ApiOtherV5 : ApiBase
    {
        /// <summary>
        /// Returns null in every failure case: an exception, a null reply, a non-zero code, missing
        /// data, or data text that DateTime.TryParse rejects under the current culture.
        /// </summary>
        public DateTime? GetServerTime()
        {
            // An empty anonymous object serializes as {}, so the request carries no parameters.
            var model = new { };
            try
            {
                var result = JsonConvert.DeserializeObject<CommRtnOther>(PostUrlJson(EVersion.v5, EMethod.server_time, model));
                if (result != null && result.code == 0 && result.data != null && DateTime.TryParse(result.data.ToString(), out DateTime dt))
                {
                    return dt;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Any exception from the request or either deserialization is logged under "get_version"
        /// and turns into null. A non-zero code also leaves the result null.
        /// </summary>
        public ModelVersion GetVersion()
        {
            ModelVersion mVersion = null;
            try
            {
                var model = new { };
                var result = JsonConvert.DeserializeObject<CommRtnOther>(PostUrlJson(EVersion.v5, EClass.version, EMethod.get, model));
                if (result != null && result.code == 0)
                {
                    // JSON nulls are skipped, so they leave the model's default values in place,
                    // and server fields with no matching property are ignored rather than raising
                    // an error.
                    JsonSerializerSettings setting = new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    };

                    mVersion = JsonConvert.DeserializeObject<ModelVersion>(result.data.ToString(), setting);
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("get_version", ex);
                return null;
            }
            return mVersion;
        }

        /// <summary>
        /// Same flow as GetVersion, but it uses the check method of the version class and also
        /// requires a non-null data field before deserializing.
        /// </summary>
        public ModelVersionCheck CheckVersion()
        {
            ModelVersionCheck mVersion = null;
            try
            {
                var model = new { };
                var result = JsonConvert.DeserializeObject<CommRtnOther>(PostUrlJson(EVersion.v5, EClass.version, EMethod.check, model));
                if (result != null && result.code == 0 && result.data != null)
                {
                    JsonSerializerSettings setting = new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    };

                    mVersion = JsonConvert.DeserializeObject<ModelVersionCheck>(result.data.ToString(), setting);
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("check_version", ex);
                return null;
            }
            return mVersion;
        }

        /// <summary>
        /// 获取最近几条公告
        /// </summary>
        /// <returns></returns>
        public List<ModelNotice> GetNoticeList()
        {
            List<ModelNotice> mList = null;

            var model = new { };
            // An empty or null reply returns null at once. There is no try/catch, so malformed
            // JSON in the reply reaches the caller as an exception.
            string result = PostUrlJson(EVersion.v5, EClass.notice, EMethod.getlist, model);
            if (string.IsNullOrEmpty(result))
                return mList;

            var rtnObj = JsonConvert.DeserializeObject<RootRtn>(result);

            //返回data对象
            if (rtnObj != null && rtnObj.code == 0 && rtnObj.data != null)
            {
                JsonSerializerSettings setting = new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                // The data field must hold a JSON array; a null list here means the request failed
                // or the code was non-zero.
                mList = JsonConvert.DeserializeObject<List<ModelNotice>>(rtnObj.data.ToString(), setting);
            }
            return mList;
        }

        /// <summary>
        /// 获取节假日列表
        /// </summary>
        /// <returns></returns>
        public List<ModelHoliday> GetHolidayList()
        {
            List<ModelHoliday> mList = null;

            var model = new { };
            // Same flow as GetNoticeList, but it targets the holiday class and deserializes into
            // holiday models.
            string result = PostUrlJson(EVersion.v5, EClass.holiday, EMethod.getlist, model);
            if (string.IsNullOrEmpty(result))
                return mList;

            var rtnObj = JsonConvert.DeserializeObject<RootRtn>(result);

            //返回data对象
            if (rtnObj != null && rtnObj.code == 0 && rtnObj.data != null)
            {
                JsonSerializerSettings setting = new JsonSerializerSettings()
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                mList = JsonConvert.DeserializeObject<List<ModelHoliday>>(rtnObj.data.ToString(), setting);
            }
            return mList;
        }

        /**
         * 
         * 激活码统计
         * 
         * **/
        public bool ReportActivate()
        {
            try
            {
                // Issues a GET to the normal base URL first and tries the server-IP URL only when
                // that returns false. If the first call throws, the second is not attempted: the
                // catch logs under "activate" and returns false.
                bool isOk = MyHttpHelper.HttpGetOk(ApiBase.GetUrl() + "/v5/web/activate");
                if (!isOk)
                {
                    //接口服务器地址回退
                    isOk = MyHttpHelper.HttpGetOk(ApiBase.GetServerIpUrl() + "/v5/web/activate");
                }
                return isOk;
            }
            catch (Exception ex)
            {
                WriteLog.Write("activate", ex);
                return false;
            }
        }

        public void SubmitCrashReport(string title, string content)
        {
            try
            {
                // The payload adds the runtime OS description and a fixed type of "pc" to the
                // caller's title and content.
                var sendModel = new
                {
                    title = title,
                    content = content,
                    os = RuntimeInformation.OSDescription,
                    type = "pc"
                };

                // The reply is ignored and any exception is swallowed, so a failed submit never
                // interrupts the caller.
                ApiBase.PostUrlJson(EVersion.v5, EClass.crash, EMethod.submit, sendModel);
            }
            catch
            {
                //如果失败，静默
            }
        }
    }
}
