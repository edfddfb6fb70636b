using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorroRix.Model
{
    /// <summary>
    /// A repeat plan (table TPlan, server v5/plan). State 1 active, 2 deleted.
    /// </summary>
    public class ModelPlan : ModelClientBase
    {
        public string plan_id { get; set; }

        private string _plan_name;
        public string plan_name
        {
            get { return _plan_name; }
            set
            {
                _plan_name = value;
                RaisePropertyChanged("plan_name");
            }
        }

        /// <summary>
        /// 1 daily, 2 weekly, 3 monthly, 4 yearly, 5 lunar yearly (EnumUIPlanType).
        /// </summary>
        public int plan_type { get; set; }

        /// <summary>
        /// RRULE text.
        /// </summary>
        public string plan_rule { get; set; }

        public List<string> tag_list { get; set; }

        /// <summary>
        /// When the plan last created its to-do.
        /// </summary>
        public DateTime? plan_create_note_time { get; set; }

        /// <summary>
        /// ModelPlanCondition as JSON.
        /// </summary>
        public string plan_condition { get; set; }

        public string plan_color { get; set; }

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

        public int ListIndex { get; set; }

        /// <summary>
        /// Snapshot of the fields the user edits, compared to skip saving an unchanged plan.
        /// </summary>
        public string GetImportInfo()
        {
            return string.Format("{0}|{1}|{2}|{3}|{4}", plan_name, plan_type, plan_rule, plan_condition, JsonConvert.SerializeObject(tag_list));
        }
    }
}
