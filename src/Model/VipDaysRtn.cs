/*
 * VIP days left, a recharge-record flag held as an int, and the expiry date as text.
 */
namespace LorroRix.Model
{
    public class VipDaysRtn
    {
        public int vip_days { get; set; }

        public int has_recharge_record { get; set; }

        public string expiration_date { get; set; }
    }
}
