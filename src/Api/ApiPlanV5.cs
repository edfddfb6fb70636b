/*
 * Syncs plan records with the v5 service for the signed-in user. Fetching all plans first tries a
 * compressed call. An empty reply or any exception while parsing it falls back to the plain list
 * call, which sends the same full query condition. Both paths build a dictionary keyed by plan_id,
 * stamp each kept item with the shared login uid, and fill the Ex date fields from the raw
 * strings. Create, update and delete each send a fresh GUID in authorize and return the server's
 * data object parsed as a JObject, or null.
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
    /// 计划相关（版本二）
    /// </summary>
    public class ApiPlanV5 : ApiBase
    {
        /// <summary>
        /// Returns false only when the shared login is not valid. Otherwise it returns true even if
        /// the server reports a non-zero code, in which case dicModel stays null.
        /// </summary>
        public bool GetAllPlan(out Dictionary<string, ModelPlan> dicModel)
        {
            dicModel = null;
            if (!CState.loginShare.IsValid())
                return false;


            var queryCondition = GetFullQueryCondition();
            // An empty or null reply from the compressed call sends the request through
            // GetAllPlanNormal instead.
            var result = PostUrlJsonByCompress(EVersion.v5, EClass.plan, EMethod.getCompress, queryCondition);

            //如果服务端还没有支持getCompress方法，则还是调用原来的api方法getlist
            if (string.IsNullOrEmpty(result))
                return GetAllPlanNormal(out dicModel);

            try
            {
                var rtnModel = JsonConvert.DeserializeObject<RootRtn>(result);
                if (rtnModel != null && rtnModel.code == 0)
                {
                    // The dictionary is created only when the code is 0. A success with null data
                    // yields an empty dictionary rather than null.
                    dicModel = new Dictionary<string, ModelPlan>();
                    if (rtnModel.data != null)
                    {
                        var modelList = JsonConvert.DeserializeObject<List<ModelPlan>>(rtnModel.data.ToString());
                        foreach (var item in modelList)
                        {
                            item.create_timeEx = GetDateVale(item.create_time);
                            item.modify_timeEx = GetDateVale(item.modify_time);

                            // When plan_id repeats, the first item is kept and later ones are
                            // dropped without receiving a uid. For example, items with ids a, b, a
                            // give a dictionary with two entries.
                            if (!dicModel.ContainsKey(item.plan_id))
                            {
                                item.uid = CState.loginShare.myUid;
                                dicModel.Add(item.plan_id, item);
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
                // The plain list call fills the out parameter, so the caller receives its result.
                return GetAllPlanNormal(out dicModel);
            }
        }
        /// <summary>
        /// Plain list call used when the compressed one returns nothing or fails. dicModel stays
        /// null when the request fails, and it always returns true.
        /// </summary>
        public bool GetAllPlanNormal(out Dictionary<string, ModelPlan> dicModel)
        {
            dicModel = null;

            // The query condition is rebuilt here rather than passed in, so both paths send
            // whatever GetFullQueryCondition returns at call time.
            var queryCondition = GetFullQueryCondition();
            // 获取计划，增加15秒超时时间（计划数据可能较大）
            var result = JsonConvert.DeserializeObject<RootRtn>(PostUrlJson(EVersion.v5, EClass.plan, EMethod.getlist, queryCondition, 15000));
            if (result != null && result.code == 0)
            {
                dicModel = new Dictionary<string, ModelPlan>();
                if (result.data != null)
                {
                    var modelList = JsonConvert.DeserializeObject<List<ModelPlan>>(result.data.ToString());
                    foreach (var item in modelList)
                    {
                        item.create_timeEx = GetDateVale(item.create_time);
                        item.modify_timeEx = GetDateVale(item.modify_time);

                        if (!dicModel.ContainsKey(item.plan_id))
                        {
                            item.uid = CState.loginShare.myUid;
                            dicModel.Add(item.plan_id, item);
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns null when the login is invalid, the reply is empty, or the code is non-zero.
        /// Otherwise it returns the data field parsed as a JObject, and JObject.Parse throws if
        /// that data is not a JSON object.
        /// </summary>
        public JObject CreatePlan(ModelPlan item)
        {
            if (!CState.loginShare.IsValid())
                return null;

            var model = new
            {
                create_time = item.modify_timeEx.ToDateTimeStrEx(),
                modify_time = item.modify_timeEx.ToDateTimeStrEx(),
                plan_create_note_time = item.plan_create_note_time.ToDateTimeStrEx(),
                plan_id = item.plan_id,
                plan_name = item.plan_name,
                plan_type = item.plan_type,
                plan_rule = string.IsNullOrWhiteSpace(item.plan_rule) ? "null" : item.plan_rule,
                tag_list = item.tag_list,
                state = item.state,
                plan_condition = item.plan_condition,
                authorize = Guid.NewGuid()
            };

            string result = PostUrlJson(EVersion.v5, EClass.plan, EMethod.create, model);
            if (string.IsNullOrEmpty(result))
                return null;

            var rtnObj = JsonConvert.DeserializeObject<RootRtn>(result);

            //返回data对象
            if (rtnObj != null && rtnObj.code == 0 && rtnObj.data != null)
                return JObject.Parse(rtnObj.data.ToString());

            return null;
        }
        /// <summary>
        /// Sends the same fields as CreatePlan except create_time, with the same "null"
        /// substitution for a blank plan_rule.
        /// </summary>
        public JObject UpdatePlan(ModelPlan item)
        {
            if (!CState.loginShare.IsValid())
                return null;

            var model = new
            {
                modify_time = item.modify_timeEx.ToDateTimeStrEx(),
                plan_create_note_time = item.plan_create_note_time.ToDateTimeStrEx(),
                plan_id = item.plan_id,
                plan_name = item.plan_name,
                plan_type = item.plan_type,
                plan_rule = string.IsNullOrWhiteSpace(item.plan_rule) ? "null" : item.plan_rule,
                tag_list = item.tag_list,
                state = item.state,
                plan_condition = item.plan_condition,
                authorize = Guid.NewGuid()
            };

            string result = PostUrlJson(EVersion.v5, EClass.plan, EMethod.update, model);
            if (string.IsNullOrEmpty(result))
                return null;

            var rtnObj = JsonConvert.DeserializeObject<RootRtn>(result);

            //返回data对象
            if (rtnObj != null && rtnObj.code == 0 && rtnObj.data != null)
                return JObject.Parse(rtnObj.data.ToString());

            return null;
        }

        /// <summary>
        /// Sends only plan_id, the modify time formatted with ToDateTimeStr rather than
        /// ToDateTimeStrEx, and a fresh authorize GUID.
        /// </summary>
        public JObject DeletePlan(ModelPlan item)
        {
            if (!CState.loginShare.IsValid())
                return null;

            var model = new
            {
                plan_id = item.plan_id,
                modify_time = item.modify_timeEx.ToDateTimeStr(),
                authorize = Guid.NewGuid()
            };

            string result = PostUrlJson(EVersion.v5, EClass.plan, EMethod.delete, model);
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
