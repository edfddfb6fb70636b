/*
 * Syncs tags and fetches recommended tag words for the signed-in user over the v5 service.
 * Fetching all tags tries a compressed call first and falls back to the plain list call when the
 * reply is empty or parsing throws. Both paths key the result by tag_id and stamp the shared login
 * uid on each kept item. The fetch paths and the recommendation call all reset the shared login
 * state (uid 0, empty nickname, disabled, expired) when the server answers with code 10703.
 * Create, update and delete send a fresh authorize GUID and return the server's data object as a
 * JObject, or null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using LorroRix.Common;
using LorroRix.EnumClass;
using LorroRix.Model;

namespace LorroRix.Api
{
    /// <summary>
    /// 标签相关
    /// </summary>
    public class ApiTagV5 : ApiBase
    {
        /// <summary>
        /// Returns false only when the shared login is not valid. Every other outcome returns true,
        /// so callers must check dicModel for null to detect a non-zero code.
        /// </summary>
        public bool GetAllTag(out Dictionary<string, ModelTag> dicModel)
        {
            dicModel = null;
            if (!CState.loginShare.IsValid())
                return false;
            var queryCondition = GetFullQueryCondition();

            // The method name differs from the one the plan API uses for its compressed call.
            var result = PostUrlJsonByCompress(EVersion.v5, EClass.tag, EMethod.getlistByCompress, queryCondition);

            //如果服务端还没有支持getlistByCompress方法，则还是调用原来的api方法getlist
            if (string.IsNullOrEmpty(result))
                return GetAllTagNormal(out dicModel);

            try
            {
                var rtnModel = JsonConvert.DeserializeObject<RootRtn>(result);
                if (rtnModel != null)
                {
                    if (rtnModel.code == 0)
                    {
                        dicModel = new Dictionary<string, ModelTag>();
                        if (rtnModel.data != null)
                        {
                            var modelList = JsonConvert.DeserializeObject<List<ModelTag>>(rtnModel.data.ToString());
                            foreach (var item in modelList)
                            {
                                item.create_timeEx = GetDateVale(item.create_time);
                                item.modify_timeEx = GetDateVale(item.modify_time);

                                // A repeated tag_id keeps the first item. Later duplicates are
                                // skipped and never receive a uid.
                                if (!dicModel.ContainsKey(item.tag_id))
                                {
                                    item.uid = CState.loginShare.myUid;
                                    dicModel.Add(item.tag_id, item);
                                }
                            }
                        }
                    }
                    else if (rtnModel.code == 10703)
                    {
                        // Code 10703 writes to the shared login object that IsValid reads. The
                        // method still returns true with dicModel left null.
                        CState.loginShare.myUid = 0;
                        CState.loginShare.nickname = "";
                        CState.loginShare.enabled = false;
                        CState.loginShare.isExpire = true;
                    }
                }
                // Reached for code 0, for code 10703 and for any other code. Only code 0 produces
                // a dictionary.
                return true;
            }
            catch
            {
                //避免后续会兼容，如果上面getlistByCompress方法走失败后就走旧的方法简接过渡
                return GetAllTagNormal(out dicModel);
            }
        }

        //此代码一般不会走，除非服务器还没有支持getlistByCompress方法
        private bool GetAllTagNormal(out Dictionary<string, ModelTag> dicModel)
        {
            // Same mapping and 10703 handling as the compressed path, but with no try/catch. A
            // malformed reply throws to the caller, including when this runs from GetAllTag's
            // catch.
            dicModel = null;
            var queryCondition = GetFullQueryCondition();
            var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.tag, EMethod.getlist, queryCondition));
            if (result != null)
            {
                if (result.code == 0)
                {
                    dicModel = new Dictionary<string, ModelTag>();
                    if (result.data != null)
                    {

                        var modelList = JsonConvert.DeserializeObject<List<ModelTag>>(result.data.ToString());
                        foreach (var item in modelList)
                        {
                            item.create_timeEx = GetDateVale(item.create_time);
                            item.modify_timeEx = GetDateVale(item.modify_time);

                            if (!dicModel.ContainsKey(item.tag_id))
                            {
                                item.uid = CState.loginShare.myUid;
                                dicModel.Add(item.tag_id, item);
                            }
                        }
                    }
                }
                else if (result.code == 10703)
                {
                    CState.loginShare.myUid = 0;
                    CState.loginShare.nickname = "";
                    CState.loginShare.enabled = false;
                    CState.loginShare.isExpire = true;
                }
            }
            return true;
        }


        /// <summary>
        /// 推荐词语
        /// </summary>
        /// <param name="mlist"></param>
        /// <returns></returns>
        public bool GetRecommend(out List<string> mlist)
        {
            mlist = null;
            if (!CState.loginShare.IsValid())
                return false;
            // Every call sends the same fixed limit of 9 and the same fixed modify_time literal;
            // neither depends on any input.
            var model = new
            {
                limit = 9,
                modify_time = "2016-06-06 06:00:00"
            };
            var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.tag, EMethod.recommend, model));
            if (result != null)
            {
                if (result.code == 0)
                {
                    if (result.data != null)
                    {
                        // mlist stays null on a non-zero code or missing data. The method still
                        // returns true, and only an invalid login returns false.
                        mlist = JsonConvert.DeserializeObject<List<string>>(result.data.ToString());
                    }
                }
                else if (result.code == 10703)
                {
                    CState.loginShare.myUid = 0;
                    CState.loginShare.nickname = "";
                    CState.loginShare.enabled = false;
                    CState.loginShare.isExpire = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Formats both times with ToDateTimeStr. Returns null for an invalid login, an empty reply
        /// or a non-zero code; otherwise it returns the parsed data object.
        /// </summary>
        public JObject CreateTag(ModelTag item)
        {
            if (!CState.loginShare.IsValid())
                return null;

            var model = new
            {
                create_time = item.create_timeEx.ToDateTimeStr(),
                modify_time = item.modify_timeEx.ToDateTimeStr(),
                tag_id = item.tag_id,
                tag_name = item.tag_name,
                state = item.state,
                authorize = Guid.NewGuid()
            };

            string result = PostUrlJson(EVersion.v5, EClass.tag, EMethod.create, model);
            if (string.IsNullOrEmpty(result))
                return null;

            var rtnObj = JsonConvert.DeserializeObject<RootRtn>(result);

            //返回data对象
            if (rtnObj != null && rtnObj.code == 0 && rtnObj.data != null)
                return JObject.Parse(rtnObj.data.ToString());

            return null;
        }

        /// <summary>
        /// Sends tag_id, tag_name, state and the modify time. create_time is not included in the
        /// update.
        /// </summary>
        public JObject UpdateTag(ModelTag item)
        {
            if (!CState.loginShare.IsValid())
                return null;

            var model = new
            {
                tag_id = item.tag_id,
                tag_name = item.tag_name,
                modify_time = item.modify_timeEx.ToDateTimeStr(),
                state = item.state,
                authorize = Guid.NewGuid()
            };

            string result = PostUrlJson(EVersion.v5, EClass.tag, EMethod.update, model);
            if (string.IsNullOrEmpty(result))
                return null;

            var rtnObj = JsonConvert.DeserializeObject<RootRtn>(result);

            //返回data对象
            if (rtnObj != null && rtnObj.code == 0 && rtnObj.data != null)
                return JObject.Parse(rtnObj.data.ToString());

            return null;
        }

        /// <summary>
        /// Identifies the tag only by tag_id plus its modify time. The returned JObject is whatever
        /// data object the server sends back.
        /// </summary>
        public JObject DeleteTag(ModelTag item)
        {
            if (!CState.loginShare.IsValid())
                return null;

            var model = new
            {
                tag_id = item.tag_id,
                modify_time = item.modify_timeEx.ToDateTimeStr(),
                authorize = Guid.NewGuid()
            };

            string result = PostUrlJson(EVersion.v5, EClass.tag, EMethod.delete, model);
            if (string.IsNullOrEmpty(result))
                return null;

            var rtnObj = JsonConvert.DeserializeObject<RootRtn>(result);

            //返回data对象
            if (rtnObj != null && rtnObj.code == 0 && rtnObj.data != null)
                return JObject.Parse(rtnObj.data.ToString());

            return null;
        }
    }
}
