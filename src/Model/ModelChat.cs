/*
 * Holds one chat entry: a showType number, its text and a timestamp kept as a string.
 */
using LorroRix.Common;

namespace LorroRix.Model
{
    public class ModelChat
    {
        public int showType { get; set; }
        public string content { get; set; }
        public string timestamp { get; set; }
    }
}
