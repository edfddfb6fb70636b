/*
 * Plain property bags with no behavior; the login result nests its details in loginInfo, and the
 * payment and activity flags are held as strings, not booleans.
 */
namespace LorroRix.Model
{
    public class LenovoLoginRtn
    {
        public LenovoLoginInfo loginInfo { get; set; }
    }

    public class LenovoLoginInfo
    {
        public string version { get; set; }
        public bool loginstatus { get; set; }
        public string token { get; set; }
    }

    public class CanBuyDiscountRtn
    {
        public string can_pay { get; set; }
    }

    public class ActivityStatus
    {
        public string activity_name { get; set; }
        public string activity_desc { get; set; }
        public string activity_status { get; set; }
        public string has_paid_year_activity { get; set; }
    }
}
