/*
 * Groups one day's text, its lunnar string and a list of ModelDayTask items behind plain get/set
 * properties.
 */
using System.Collections.Generic;

namespace LorroRix.Model
{
    public class ModelDayInfo
    {
        private string _day;
        private string _lunnar;
        /// <summary>
        /// This field has no initializer, so day_tasks is null until a caller assigns a list. Code
        /// that adds tasks must create the list first.
        /// </summary>
        private List<ModelDayTask> _day_tasks;

        /// <summary>
        /// 日
        /// </summary>
        public string day
        {
            get { return _day; }
            set { _day = value; }
        }

        /// <summary>
        /// 农历
        /// </summary>
        public string lunnar
        {
            get { return _lunnar; }
            set { _lunnar = value; }
        }

        /// <summary>
        /// 任务
        /// </summary>
        public List<ModelDayTask> day_tasks
        {
            get { return _day_tasks; }
            set { _day_tasks = value; }
        }

    }
}
