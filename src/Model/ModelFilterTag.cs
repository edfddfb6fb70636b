/*
 * One entry in a tag filter list; the count is a string and the visibility is a WPF Visibility.
 */
using LorroRix.Common;
using System.Windows;

namespace LorroRix.Model {
    public class ModelFilterTag {
        public string Tag_Id { get; set; }
        public string Tag_Name { get; set; }
        public string Tag_Count { get; set; }
        public bool Tag_Checked { get; set; }
        public Visibility Tag_Vb { get; set; }
    }
}
