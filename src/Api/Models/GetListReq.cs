namespace LorroRix.Api.Models
{
    /// <summary>
    /// Which time a list query selects by.
    /// </summary>
    public enum EGetListReqType
    {
        byDoneTime,
    }

    /// <summary>
    /// List query by one time field from a start time; query_type carries the member name.
    /// </summary>
    public class GetListReq : JsonBase
    {
        public GetListReq(EGetListReqType type, string time)
        {
            query_type = type.ToString();
            query_time_from = time;
        }

        public string query_type { get; set; }

        public string query_time_from { get; set; }
    }
}
