/*
 * Wraps the v5 to-do list endpoints: loading all lists, building a display table of deleted lists,
 * and sending create, update, done, recover, delete, stick and unstick changes. Both reads try the
 * compressed endpoint first. On a parse exception, and in GetAllList also on an empty reply, they
 * repeat the request through a private uncompressed method that fills the same output. Each write
 * method checks the shared login in CState.loginShare, posts an anonymous object as JSON and
 * returns the reply's data as a JObject, or null when login fails, the reply is empty or the code
 * is nonzero. Replies are unwrapped from RootRtn, whose code must be 0 and whose data is turned
 * back into text and deserialized into ModelList items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using LorroRix.Common;
using LorroRix.EnumClass;
using LorroRix.Local;
using LorroRix.Model;
using LorroRix.Module;
using LorroRix.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorroRix.Api
{
    /// <summary>
    /// 待办列表的相关操作;--日程归集到此文件
    /// </summary>
    public class ApiListV5 : ApiBase
    {
        #region == 查询 =========================================

        /// <summary>
        /// Returns false only when the shared login is invalid. Otherwise it returns true even when
        /// the server reports a nonzero code, in which case dicModel stays null. A true result with
        /// a null dicModel therefore means neither attempt produced a usable reply.
        /// </summary>
        public bool GetAllList(out Dictionary<string, ModelList> dicModel)
        {
            // Set first because an out parameter must be assigned on every return path, including
            // the early false return.
            dicModel = null;
            if (!CState.loginShare.IsValid())
            {
                return false;
            }
            //
            var reqCondition = GetQueryCondition(); //json格式请求
            //
            string jsonStr = PostUrlJsonByCompress(EVersion.v5, EClass.list, EMethod.getCompress, reqCondition);
            // An empty compressed reply is not treated as an error: the same query goes to the
            // uncompressed get endpoint, and that call's result and dictionary are returned
            // directly.
            if (string.IsNullOrEmpty(jsonStr))
            {
                return GetAllListNormal(out dicModel);
            }
            //
            try
            {
                // Any exception from here on, such as a malformed data array, is swallowed by the
                // catch below and triggers the uncompressed retry.
                RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
                if (rtn != null && rtn.code == 0)
                {
                    // The dictionary is created as soon as the code is 0, so a successful reply
                    // with null data yields an empty dictionary rather than null.
                    dicModel = new Dictionary<string, ModelList>();
                    if (rtn.data != null)
                    {
                        // data is held as a JSON token, so it is turned back into text and parsed
                        // again as a list of ModelList.
                        List<ModelList> listModel = JsonConvert.DeserializeObject<List<ModelList>>(rtn.data.ToString());
                        foreach (ModelList item in listModel)
                        {
                            // The raw time strings become the nullable ...Ex fields, which the
                            // write methods below later send back through TimeCov.
                            item.create_timeEx = GetDateVale(item.create_time);
                            item.modify_timeEx = GetDateVale(item.modify_time);
                            item.stick_timeEx = GetDateVale(item.stick_time);
                            //
                            if (!dicModel.ContainsKey(item.list_id))
                            {
                                // The first item with a given list_id wins; later duplicates are
                                // skipped and never get uid stamped. Example: items A and B both
                                // with id 7 yield one entry holding A.
                                item.uid = CState.loginShare.myUid;
                                dicModel.Add(item.list_id, item);
                            }
                        }
                    }
                }
            }
            catch
            {
                // The fallback reassigns dicModel, discarding any entries the failed parse had
                // already added. Its own exceptions are not caught and escape to the caller from
                // inside this catch block.
                GetAllListNormal(out dicModel);
            }
            // Reached after either path, so true here only means the login check passed.
            return true;
        }

        /// <summary>
        /// Runs the same query and item processing as GetAllList against the uncompressed get
        /// endpoint, with no try/catch. It returns true in every case, so its caller learns of a
        /// failed reply only from dicModel being null.
        /// </summary>
        private bool GetAllListNormal(out Dictionary<string, ModelList> dicModel)
        {
            dicModel = null;
            var reqCondition = GetQueryCondition(); //json格式请求
            //
            string _jsonStr = PostUrlJson(EVersion.v5, EClass.list, EMethod.get, reqCondition);
            RootRtn _rtn = JsonConvert.DeserializeObject<RootRtn>(_jsonStr);
            //
            if (_rtn != null && _rtn.code == 0)
            {
                dicModel = new Dictionary<string, ModelList>();
                if (_rtn.data != null)
                {
                    List<ModelList> listModel = JsonConvert.DeserializeObject<List<ModelList>>(_rtn.data.ToString());
                    foreach (ModelList item in listModel)
                    {
                        item.create_timeEx = GetDateVale(item.create_time);
                        item.modify_timeEx = GetDateVale(item.modify_time);
                        item.stick_timeEx = GetDateVale(item.stick_time);
                        //
                        if (!dicModel.ContainsKey(item.list_id))
                        {
                            item.uid = CState.loginShare.myUid;
                            dicModel.Add(item.list_id, item);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 取待办已删除列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllDeleteList()
        {
            // Builds a 13-column all-string table for display, with Chinese headers when
            // CState.sysLanguage is true and English ones otherwise. The row arrays below must
            // follow this column order.
            var dt = new DataTable();
            if (CState.sysLanguage)
            {
                dt.Columns.Add("创建时间", typeof(string));
                dt.Columns.Add("编辑时间", typeof(string));
                dt.Columns.Add("完成时间", typeof(string));
                dt.Columns.Add("内容", typeof(string));
                dt.Columns.Add("描述", typeof(string));
                dt.Columns.Add("地点", typeof(string));
                dt.Columns.Add("开始时间", typeof(string));
                dt.Columns.Add("结束时间", typeof(string));
                dt.Columns.Add("全天", typeof(string));
                dt.Columns.Add("提醒日期", typeof(string));
                dt.Columns.Add("提醒时间", typeof(string));
                dt.Columns.Add("状态", typeof(string));
                dt.Columns.Add("标签", typeof(string));
            }
            else
            {
                dt.Columns.Add("CreateTime", typeof(string));
                dt.Columns.Add("ModifyTime", typeof(string));
                dt.Columns.Add("DoneTime", typeof(string));
                dt.Columns.Add("Content", typeof(string));
                dt.Columns.Add("Describe", typeof(string));
                dt.Columns.Add("Location", typeof(string));
                dt.Columns.Add("StartTime", typeof(string));
                dt.Columns.Add("EndTime", typeof(string));
                dt.Columns.Add("AllDay", typeof(string));
                dt.Columns.Add("RemindDate", typeof(string));
                dt.Columns.Add("RemindTime", typeof(string));
                dt.Columns.Add("State", typeof(string));
                dt.Columns.Add("Tag", typeof(string));
            }
            //
            var reqCondition = new //json格式请求
            {
                State = 2,
                ModifyTime = "2016-06-06 06:00:00"
            };

            // Uses a fixed State and ModifyTime filter instead of GetQueryCondition. An empty
            // reply returns the table with columns but no rows and, unlike GetAllList, makes no
            // fallback request.
            string jsonStr = PostUrlJsonByCompress(EVersion.v5, EClass.list, EMethod.getCompress, reqCondition);
            if (string.IsNullOrEmpty(jsonStr))
            {
                return dt;
            }
            //
            try
            {
                // On any exception the catch below calls the uncompressed fallback, which appends
                // its rows to this same table.
                RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
                if (rtn != null && rtn.code == 0 && rtn.data != null)
                {
                    List<ModelList> listModel = JsonConvert.DeserializeObject<List<ModelList>>(rtn.data.ToString());
                    foreach (ModelList item in listModel)
                    {
                        item.create_timeEx = GetDateVale(item.create_time);
                        item.modify_timeEx = GetDateVale(item.modify_time);
                        item.done_timeEx = GetDateVale(item.done_time);
                        // Each date shows as an empty string when GetDateVale produced no value.
                        // Otherwise it is passed through TimeZoneUtils.ConversionTimeZone and
                        // shown as its date part only.
                        string createTimeStr = item.create_timeEx == null || !item.create_timeEx.HasValue ? string.Empty :
                            TimeZoneUtils.ConversionTimeZone(item.create_timeEx.Value).ToString("yyyy-MM-dd");
                        string modifyTimeStr = item.modify_timeEx == null || !item.modify_timeEx.HasValue ? string.Empty :
                            TimeZoneUtils.ConversionTimeZone(item.modify_timeEx.Value).ToString("yyyy-MM-dd");
                        string doneTimeStr = item.done_timeEx == null || !item.done_timeEx.HasValue ? string.Empty :
                            TimeZoneUtils.ConversionTimeZone(item.done_timeEx.Value).ToString("yyyy-MM-dd");
                        string listAllDayStr = string.Empty;
                        // Only the exact string "0" maps to No; any other value, including null or
                        // "1", maps to Yes.
                        if (item.list_all_day == "0")
                            listAllDayStr = CState.sysLanguage ? "否" : "No";
                        else
                            listAllDayStr = CState.sysLanguage ? "是" : "Yes";
                        // Every row gets the deleted label, because the state column reflects the
                        // request filter rather than a field of the item.
                        string deleteStateStr = CState.sysLanguage ? "已删除" : "Deleted";
                        // tag_list is stored as its JSON text, so a null list appears as the text
                        // null.
                        dt.Rows.Add(new object[] {
                            createTimeStr,
                            modifyTimeStr,
                            doneTimeStr,
                            item.content,
                            item.describe,
                            item.position,
                            item.list_begin_time,
                            item.list_end_time,
                            listAllDayStr,
                            item.remind_date,
                            item.remind_time,
                            deleteStateStr,
                            JsonConvert.SerializeObject(item.tag_list)});
                    }
                }
            }
            catch
            {
                // Rows added before the exception stay in the table, and the fallback appends its
                // own rows after them.
                GetAllDeleteListNormal(dt);
            }
            return dt;
        }

        /// <summary>
        /// Uncompressed counterpart of the parse in GetAllDeleteList, adding rows to the caller's
        /// table. It has no try/catch, so its exceptions escape from GetAllDeleteList's catch
        /// block.
        /// </summary>
        private void GetAllDeleteListNormal(DataTable dt)
        {
            var reqCondition = new //json格式请求
            {
                State = 2,
                ModifyTime = "2016-06-06 06:00:00"
            };
            //
            string jsonStr = PostUrlJson(EVersion.v5, EClass.list, EMethod.get, reqCondition);
            RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                List<ModelList> listModel = JsonConvert.DeserializeObject<List<ModelList>>(rtn.data.ToString());
                foreach (ModelList item in listModel)
                {
                    item.create_timeEx = GetDateVale(item.create_time);
                    item.modify_timeEx = GetDateVale(item.modify_time);
                    item.stick_timeEx = GetDateVale(item.stick_time);
                    // These dates are formatted directly, without the TimeZoneUtils conversion
                    // that the compressed path applies.
                    string createTimeStr = item.create_timeEx == null || !item.create_timeEx.HasValue ? string.Empty : item.create_timeEx.Value.ToString("yyyy-MM-dd");
                    string modifyTimeStr = item.modify_timeEx == null || !item.modify_timeEx.HasValue ? string.Empty : item.modify_timeEx.Value.ToString("yyyy-MM-dd");
                    string doneTimeStr = item.done_timeEx == null || !item.done_timeEx.HasValue ? string.Empty : item.done_timeEx.Value.ToString("yyyy-MM-dd");
                    //
                    string listAllDayStr = string.Empty;
                    if (item.list_all_day == "0")
                        listAllDayStr = CState.sysLanguage ? "否" : "No";
                    else
                        listAllDayStr = CState.sysLanguage ? "是" : "Yes";
                    string deleteStateStr = CState.sysLanguage ? "已删除" : "Deleted";
                    // Values follow the same 13-column order as the table built in
                    // GetAllDeleteList.
                    dt.Rows.Add(new object[] { createTimeStr, modifyTimeStr, doneTimeStr, item.content, item.describe, item.position, item.list_begin_time, item.list_end_time, listAllDayStr, item.remind_date, item.remind_time, deleteStateStr, JsonConvert.SerializeObject(item.tag_list)});
                }
            }
        }
        #endregion

        #region == 更改 =========================================

        /// <summary>
        /// 新增待办
        /// </summary>
        /// <returns></returns>
        public JObject CreateList(ModelList item)
        {
            // Every write method below follows this shape: a login check, an anonymous request
            // object, a post, then the data of a reply with code 0 parsed as a JObject. Any other
            // outcome returns null. Here the full item is sent, with times formatted by the
            // one-argument TimeCov.ToDateTimeStr, and each request carries a fresh GUID in rand.
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            //
            var reqCondition = new
            {
                list_id = item.list_id,
                content = item.content,
                checksum = item.checksum,
                create_time = TimeCov.ToDateTimeStr(item.create_timeEx),
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx),
                done_time = TimeCov.ToDateTimeStr(item.done_timeEx),
                stick_time = TimeCov.ToDateTimeStr(item.stick_timeEx),
                state = item.state,
                plan_id = item.plan_id,
                tag_list = item.tag_list,
                target_date = item.target_date,
                remind_date = item.remind_date,
                remind_time = item.remind_time,
                list_begin_time = item.list_begin_time,
                list_end_time = item.list_end_time,
                list_all_day = item.list_all_day,
                describe = item.describe,
                position = item.position,
                rand = Guid.NewGuid()
            };
            //
            string jsonStr = PostUrlJson(EVersion.v5, EClass.list, EMethod.create, reqCondition); //新增日程;
            // An empty reply counts as failure, with no retry through another endpoint.
            if (string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }
            //
            try
            {
                // Parse failures are logged under the method name and end in the null return below
                // instead of propagating.
                RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
                if (rtn != null && rtn.code == 0 && rtn.data != null)
                {
                    // A data token that is not a JSON object makes JObject.Parse throw inside the
                    // try, so that case is logged and returns null.
                    return JObject.Parse(rtn.data.ToString());
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("ApiListV5.CreateList", ex);
            }
            return null;
        }

        /// <summary>
        /// 更改待办
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public JObject UpdateList(ModelList item)
        {
            // Sends the same fields as CreateList but formats each time with
            // TimeCov.ToDateTimeStr(..., false) and posts to the update method.
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            //
            var reqCondition = new
            {
                list_id = item.list_id,
                content = item.content,
                checksum = item.checksum,
                create_time = TimeCov.ToDateTimeStr(item.create_timeEx, false),
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                done_time = TimeCov.ToDateTimeStr(item.done_timeEx, false),
                stick_time = TimeCov.ToDateTimeStr(item.stick_timeEx, false),
                state = item.state,
                plan_id = item.plan_id,
                tag_list = item.tag_list,
                target_date = item.target_date,
                remind_date = item.remind_date,
                remind_time = item.remind_time,
                list_begin_time = item.list_begin_time,
                list_end_time = item.list_end_time,
                list_all_day = item.list_all_day,
                describe = item.describe,
                position = item.position,
                rand = Guid.NewGuid()
            };
            //
            string jsonStr = PostUrlJson(EVersion.v5, EClass.list, EMethod.update, reqCondition); //更改日程;
            if (string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }
            //
            try
            {
                RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
                if (rtn != null && rtn.code == 0 && rtn.data != null)
                {
                    return JObject.Parse(rtn.data.ToString());
                }
            }
            catch (Exception ex)
            {
                WriteLog.Write("ApiListV5.UpdateList", ex);
            }
            return null;
        }

        /// <summary>
        /// 完成待办
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public JObject DoneList(ModelList item)
        {
            // Sends only list_id, the current modify time and a fresh rand to the done method.
            // Unlike CreateList and UpdateList there is no try/catch, so a malformed reply throws
            // to the caller.
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            //
            var reqCondition = new //json格式请求
            {
                list_id = item.list_id,
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                rand = Guid.NewGuid()
            };
            //
            string jsonStr = PostUrlJson(EVersion.v5, EClass.list, EMethod.done, reqCondition); //修改待办
            if (string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }
            //
            RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }
            return null;
        }

        /// <summary>
        /// 恢复待办
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public JObject RecoverList(ModelList item)
        {
            // Same request shape and error behaviour as DoneList, posted to the recover method.
            if (!CState.loginShare.IsValid())
            {
                return null;
            };
            //
            var reqCondition = new //json格式请求
            {
                list_id = item.list_id,
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                rand = Guid.NewGuid()
            };
            //
            string jsonStr = PostUrlJson(EVersion.v5, EClass.list, EMethod.recover, reqCondition); //恢复待办
            if (string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }
            RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }
            return null;
        }

        /// <summary>
        /// 删除待办
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public JObject DeleteList(ModelList item)
        {
            // Same request shape as DoneList, posted to the delete method; the id and modify time
            // are the only item data sent.
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            //
            var reqCondition = new //json格式请求
            {
                list_id = item.list_id,
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                rand = Guid.NewGuid()
            };
            //
            string jsonStr = PostUrlJson(EVersion.v5, EClass.list, EMethod.delete, reqCondition); //修改待办
            if (string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }
            RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }
            return null;
        }

        /// <summary>
        /// 置顶;
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public JObject StickList(ModelList item)
        {
            // stick_time is filled from modify_timeEx, the same value sent as modify_time, and
            // stick is 1. UnStickList posts to the same stick method with 0.
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            //
            var reqCondition = new //json格式请求
            {
                list_id = item.list_id,
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                stick_time = TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                stick = 1,
                rand = Guid.NewGuid()
            };
            //
            string jsonStr = PostUrlJson(EVersion.v5, EClass.list, EMethod.stick, reqCondition); //修改待办
            if (string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }
            RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }
            return null;
        }

        /// <summary>
        /// 取消置顶;
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public JObject UnStickList(ModelList item)
        {
            // Identical to StickList except that stick is 0, so pinning and unpinning share one
            // endpoint and differ only in that flag.
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            //
            var reqCondition = new //json格式请求
            {
                list_id = item.list_id,
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                stick_time = TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                stick = 0,
                rand = Guid.NewGuid()
            };
            //
            string jsonStr = PostUrlJson(EVersion.v5, EClass.list, EMethod.stick, reqCondition); //修改待办
            if (string.IsNullOrEmpty(jsonStr))
            {
                return null;
            }
            RootRtn rtn = JsonConvert.DeserializeObject<RootRtn>(jsonStr);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }
            return null;
        }
        #endregion

    }
}
