/*
 * Four string properties describing an activity: its name, description, status and
 * has_paid_year_activity text.
 */
namespace LorroRix.Model
{
    public class ModelRtnActivityStatus
    {
        public string activity_name { get; set; }

        public string activity_desc { get; set; }

        public string activity_status { get; set; }

        public string has_paid_year_activity { get; set; }
    }
}
