/*
 * Fetches and syncs events through the v5 events endpoints. GetAllEvents first tries a compressed
 * list call and falls back to the plain list call in GetAllEventsNormal when that call returns
 * nothing or cannot be read. GetEventsByType fetches the events for one open_type. SyncAllEvent
 * and SyncTypeEvent only report whether the server answered with code 0. Every list is read with
 * null values and unknown members ignored.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using LorroRix.Common;
using LorroRix.Model;

namespace LorroRix.Api
{
    public class ApiEventsV5 : ApiBase
    {
        /// <summary>
        /// Returns true with a null eventList when the compressed reply has code 0 but no data. A
        /// non-zero code returns false without trying the plain call.
        /// </summary>
        public bool GetAllEvents(out List<ModelEvents> eventList)
        {
            bool isExecSuccess = false;
            eventList = null;
            if (!CState.loginShare.IsValid())
            {
                return isExecSuccess;
            }
            var d = new { };
            var resultCompress = PostUrlJsonByCompress<object>(EnumClass.EVersion.v5, EnumClass.EClass.events, EnumClass.EMethod.getlistByCompress, d);
            // 压缩接口返回为空时回退到普通接口
            if (string.IsNullOrEmpty(resultCompress))
            {
                return GetAllEventsNormal(out eventList);
            }
            // The try covers both the envelope and the list parsing, so a payload that does not
            // fit List<ModelEvents> also leads to the plain call.
            try
            {
                RootRtn getCompress = JsonConvert.DeserializeObject<RootRtn>(resultCompress);
                if (getCompress != null && getCompress.code == 0 && getCompress.data != null)
                {
                    var config = new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    };
                    eventList = JsonConvert.DeserializeObject<List<ModelEvents>>(getCompress.data.ToString(), config);
                }
                isExecSuccess = getCompress != null && getCompress.code == 0;
                return isExecSuccess;
            }
            catch
            {
                // 压缩接口返回非法 JSON 时回退到普通接口
                return GetAllEventsNormal(out eventList);
            }
        }

        /// <summary>
        /// Makes no login check of its own; it is reached only from GetAllEvents after that check
        /// has passed. It returns true on code 0 even when data is null, and then leaves eventList
        /// null.
        /// </summary>
        private bool GetAllEventsNormal(out List<ModelEvents> eventList)
        {
            eventList = null;
            var condition = new { };
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.events, EnumClass.EMethod.getlist, condition, 15000);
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
                        eventList = JsonConvert.DeserializeObject<List<ModelEvents>>(get.data.ToString(), config);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the other list methods, it returns a list rather than a bool and starts from an
        /// empty one. Any failure therefore gives an empty list, which the caller cannot tell apart
        /// from a type with no events. It makes no login check.
        /// </summary>
        public List<ModelEvents> GetEventsByType(string openType)
        {
            List<ModelEvents> eventList = new List<ModelEvents>();

            var condition = new { open_type = openType };
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.events, EnumClass.EMethod.getByType, condition, 15000);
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
                        eventList = JsonConvert.DeserializeObject<List<ModelEvents>>(get.data.ToString(), config);
                    }
                }
            }

            return eventList;
        }

        public bool SyncAllEvent()
        {
            // The Guid is sent as a string here, while the other calls pass the Guid itself, which
            // Json.NET writes in the same string form. This call also passes 90000 where the
            // others pass 15000.
            var condition = new { data_version = Guid.NewGuid().ToString() };
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.events, EnumClass.EMethod.sync_all, condition, 90000);
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Asks the server to sync one open_type, and returns true only when the reply envelope has
        /// code 0.
        /// </summary>
        public bool SyncTypeEvent(string openType)
        {
            var condition = new { open_type = openType, data_version = Guid.NewGuid() };
            var result = PostUrlJson<object>(EnumClass.EVersion.v5, EnumClass.EClass.events, EnumClass.EMethod.sync_type, condition, 15000);
            RootRtn get = JsonConvert.DeserializeObject<RootRtn>(result);
            if (get != null)
            {
                if (get.code == 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
