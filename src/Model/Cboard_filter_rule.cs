/*
 * Holds a filter rule as three string lists; the constructor keeps the two given list references
 * as they are and starts except_tag empty.
 */
using System.Collections.Generic;

namespace LorroRix.Model {
    public class Cboard_filter_rule {
        public Cboard_filter_rule(List<string> _contail_tag, List<string> _contain_list) {
            contain_tag = _contail_tag;
            except_tag = new List<string>();
            contain_list = _contain_list;
        }
        public List<string> contain_tag { get; set; }
        public List<string> except_tag { get; set; }
        public List<string> contain_list { get; set; }
    }
}
