/*
 * Sends a text query to two v5 endpoints, one for customer service and one for conversation, each
 * with the query and a new data_version Guid, and turns the RootRtn reply into a model.
 */
using Newtonsoft.Json;
using System;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Api
{
    public class ApiConversationV5 : ApiBase
    {
        /// <summary>
        /// Never returns null. ocr_result is 0 for an invalid login, a null envelope or a non-zero
        /// code, 1 for an empty reply, and 2 for success. On success, content holds the payload
        /// text, or an empty string when data is null.
        /// </summary>
        public ModelCustomerService ConversationCS(string query)
        {
            ModelCustomerService rtn = new ModelCustomerService();
            rtn.ocr_result = 0;
            if (!CState.loginShare.IsValid())
            {
                return rtn;
            }

            var condition = new { query = query, data_version = Guid.NewGuid() };
            string result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EMethod.customerService, condition);
            if (String.IsNullOrEmpty(result))
            {
                rtn.ocr_result = 1;
                return rtn;
            }
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    rtn.ocr_result = 2;
                    rtn.content = string.Empty;
                    if (get.data != null)
                    {
                        rtn.content = get.data.ToString();
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Returns null unless the reply has code 0 and a payload. The payload is read with null
        /// values and unknown members ignored, so extra or null fields in the reply leave the
        /// model's defaults in place.
        /// </summary>
        public ModelConversation Conversation(string query)
        {
            ModelConversation rtn = null;
            if (!CState.loginShare.IsValid())
            {
                return rtn;
            }

            var condition = new { query = query, data_version = Guid.NewGuid() };
            string result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EMethod.conversation, condition);
            if (String.IsNullOrEmpty(result))
            {
                return rtn;
            }
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    if (get.data != null)
                    {
                        var config = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        rtn = JsonConvert.DeserializeObject<ModelConversation>(get.data.ToString(), config);
                    }
                }
            }
            return rtn;
        }
    }
}
