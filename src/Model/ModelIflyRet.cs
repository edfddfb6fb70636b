/*
 * Holds a service reply with action, code, desc, sid and a data string. A separate chain of types
 * describes a nested result: IflyRetData holds cn, cn holds st, and st holds lists of rt, ws and
 * cw in turn. Each cw carries two strings.
 */
using System.Collections.Generic;

namespace LorroRix.Model
{
    public class ModelIflyRet
    {
        public string action { get; set; }
        public string code { get; set; }
        /// <summary>
        /// Kept as raw text; nothing here turns it into IflyRetData.
        /// </summary>
        public string data { get; set; }
        public string desc { get; set; }
        public string sid { get; set; }
    }

    public class IflyRetData
    {
        public int seg_id { get; set; }
        public bool ls { get; set; }
        public IflyRetCn cn { get; set; }
    }
    public class IflyRetCn
    {
        public IflyRetSt st { get; set; }
    }
    public class IflyRetSt
    {
        public List<IflyRetRt> rt { get; set; }
    }
    public class IflyRetRt
    {
        public List<IflyRetWs> ws { get; set; }
    }
    public class IflyRetWs
    {
        public List<IflyRetCw> cw { get; set; }
        public int wb { get; set; }
        public int we { get; set; }
    }
    public class IflyRetCw { 


        public string wp { get; set; }
        public string w { get; set; }
    }
}
