/*
 * Stores a board's ordering as a JSON string, alongside a uid and timestamps, and exposes a list
 * view that converts to and from that string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LorroRix.Model
{
    public class ModelBoardSort
    {
        public string uid { get; set; }
        public string board_sort_result { get; set; }
        /// <summary>
        /// Each get parses the string again and returns a new list, so edits to the returned list
        /// change nothing until the list is assigned back. Blank text, malformed JSON or the text
        /// "null" all yield an empty list. Setting null stores the text "null", which reads back as
        /// empty.
        /// </summary>
        public List<string> board_sort_result_list {
            get
            {
                if (!string.IsNullOrWhiteSpace(board_sort_result)) {
                    List<string> _rs = null;
                    try
                    {
                        _rs = JsonConvert.DeserializeObject<List<string>>(board_sort_result);
                    }
                    catch (Exception)
                    { }
                    if (_rs == null)
                    {
                        _rs = new List<string>();
                    }
                    return _rs;
                }
                else {
                    return new List<string>();
                }
            }
            set
            {
                board_sort_result = JsonConvert.SerializeObject(value);
            }
        }
        public DateTime create_time { get; set; }
        public DateTime modify_time { get; set; }
    }
}
