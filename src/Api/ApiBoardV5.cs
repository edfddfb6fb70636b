/*
 * Wraps the v5 board endpoints: reading every board, reading and saving the board order, and
 * creating, updating and deleting a single board. Each public method first checks
 * CState.loginShare.IsValid() and returns without sending a request when that fails. Requests go
 * through PostUrlJson with the board class and a method code. Every reply is read as a RootRtn
 * envelope, where code 0 means success and data carries the payload. GetAllBoard and
 * QueryBoardSort report through an out value and a bool, while the write methods return the data
 * payload as a JObject or null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Api
{
    public class ApiBoardV5 : ApiBase
    {

        /// <summary>
        /// Returns true whenever the envelope has code 0, even if data is null, and in that case
        /// dicModel is an empty dictionary. On an invalid login, a null envelope or any other code
        /// it returns false and leaves dicModel null.
        /// </summary>
        public bool GetAllBoard(out Dictionary<string, ModelBoard> dicModel)
        {
            dicModel = null;
            if (!CState.loginShare.IsValid())
            {
                return false;
            }
            // The filter comes from GetFullQueryCondition rather than being built here, so that
            // method decides which boards are asked for.
            var condition = GetFullQueryCondition();
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.board, EnumClass.EMethod.getlist, condition, 15000);
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    dicModel = new Dictionary<string, ModelBoard>();
                    if (get.data != null)
                    {
                        // The payload is turned back into text and parsed again as a list of
                        // ModelBoard. Each raw create_time and modify_time then goes through
                        // GetDateVale into its Ex field, which the write methods later format with
                        // TimeCov and send back.
                        var list = JsonConvert.DeserializeObject<List<ModelBoard>>(get.data.ToString());
                        foreach (var item in list)
                        {
                            item.create_timeEx = GetDateVale(item.create_time);
                            item.modify_timeEx = GetDateVale(item.modify_time);

                            // Boards are keyed by board_id. If the server lists two boards with
                            // the same id, only the first is kept and stamped with the current
                            // uid; the later one is dropped and its uid is never set.
                            if (!dicModel.ContainsKey(item.board_id))
                            {
                                item.uid = CState.loginShare.myUid;
                                dicModel.Add(item.board_id, item);
                            }
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the saved order of boards. On code 0 it returns true with a ModelBoardSort even if
        /// data is null, and in that case board_sort_result_list is left as the class initialises
        /// it.
        /// </summary>
        public bool QueryBoardSort(out ModelBoardSort mlist)
        {
            mlist = null;
            if (!CState.loginShare.IsValid())
            {
                return false;
            }

            var condition = new { };
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.board, EnumClass.EMethod.queryboardsort, condition, 15000);
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    mlist = new ModelBoardSort();
                    if (get.data != null)
                    {
                        mlist = JsonConvert.DeserializeObject<ModelBoardSort>(get.data.ToString());
                        if (mlist.board_sort_result != null)
                        {
                            // board_sort_result arrives as a string that itself holds a JSON
                            // array, so it is parsed a second time. For example, the string
                            // ["b1","b2"] yields a list of the two ids b1 and b2.
                            mlist.board_sort_result_list = JsonConvert.DeserializeObject<List<string>>(mlist.board_sort_result);
                        }
                        // A missing field and a JSON null inside the string both end here, so once
                        // a payload has been read the list is never null.
                        if (mlist.board_sort_result_list == null)
                        {
                            mlist.board_sort_result_list = new List<string>();
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        public JObject CreateBoard(ModelBoard item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            // Builds the request from the board. The Ex timestamps are formatted with
            // TimeCov.ToDateTimeStr, the other fields are copied as they are, and data_version
            // gets a new Guid on every call, so two identical calls still send different versions.
            var postdata = new
            {
                create_time = TimeCov.ToDateTimeStr(item.create_timeEx, true),
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx, true),
                board_id = item.board_id,
                board_name = item.board_name,
                board_filter_type = item.board_filter_type,
                board_filter_rule = item.board_filter_rule,
                list_sort_result = item.list_sort_result,
                state = item.state,
                type = item.type,
                data_version = Guid.NewGuid()
            };
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.board, EnumClass.EMethod.create, postdata, 15000);

            // An empty reply returns null before any parsing. Null is also the result for an
            // invalid login, a null envelope, a non-zero code or a missing payload, so the caller
            // cannot tell these cases apart.
            if (String.IsNullOrEmpty(result))
            {
                return null;
            }
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    if (get.data != null)
                    {
                        // JObject.Parse expects the payload to be a JSON object; an array or a
                        // plain value here makes it throw rather than return null.
                        JObject rtn = JObject.Parse(get.data.ToString());
                        return rtn;
                    }
                }
            }
            return null;
        }

        public JObject UpdateBoard(ModelBoard item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            // Sends the same fields as CreateBoard except create_time, which an update leaves out.
            var putdata = new
            {
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx, true),
                board_id = item.board_id,
                board_name = item.board_name,
                board_filter_type = item.board_filter_type,
                board_filter_rule = item.board_filter_rule,
                list_sort_result = item.list_sort_result,
                state = item.state,
                type=item.type,
                data_version = Guid.NewGuid()
            };
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.board, EnumClass.EMethod.update, putdata, 15000);

            if (String.IsNullOrEmpty(result))
            {
                return null;
            }
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    if (get.data != null)
                    {
                        JObject rtn = JObject.Parse(get.data.ToString());
                        return rtn;
                    }
                }
            }
            return null;
        }

        public JObject DeleteBoard(ModelBoard item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            // Only the id, the formatted modify time and a new data_version are sent; the board's
            // other fields play no part in a delete.
            var deldata = new
            {
                board_id = item.board_id,
                modify_time = TimeCov.ToDateTimeStr(item.modify_timeEx, true),
                data_version = Guid.NewGuid()
            };
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.board, EnumClass.EMethod.delete, deldata, 15000);
            if (String.IsNullOrEmpty(result))
            {
                return null;
            }
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    if (get.data != null)
                    {
                        JObject rtn = JObject.Parse(get.data.ToString());
                        return rtn;
                    }
                }
            }
            return null;
        }

        public JObject UpdateBoardSort(ModelBoardSort item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }
            // Sends board_sort_result as the stored string and modify_time without TimeCov
            // formatting. board_sort_result_list is not sent, so an edited order reaches the
            // server only after it has been serialized back into board_sort_result.
            var updatadata = new
            {
                board_sort_result = item.board_sort_result,
                modify_time = item.modify_time,
                data_version = Guid.NewGuid()
            };
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.board, EnumClass.EMethod.updateboardsort, updatadata, 15000);

            if (String.IsNullOrEmpty(result))
            {
                return null;
            }
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    if (get.data != null)
                    {
                        JObject rtn = JObject.Parse(get.data.ToString());
                        return rtn;
                    }
                }
            }
            return null;
        }
    }
}
