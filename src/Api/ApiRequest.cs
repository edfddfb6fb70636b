using System;
using LorroRix.Model;

namespace LorroRix.Api
{
    /// <summary>
    /// Request body that carries only a fresh nonce; sent where a call needs no parameters.
    /// </summary>
    public class JsonBase : ModelClientNonce
    {
        public JsonBase()
        {
            nonce = Guid.NewGuid().ToString();
        }
    }

    /// <summary>
    /// Request with one login type (login_auth/get).
    /// </summary>
    public class Str<T> : JsonBase
    {
        public Str(T value)
        {
            open_type = value;
        }

        public T open_type { get; set; }
    }

    /// <summary>
    /// Request with one position, as the weather calls send it.
    /// </summary>
    public class PositionStr<T> : JsonBase
    {
        public PositionStr(T value)
        {
            position = value;
        }

        public T position { get; set; }
    }

    /// <summary>
    /// Request with one calendar id (programme/getlistById).
    /// </summary>
    public class CommonIdStr<T> : JsonBase
    {
        public CommonIdStr(T value)
        {
            calendar_id = value;
        }

        public T calendar_id { get; set; }
    }
}
