/*
 * Batch wrapper with a numeric uid and the client's version and time. list_batch_data is typed
 * object, so any payload can be attached.
 */
using System;

namespace LorroRix.Model
{
    class ModelBatchItems
    {
        public long uid { get; set; }
        public string client_ver { get; set; }
        public DateTime client_time { get; set; }
        public object list_batch_data { get; set; }
    }
}
