namespace LorroRix.Model
{
    /// <summary>
    /// A key and a value handed together as one request parameter.
    /// </summary>
    public class ParamPair<TKey, TValue>
    {
        public ParamPair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }
}
