/*
 * Holds one tag's id and name plus view-only flags and statistics texts. Every property except
 * tag_id stores its new value first and then calls the inherited RaisePropertyChanged with its own
 * name, so a listener already reads the new value.
 */
namespace LorroRix.Model
{
    /// <summary>
    /// A tag (table TTag, server v5/tag); state 2 is deleted. The other members are for the tag
    /// views only.
    /// </summary>
    public class ModelTag : ModelClientBase
    {
        /// <summary>
        /// A plain auto-property: changing tag_id calls RaisePropertyChanged for nothing.
        /// </summary>
        public string tag_id { get; set; }

        private string _tag_name;
        public string tag_name
        {
            get { return _tag_name; }
            set
            {
                _tag_name = value;
                // The string must match the property name exactly; renaming the property without
                // this string would notify under the old name.
                RaisePropertyChanged("tag_name");
            }
        }

        private bool _isFix;
        public bool isFix
        {
            get { return _isFix; }
            set
            {
                // No equality check, so setting the same value still calls RaisePropertyChanged.
                _isFix = value;
                RaisePropertyChanged("isFix");
            }
        }

        private bool _isNotShowIcon;
        public bool isNotShowIcon
        {
            get { return _isNotShowIcon; }
            set
            {
                _isNotShowIcon = value;
                RaisePropertyChanged("isNotShowIcon");
            }
        }

        private string _listStatistics;
        public string listStatistics
        {
            get { return _listStatistics; }
            set
            {
                _listStatistics = value;
                RaisePropertyChanged("listStatistics");
            }
        }

        private string _memoStatistics;
        public string memoStatistics
        {
            get { return _memoStatistics; }
            set
            {
                _memoStatistics = value;
                RaisePropertyChanged("memoStatistics");
            }
        }
    }
}
