using System;

namespace LorroRix.Model
{
    /// <summary>
    /// A time parsed from its string and cached: parsed again when the string changes, while a
    /// value set directly holds until then.
    /// </summary>
    internal class ParsedTime
    {
        private DateTime? value;
        private string source;
        private bool parsed;

        public DateTime? Get(string text)
        {
            if (!parsed || source != text)
            {
                Refresh(text);
            }
            return value;
        }

        public void Set(DateTime? newValue, string text)
        {
            value = newValue;
            source = text;
            parsed = true;
        }

        public void Refresh(string text)
        {
            Set(Parse(text), text);
        }

        /// <summary>
        /// Null for empty or unparsable text.
        /// </summary>
        public static DateTime? Parse(string text)
        {
            DateTime result;
            return !string.IsNullOrWhiteSpace(text) && DateTime.TryParse(text, out result) ? result : (DateTime?)null;
        }
    }
}
