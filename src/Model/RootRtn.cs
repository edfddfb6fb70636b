/*
 * Reply envelope with code, message and data, in a typed generic form that also carries tradeNo
 * and in an untyped object form.
 */
namespace LorroRix.Model
{
    public class RootRtn<T>
    {
        public int code { get; set; }

        public string msg { get; set; }

        public T data { get; set; }

        public string tradeNo { get; set; }
    }

    public class RootRtn
    {
        public int code { get; set; }

        public string msg { get; set; }

        public object data { get; set; }
    }
}
