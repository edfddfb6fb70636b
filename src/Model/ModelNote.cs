/*
 * Holds two near-identical bindable board models, ModelNote and ModelBoard, plus the
 * Cnote_filter_rule filter holder. Each board stores its filter rule and its list order as JSON
 * strings. The board_filter_rule_TagList and list_sort_resultEx properties deserialize those
 * strings on every read into fresh objects. They serialize assigned objects back through the
 * string setters, so the strings stay the only stored form. Empty or bad JSON never escapes a
 * getter: it falls back to an empty list, or to a rule built from CState.contain_listDefault.
 * ModelBoard also logs the failure through WriteLog and adds a type property.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using LorroRix.Base;
using LorroRix.Common;
using LorroRix.Module;
using LorroRix.Utils;

namespace LorroRix.Model
{
    /// <summary>
    /// Shares the board fields and JSON views of ModelBoard, but its getters swallow parse errors
    /// without logging them, and it has no type property.
    /// </summary>
    public class ModelNote : ModelClientBase
    {
        private string _board_id;
        public string board_id
        {
            get { return _board_id; }
            // Each setter here raises a notification on every assignment, whether or not the value
            // is equal, using the property's exact name.
            set {
                _board_id = value;
                RaisePropertyChanged("board_id");
            }
        }

        private string _board_name;
        public string board_name
        {
            get { return _board_name; }
            set
            {
                _board_name = value;
                RaisePropertyChanged("board_name");
            }
        }

        private int _board_filter_type;
        public int board_filter_type
        {
            get { return _board_filter_type; }
            set
            {
                _board_filter_type = value;
                RaisePropertyChanged("board_filter_type");
            }
        }

        private string _board_filter_rule;
        public string board_filter_rule
        {
            get { return _board_filter_rule; }
            set
            {
                _board_filter_rule = value;
                RaisePropertyChanged("board_filter_rule");
            }
        }

        public Cboard_filter_rule board_filter_rule_TagList
        {
            get
            {
                // Parsing happens on every read and returns a new object each time. Edits to the
                // returned rule are lost unless it is assigned back through the setter.
                if (!string.IsNullOrWhiteSpace(_board_filter_rule))
                {
                    Cboard_filter_rule treeNoteRtn = null;
                    try
                    {
                        treeNoteRtn = Newtonsoft.Json.JsonConvert.DeserializeObject<Cboard_filter_rule>(_board_filter_rule);
                    }
                    catch (Exception)
                    {

                    }
                    // A null result covers both a thrown exception and JSON text that deserializes
                    // to null, such as the literal null.
                    if (treeNoteRtn == null)
                    {
                        // The fallback rule is built from an empty list and
                        // CState.contain_listDefault, the same as for empty text.
                        treeNoteRtn = new Cboard_filter_rule(new List<string>(), CState.contain_listDefault);
                    }
                    return treeNoteRtn;
                }
                return new Cboard_filter_rule(new List<string>(), CState.contain_listDefault);
            }
            set
            {
                // Serializing into board_filter_rule goes through that setter, so the stored
                // string changes and its notification fires.
                this.board_filter_rule = JsonConvert.SerializeObject(value);
            }
        }

        private string _list_sort_result;
        public string list_sort_result
        {
            get { return _list_sort_result; }
            set
            {
                _list_sort_result = value;
                RaisePropertyChanged("list_sort_result");
            }
        }

        public List<string> list_sort_resultEx
        {
            get
            {
                // Example: a JSON array holding two ids yields a two-item list; empty, whitespace,
                // malformed or null text yields an empty list.
                if (!string.IsNullOrWhiteSpace(_list_sort_result))
                {
                    List<string> treeNoteRtn = null;
                    try
                    {
                        treeNoteRtn = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(_list_sort_result);
                    }
                    catch (Exception)
                    {

                    }
                    if (treeNoteRtn == null)
                    {
                        treeNoteRtn = new List<string>();
                    }
                    return treeNoteRtn;
                }
                return new List<string>();
            }
            set
            {
                // Assigning null stores the text null, which the getter later reads back as an
                // empty list.
                list_sort_result = JsonConvert.SerializeObject(value);
            }
        }

        public string GetImportInfo()
        {
            // The name and the raw sort JSON are joined with no separator: a board named Work with
            // sort text [1] gives Work[1], and a null part prints as empty.
            return string.Format("{0}{1}", _board_name, list_sort_result);
        }

        private int _isHide;
        public int isHide
        {
            get { return _isHide; }
            set
            {
                _isHide = value;
                RaisePropertyChanged("isHide");
            }
        }

        private bool _isStatusTextVisible;
        public bool isStatusTextVisible
        {
            get { return _isStatusTextVisible; }
            set
            {
                _isStatusTextVisible = value;
                RaisePropertyChanged("isStatusTextVisible");
            }
        }

        private string _statusText;
        public string statusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                RaisePropertyChanged("statusText");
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

        private string _boardItemCount;
        public string boardItemCount
        {
            get { return _boardItemCount; }
            set
            {
                _boardItemCount = value;
                RaisePropertyChanged("boardItemCount");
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

        private bool _IsMenuChecked;
        public bool IsMenuChecked
        {
            get { return _IsMenuChecked; }
            set
            {
                _IsMenuChecked = value;
                RaisePropertyChanged("IsMenuChecked");
            }
        }

        /// <summary>
        /// ListIndex is a plain auto-property that raises no notification, so changing it does not
        /// refresh bindings.
        /// </summary>
        public int ListIndex { get; set; }

    }

    /// <summary>
    /// Filter rule with a list of included tags, a list of excluded tags and a list of included
    /// ids.
    /// </summary>
    public class Cnote_filter_rule
    {
        public Cnote_filter_rule(List<string> _contail_tag, List<string> _contain_list)
        {
            // The constructor keeps the passed lists by reference, so later changes made by the
            // caller show through. except_tag always starts as a new empty list.
            this.contain_tag = _contail_tag;
            this.except_tag = new List<string>();
            contain_list = _contain_list;
        }
        public List<string> contain_tag { get; set; }
        public List<string> except_tag { get; set; }


        /// <summary>
        /// 画板id-str数组
        /// </summary>
        public List<string> contain_list { get; set; }
    }

    /// <summary>
    /// Bindable board model with the same fields and JSON views as ModelNote, plus a type property.
    /// Its JSON getters log parse failures instead of dropping them silently.
    /// </summary>
    public class ModelBoard : ModelClientBase
    {
        private string _board_id;
        public string board_id
        {
            get { return _board_id; }
            set {
                _board_id = value;
                RaisePropertyChanged("board_id");
            }
        }

        private string _board_name;
        public string board_name
        {
            get { return _board_name; }
            set
            {
                _board_name = value;
                RaisePropertyChanged("board_name");
            }
        }

        private int _board_filter_type;
        public int board_filter_type
        {
            get { return _board_filter_type; }
            set
            {
                _board_filter_type = value;
                RaisePropertyChanged("board_filter_type");
            }
        }

        private string _board_filter_rule;
        public string board_filter_rule
        {
            get { return _board_filter_rule; }
            set
            {
                _board_filter_rule = value;
                RaisePropertyChanged("board_filter_rule");
            }
        }

        public Cboard_filter_rule board_filter_rule_TagList
        {
            get
            {
                // Same flow as in ModelNote: empty text gives the default rule, and other text is
                // parsed on every read into a fresh object.
                if (!string.IsNullOrWhiteSpace(_board_filter_rule))
                {
                    Cboard_filter_rule treeNoteRtn = null;
                    try
                    {
                        treeNoteRtn = Newtonsoft.Json.JsonConvert.DeserializeObject<Cboard_filter_rule>(_board_filter_rule);
                    }
                    catch (Exception ex)
                    {
                        // The failure is written through WriteLog.Write, which also passes it to
                        // CrashReporter, and the getter still returns the default rule.
                        WriteLog.Write("ModelBoard.board_filter_rule_TagList Deserialize", ex);
                    }
                    if (treeNoteRtn == null)
                    {
                        treeNoteRtn = new Cboard_filter_rule(new List<string>(), CState.contain_listDefault);
                    }
                    return treeNoteRtn;
                }
                return new Cboard_filter_rule(new List<string>(), CState.contain_listDefault);
            }
            set
            {
                // The setter serializes the assigned rule, so a later read yields an equal but
                // separate object, never the instance that was assigned.
                this.board_filter_rule = JsonConvert.SerializeObject(value);
            }
        }

        private string _list_sort_result;
        public string list_sort_result
        {
            get { return _list_sort_result; }
            set
            {
                _list_sort_result = value;
                RaisePropertyChanged("list_sort_result");
            }
        }

        public List<string> list_sort_resultEx
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_list_sort_result))
                {
                    List<string> treeNoteRtn = null;
                    try
                    {
                        treeNoteRtn = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(_list_sort_result);
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged the same way as for the filter rule, and then an
                        // empty list is returned so callers can iterate without a null check.
                        WriteLog.Write("ModelBoard.list_sort_result Deserialize", ex);
                    }
                    if (treeNoteRtn == null)
                    {
                        treeNoteRtn = new List<string>();
                    }
                    return treeNoteRtn;
                }
                return new List<string>();
            }
            set
            {
                // Goes through list_sort_result so the JSON text and its notification stay in step
                // with this view.
                list_sort_result = JsonConvert.SerializeObject(value);
            }
        }

        public string GetImportInfo()
        {
            // Same concatenation as ModelNote.GetImportInfo, so both types produce identical text
            // for equal name and sort data.
            return string.Format("{0}{1}", _board_name, list_sort_result);
        }

        private int _type;
        public int type
        {
            get { return _type; }
            set
            {
                // type exists only on ModelBoard, so code that copies between ModelNote and
                // ModelBoard must handle it separately.
                _type = value;
                RaisePropertyChanged("type");
            }
        }

        private int _isHide;
        public int isHide
        {
            get { return _isHide; }
            set
            {
                _isHide = value;
                RaisePropertyChanged("isHide");
            }
        }

        private bool _isStatusTextVisible;
        public bool isStatusTextVisible
        {
            get { return _isStatusTextVisible; }
            set
            {
                _isStatusTextVisible = value;
                RaisePropertyChanged("isStatusTextVisible");
            }
        }

        private string _statusText;
        public string statusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value;
                RaisePropertyChanged("statusText");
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

        private string _boardItemCount;
        public string boardItemCount
        {
            get { return _boardItemCount; }
            set
            {
                _boardItemCount = value;
                RaisePropertyChanged("boardItemCount");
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

        private bool _IsMenuChecked;
        public bool IsMenuChecked
        {
            get { return _IsMenuChecked; }
            set
            {
                _IsMenuChecked = value;
                RaisePropertyChanged("IsMenuChecked");
            }
        }

        /// <summary>
        /// ListIndex raises no notification here either.
        /// </summary>
        public int ListIndex { get; set; }

    }
}
