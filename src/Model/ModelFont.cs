/*
 * Pairs a font's name with a path string.
 */
namespace LorroRix.Model {
    public class ModelFont {
        public string name { get; set; }
        public string path { get; set; }
    }
}
