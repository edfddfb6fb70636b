/*
 * Describes one event by category, action, name and value; when the last two arguments are
 * omitted, the constructor sets value to an empty string and urlref to false.
 */
namespace LorroRix.Model {
    public class ModelEvent {
        public string category { get; set; }
        public string action { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public bool urlref { get; set; }
        public ModelEvent(string category, string action, string name, string value = "", bool urlref = false) {
            this.category = category;
            this.action = action;
            this.name = name;
            this.value = value;
            this.urlref = urlref;
        }
    }
}
