/*
 * Manages third-party calendar accounts for the signed-in user through the v5 calendar endpoints:
 * list, create, update, delete, sync all and sync by id. Each method first checks the shared login
 * state and returns false or null when it is invalid. Create and update send the account, password
 * and server_url held on the model. On success they copy the server's sync_state and modify_time
 * back onto the caller's object. The list and sync calls pass larger numeric arguments to
 * PostUrlJson (15000 and 90000) than the default call form.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using LorroRix.Common;
using LorroRix.EnumClass;
using LorroRix.Model;
using LorroRix.Module;

namespace LorroRix.Api
{
    /// <summary>
    /// 第三方日历管理
    /// </summary>
    public class ApiThirdCalendarV5 : ApiBase
    {
        /// <summary>
        /// 获取所有日历管理
        /// </summary>
        /// <param name="calendarList"></param>
        /// <returns></returns>
        public bool GetAllCalendarManagement(out List<ModelCalendar> calendarList)
        {
            // Returns false only for an invalid login. Any exception is logged and the method
            // still returns true with calendarList null, so callers must null-check the list.
            calendarList = null;
            if (!CState.loginShare.IsValid())
                return false;

            try
            {
                var queryCondition = new { };
                var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.calendar, EMethod.getlist, queryCondition, 15000));
                if (result != null && result.code == 0 && result.data != null)
                {
                    JsonSerializerSettings setting = new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    };

                    // The data field must be a JSON array of calendars. The serializer settings
                    // skip JSON nulls and ignore server fields with no matching property.
                    calendarList = JsonConvert.DeserializeObject<List<ModelCalendar>>(result.data.ToString(), setting);
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("CalendarAPI.GetAllCalendarManagement", ex);
            }
            return true;
        }

        /// <summary>
        /// 新建日历管理
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool CreateCalendarManagement(ModelCalendar item)
        {
            if (!CState.loginShare.IsValid())
                return false;

            // Sends type and create_time, which the update call omits. A fresh authorize GUID is
            // generated for every request.
            var model = new
            {
                calendar_id = item.calendar_id,
                calendar_name = item.calendar_name,
                type = item.type,
                account = item.account,
                password = item.password,
                server_url = item.server_url,
                color = item.color,
                create_time = item.create_timeEx.ToDateTimeStr(),
                modify_time = item.modify_timeEx.ToDateTimeStr(),
                authorize = Guid.NewGuid()
            };

            var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.calendar, EMethod.create, model));
            if (result != null && result.code == 0 && result.data != null)
            {
                //回填服务端的相应字段
                var rtnModel = JsonConvert.DeserializeObject<ModelCalendar>(result.data.ToString());
                // The caller's item is changed in place. Only the string modify_time is refreshed
                // from the server, not modify_timeEx.
                item.sync_state = rtnModel.sync_state;
                item.modify_time = rtnModel.modify_time;

                return true;
            }

            return false;
        }

        /// <summary>
        /// 修改日历管理
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool UpdateCalendarManagement(ModelCalendar item)
        {
            if (!CState.loginShare.IsValid())
                return false;

            // The calendar type cannot be changed through this call because the payload has no
            // type field.
            var model = new
            {
                calendar_id = item.calendar_id,
                calendar_name = item.calendar_name,
                account = item.account,
                password = item.password,
                server_url = item.server_url,
                color = item.color,
                modify_time = item.modify_timeEx.ToDateTimeStr(),
                authorize = Guid.NewGuid()
            };

            // There is no try/catch. A malformed reply, or data that cannot map to ModelCalendar,
            // throws to the caller instead of returning false.
            var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.calendar, EMethod.update, model));
            if (result != null && result.code == 0 && result.data != null)
            {
                //回填服务端的相应字段
                var rtnModel = JsonConvert.DeserializeObject<ModelCalendar>(result.data.ToString());
                item.sync_state = rtnModel.sync_state;
                item.modify_time = rtnModel.modify_time;
                return true;
            }

            return false;

        }

        /// <summary>
        /// 删除日历管理
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public JObject DeleteCalendarManagement(ModelCalendar item)
        {
            if (!CState.loginShare.IsValid())
                return null;

            // Returns null for an invalid login, an empty reply or a non-zero code. Otherwise it
            // returns the data object parsed as a JObject.
            var model = new
            {
                calendar_id = item.calendar_id,
                modify_time = item.modify_timeEx.ToDateTimeStr(),
                authorize = Guid.NewGuid()
            };

            string result = PostUrlJson(EVersion.v5, EClass.calendar, EMethod.delete, model);
            if (string.IsNullOrEmpty(result))
                return null;

            var rtnObj = JsonConvert.DeserializeObject<RootRtn>(result);

            //返回data对象
            if (rtnObj != null && rtnObj.code == 0 && rtnObj.data != null)
                return JObject.Parse(rtnObj.data.ToString());

            return null;
        }

        /// <summary>
        /// 同步所有日历
        /// </summary>
        /// <returns></returns>
        public bool SyncAllCalendar()
        {
            if (!CState.loginShare.IsValid())
                return false;

            var model = new
            {
                authorize = Guid.NewGuid()
            };

            // Passes 90000 to PostUrlJson, the largest value in these calls. Success needs only
            // code 0; the data field is not read.
            var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.calendar, EMethod.sync_all, model, 90000));
            if (result != null && result.code == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 同步指定日历
        /// </summary>
        /// <returns></returns>
        public bool SyncCalendarById(string calendar_id)
        {
            if (!CState.loginShare.IsValid())
                return false;

            var model = new
            {
                calendar_id = calendar_id,
                authorize = Guid.NewGuid()
            };

            // Syncs one calendar with the same 15000 value the list call uses. Success is code 0,
            // and no data is read back.
            var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.calendar, EMethod.syncbyid, model, 15000));
            if (result != null && result.code == 0)
            {
                return true;
            }

            return false;
        }
    }
}
