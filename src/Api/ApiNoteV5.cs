/*
 * Wraps the server's version 5 note endpoints, where each note is identified by board_id and
 * carries a name, filter type, filter rule, sort result and state. It can list all notes for the
 * current session and create, update or delete one. Every method checks CState.loginShare before
 * sending anything. The single-note calls return the reply's data as a JObject only when the
 * RootRtn code is 0 and data is present, and null otherwise.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LorroRix.Api.Models;
using LorroRix.Common;
using LorroRix.EnumClass;
using LorroRix.Model;

namespace LorroRix.Api
{
    public class ApiNoteV5 : ApiBase
    {
        /// <summary>
        /// Returns true only when the reply has code 0; otherwise dicModel stays null.
        /// Unlike the memo list, code 10703 does not clear the login here, and there is no
        /// compressed attempt or empty reply check.
        /// </summary>
        public bool GetAllNote(out Dictionary<string, ModelNote> dicModel)
        {
            dicModel = null;

            if (!CState.loginShare.IsValid())
            {
                return false;
            }

            //1.请求
            var groupReq = GetFullQueryCondition();
            // Uses the full query condition, not the narrower one used by the memo list.
            var json = PostUrlJson(EVersion.v5, EClass.note, EMethod.getlist, groupReq, 15000);

            //2.解析
            var rtn = JsonConvert.DeserializeObject<RootRtn>(json);
            if (rtn != null && rtn.code == 0)
            {
                dicModel = new Dictionary<string, ModelNote>();
                if (rtn.data != null)
                {
                    var listModel = JsonConvert.DeserializeObject<List<ModelNote>>(rtn.data.ToString());
                    foreach (var item in listModel)
                    {
                        // Only create and modify times are converted here; notes have no stick or
                        // done time.
                        item.create_timeEx = GetDateVale(item.create_time);
                        item.modify_timeEx = GetDateVale(item.modify_time);
                        // A repeated board_id keeps the first entry, and uid is stamped only on
                        // kept entries.
                        if (!dicModel.ContainsKey(item.board_id))
                        {
                            item.uid = CState.loginShare.myUid;
                            dicModel.Add(item.board_id, item);
                        }
                    }
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sends a complete new note with create and modify times converted with true and a fresh
        /// Guid. It returns null when the session is invalid, the reply is empty, the code is
        /// nonzero or data is null.
        /// </summary>
        public JObject CreateNote(ModelNote item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new CreateNoteReq(TimeCov.ToDateTimeStr(item.create_timeEx, true),
                                             TimeCov.ToDateTimeStr(item.modify_timeEx, true),
                                             item.board_id,
                                             item.board_name,
                                             item.board_filter_type,
                                             item.board_filter_rule,
                                             item.list_sort_result,
                                             item.state,
                                             Guid.NewGuid());

            var json = PostUrlJson(EVersion.v5, EClass.note, EMethod.create, groupReq, 15000);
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
        /// Unlike creation, the update request carries no create time, only the modify time
        /// converted with true. The other board fields are sent whole, and the null rules match
        /// CreateNote.
        /// </summary>
        public JObject UpdateNote(ModelNote item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new UpdateNoteReq(TimeCov.ToDateTimeStr(item.modify_timeEx, true),
                                             item.board_id,
                                             item.board_name,
                                             item.board_filter_type,
                                             item.board_filter_rule,
                                             item.list_sort_result,
                                             item.state,
                                             Guid.NewGuid());

            var json = PostUrlJson(EVersion.v5, EClass.note, EMethod.update, groupReq, 15000);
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
        /// Deletes by board_id with the modify time converted with true. The result rules match
        /// CreateNote.
        /// </summary>
        public JObject DeleteNote(ModelNote item)
        {
            if (!CState.loginShare.IsValid())
            {
                return null;
            }

            //1.请求
            var groupReq = new DeleteNoteReq(item.board_id,
                                             TimeCov.ToDateTimeStr(item.modify_timeEx, true),
                                             Guid.NewGuid());

            var json = PostUrlJson(EVersion.v5, EClass.note, EMethod.delete, groupReq, 15000);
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
