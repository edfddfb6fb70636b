/*
 * Wraps the server's version 5 memo endpoints: it lists live and archived memos and creates,
 * updates, completes, recovers, deletes, pins and unpins single memos. Each call posts a request
 * object through ApiBase and unwraps the RootRtn envelope. The envelope's data is only used when
 * code is 0. The two list methods first try the compressed list endpoint. If that reply is empty
 * or fails to parse, they fall back to a private method that calls the plain list endpoint. Most
 * calls first check the shared CState.loginShare session, and the memo list can also clear that
 * session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorroRix.Api.Models;
using LorroRix.Common;
using LorroRix.EnumClass;
using LorroRix.Model;
using LorroRix.Utils;

namespace LorroRix.Api
{
    public class ApiMemoV5 : ApiBase
    {
        /// <summary>
        /// Fills dicModel with the user's memos keyed by memo_id. It returns false only when the
        /// session is invalid, and dicModel then stays null. Otherwise it returns true even when
        /// the server answers with a nonzero code. In that case dicModel stays null, so callers
        /// must test dicModel rather than the return value to know whether a list arrived.
        /// </summary>
        public bool GetAllMemo(out Dictionary<string, ModelMemo> dicModel)
        {
            dicModel = null;

            // Without a valid session no request is sent.
            if (!CState.loginShare.IsValid())
            {
                return false;
            }

            //1.请求
            var groupReq = GetQueryCondition();
            // The compressed list endpoint is tried first; the plain endpoint is used only as the
            // fallback below.
            var json = PostUrlJsonByCompress(EVersion.v5, EClass.memo, EMethod.getlistByCompress, groupReq);
            // An empty or null reply from the compressed call is not treated as an error; the same
            // query is repeated through the uncompressed endpoint.
            if (string.IsNullOrEmpty(json))
            {
                return GetAllMemoNormal(out dicModel);
            }

            try
            {
                //4.后处理
                var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
                if (rtn != null)
                {
                    // With code 0 a dictionary is always created, so a reply with null data yields
                    // an empty dictionary rather than null.
                    if (rtn.code == 0)
                    {
                        dicModel = new Dictionary<string, ModelMemo>();

                        if (rtn.data != null)
                        {
                            var listModel = JsonConvert.DeserializeObject<List<ModelMemo>>(rtn.data.ToString());
                            // The raw create, modify and stick timestamps are converted through
                            // GetDateVale into their *Ex fields before the memo is stored.
                            foreach (var item in listModel)
                            {
                                item.create_timeEx = GetDateVale(item.create_time);
                                item.modify_timeEx = GetDateVale(item.modify_time);
                                item.stick_timeEx = GetDateVale(item.stick_time);
                                // When memo_id repeats, the first occurrence is kept and later
                                // ones are dropped. Only kept items get their uid stamped.
                                if (!dicModel.ContainsKey(item.memo_id))
                                {
                                    // Each memo is tagged with the current user's uid from the
                                    // shared session, not with a value read from the reply.
                                    item.uid = CState.loginShare.myUid;
                                    dicModel.Add(item.memo_id, item);
                                }
                            }
                        }
                    }
                    else if (rtn.code == 10703)
                    {
                        // Code 10703 resets the shared session: uid 0, empty nickname, disabled
                        // and marked expired. Later IsValid checks then depend on that cleared
                        // state, and dicModel stays null.
                        CState.loginShare.myUid = 0;
                        CState.loginShare.nickname = "";
                        CState.loginShare.enabled = false;
                        CState.loginShare.isExpire = true;
                    }
                }
                // Reached for code 0, code 10703, any other code and a null envelope alike.
                return true;
            }
            catch
            {
                // Any exception while deserializing or building the dictionary, such as malformed
                // JSON, falls back to the uncompressed request.
                return GetAllMemoNormal(out dicModel);
            }
        }

        /// <summary>
        /// Fallback for GetAllMemo with the same per-item processing and the same 10703 handling.
        /// It has no session check and no try/catch, so exceptions here reach the caller, and it
        /// returns true whenever it completes.
        /// </summary>
        private bool GetAllMemoNormal(out Dictionary<string, ModelMemo> dicModel)
        {
            dicModel = null;

            //1.请求
            var groupReq = GetQueryCondition();
            // The reply is deserialized directly, with no empty-reply check as in the compressed
            // path.
            var json = PostUrlJson(EVersion.v5, EClass.memo, EMethod.getlist, groupReq, 15000);
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null)
            {
                if (rtn.code == 0)
                {
                    //4.后处理
                    dicModel = new Dictionary<string, ModelMemo>();

                    if (rtn.data != null)
                    {
                        var listModel = JsonConvert.DeserializeObject<List<ModelMemo>>(rtn.data.ToString());
                        foreach (var item in listModel)
                        {
                            item.create_timeEx = GetDateVale(item.create_time);
                            item.modify_timeEx = GetDateVale(item.modify_time);
                            item.stick_timeEx = GetDateVale(item.stick_time);
                            if (!dicModel.ContainsKey(item.memo_id))
                            {
                                item.uid = CState.loginShare.myUid;
                                dicModel.Add(item.memo_id, item);
                            }
                        }
                    }
                }
                else if (rtn.code == 10703)
                {
                    CState.loginShare.myUid = 0;
                    CState.loginShare.nickname = "";
                    CState.loginShare.enabled = false;
                    CState.loginShare.isExpire = true;
                }
            }
            // As in GetAllMemo, success is signalled by dicModel being non-null, not by this
            // return value.
            return true;
        }

        /// <summary>
        /// Builds a DataTable of archived memos with six string columns: title, content, tags, and
        /// create, modify and archive dates. Headers are in Chinese when CState.sysLanguage is true
        /// and in English otherwise. It makes no session check. An empty reply or a nonzero code
        /// returns the table with headers and no rows.
        /// </summary>
        public DataTable GetAllDeleteMemo()
        {
            var dt = new DataTable();
            if (CState.sysLanguage)
            {
                dt.Columns.Add("标题", typeof(string));
                dt.Columns.Add("内容", typeof(string));
                dt.Columns.Add("标签", typeof(string));
                dt.Columns.Add("创建时间", typeof(string));
                dt.Columns.Add("编辑时间", typeof(string));
                dt.Columns.Add("归档时间", typeof(string));
            }
            else
            {
                dt.Columns.Add("Title", typeof(string));
                dt.Columns.Add("Content", typeof(string));
                dt.Columns.Add("Tag", typeof(string));
                dt.Columns.Add("CreateTime", typeof(string));
                dt.Columns.Add("ModifyTime", typeof(string));
                dt.Columns.Add("ArchiveTime", typeof(string));
            }

            //1.请求
            var searchReq = new GetListReq(EGetListReqType.byDoneTime, "2016-06-06 06:00:00");
            // Asks for memos by done time, starting from the fixed timestamp in searchReq.
            var json = PostUrlJsonByCompress(EVersion.v5, EClass.memo, EMethod.getlistByCompress, searchReq);
            if (string.IsNullOrEmpty(json))
            {
                return dt;
            }

            try
            {
                var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
                // All three conditions must hold to add rows; any other reply leaves the table
                // empty without retrying.
                if (rtn != null && rtn.code == 0 && rtn.data != null)
                {
                    var listModel = JsonConvert.DeserializeObject<List<ModelMemo>>(rtn.data.ToString());
                    foreach (var item in listModel)
                    {
                        item.create_timeEx = GetDateVale(item.create_time);
                        item.modify_timeEx = GetDateVale(item.modify_time);
                        item.done_timeEx = GetDateVale(item.done_time);

                        // Each date is converted by TimeZoneUtils and formatted as yyyy-MM-dd, so
                        // the time of day is dropped. A missing value gives an empty cell. For
                        // example, a memo with no done time gets "" in the archive column.
                        var createTime = item.create_timeEx.HasValue ? TimeZoneUtils.ConversionTimeZone(item.create_timeEx.Value)
                            .ToString("yyyy-MM-dd") : string.Empty;
                        var modifyTime = item.modify_timeEx.HasValue ? TimeZoneUtils.ConversionTimeZone(item.modify_timeEx.Value)
                            .ToString("yyyy-MM-dd") : string.Empty;
                        var doneTime = item.done_timeEx.HasValue ? TimeZoneUtils.ConversionTimeZone(item.done_timeEx.Value)
                            .ToString("yyyy-MM-dd") : string.Empty;

                        // The values follow the column order added above. tag_list is stored as
                        // its JSON text, not as separate tags.
                        dt.Rows.Add(new[] { item.memo_name, item.content, JsonConvert.SerializeObject(item.tag_list), createTime, modifyTime, doneTime });
                    }
                }
            }
            catch
            {
                // Only an exception switches to the uncompressed request, which appends its rows
                // to the same table.
                GetAllDeleteMemoNormal(dt);
            }

            return dt;
        }

        /// <summary>
        /// Fallback that appends rows to the caller's table from the uncompressed list endpoint. It
        /// converts only the create and modify times. Dates are formatted without the TimeZoneUtils
        /// step, and each row supplies five values, so the archive column is left unset.
        /// </summary>
        private void GetAllDeleteMemoNormal(DataTable dt)
        {
            //1.请求
            var searchReq = new GetListReq(EGetListReqType.byDoneTime, "2016-06-06 06:00:00");
            var json = PostUrlJson(EVersion.v5, EClass.memo, EMethod.getlist, searchReq, 15000);
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                var listModel = JsonConvert.DeserializeObject<List<ModelMemo>>(rtn.data.ToString());
                foreach (var item in listModel)
                {
                    item.create_timeEx = GetDateVale(item.create_time);
                    item.modify_timeEx = GetDateVale(item.modify_time);

                    var createTime = item.create_timeEx.HasValue ? item.create_timeEx.Value.ToString("yyyy-MM-dd") : string.Empty;
                    var modifyTime = item.modify_timeEx.HasValue ? item.modify_timeEx.Value.ToString("yyyy-MM-dd") : string.Empty;

                    dt.Rows.Add(new[] { item.memo_name, item.content, JsonConvert.SerializeObject(item.tag_list), createTime, modifyTime });
                }
            }
        }

        /// <summary>
        /// Sends a new memo with all its fields and returns the reply's data as a JObject. It
        /// returns null when the session is invalid, the reply is empty, the code is nonzero or
        /// data is null. Every nullable time goes through TimeCov.ToDateTimeStr with true as the
        /// second argument. A fresh Guid is created for each request.
        /// </summary>
        public JObject CreateMemo(ModelMemo item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new CreateMemoReq(item.memo_id,
                                             item.content,
                                             item.checksum,
                                             TimeCov.ToDateTimeStr(item.create_timeEx, true),
                                             TimeCov.ToDateTimeStr(item.modify_timeEx, true),
                                             TimeCov.ToDateTimeStr(item.done_timeEx, true),
                                             TimeCov.ToDateTimeStr(item.stick_timeEx, true),
                                             item.state,
                                             item.memo_type,
                                             item.memo_name,
                                             item.tag_list,
                                             Guid.NewGuid());

            // Create, update and the other single-memo calls below share one pattern: post, reject
            // an empty reply, then parse data only when code is 0.
            var json = PostUrlJson(EVersion.v5, EClass.memo, EMethod.create, groupReq, 15000);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }

            return null;
        }

        /// <summary>
        /// Builds the same CreateMemoReq as CreateMemo but posts it to the update endpoint. The one
        /// difference in the payload is that the stick time is converted with false rather than
        /// true. The result rules match CreateMemo.
        /// </summary>
        public JObject UpdateMemo(ModelMemo item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new CreateMemoReq(item.memo_id,
                                             item.content,
                                             item.checksum,
                                             TimeCov.ToDateTimeStr(item.create_timeEx, true),
                                             TimeCov.ToDateTimeStr(item.modify_timeEx, true),
                                             TimeCov.ToDateTimeStr(item.done_timeEx, true),
                                             TimeCov.ToDateTimeStr(item.stick_timeEx, false),
                                             item.state,
                                             item.memo_type,
                                             item.memo_name,
                                             item.tag_list,
                                             Guid.NewGuid());

            var json = PostUrlJson(EVersion.v5, EClass.memo, EMethod.update, groupReq, 15000);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }

            return null;
        }

        /// <summary>
        /// Marks a memo done by sending only its id, the modify and done times (both converted with
        /// false) and a new Guid. It returns the reply data or null under the same rules as
        /// CreateMemo.
        /// </summary>
        public JObject DoneMemo(ModelMemo item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new DoMemoReq(item.memo_id,
                                         TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                                         TimeCov.ToDateTimeStr(item.done_timeEx, false),
                                         Guid.NewGuid());

            var json = PostUrlJson(EVersion.v5, EClass.memo, EMethod.done, groupReq, 15000);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }

            return null;
        }

        /// <summary>
        /// Recovers a memo using its id and modify time converted with false. It returns the reply
        /// data or null under the same rules as the other single-memo calls.
        /// </summary>
        public JObject RecoverMemo(ModelMemo item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new UpDataMemoReq(item.memo_id,
                                             TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                                             Guid.NewGuid());

            var json = PostUrlJson(EVersion.v5, EClass.memo, EMethod.recover, groupReq, 15000);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }

            return null;
        }

        /// <summary>
        /// Deletes a memo with the same request shape as RecoverMemo, except that the modify time
        /// is converted with true.
        /// </summary>
        public JObject DeleteMemo(ModelMemo item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new UpDataMemoReq(item.memo_id,
                                             TimeCov.ToDateTimeStr(item.modify_timeEx, true),
                                             Guid.NewGuid());

            var json = PostUrlJson(EVersion.v5, EClass.memo, EMethod.delete, groupReq, 15000);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }

            return null;
        }

        /// <summary>
        /// Pins a memo: StickMemoReq carries flag 1 and is posted to the stick endpoint. Both time
        /// arguments take the memo's modify time.
        /// </summary>
        public JObject StickMemo(ModelMemo item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new StickMemoReq(item.memo_id,
                                            TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                                            TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                                            1,
                                            Guid.NewGuid());

            var json = PostUrlJson(EVersion.v5, EClass.memo, EMethod.stick, groupReq, 15000);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }

            return null;
        }

        /// <summary>
        /// Unpins a memo through the same stick endpoint as StickMemo. The only difference is flag
        /// 0 instead of 1.
        /// </summary>
        public JObject UnStickMemo(ModelMemo item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new StickMemoReq(item.memo_id,
                                            TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                                            TimeCov.ToDateTimeStr(item.modify_timeEx, false),
                                            0,
                                            Guid.NewGuid());

            var json = PostUrlJson(EVersion.v5, EClass.memo, EMethod.stick, groupReq, 15000);
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0 && rtn.data != null)
            {
                return JObject.Parse(rtn.data.ToString());
            }

            return null;
        }

    }
}
