/*
 * Carries a user id, as a long, together with a token.
 */
namespace LorroRix.Model
{
    public class ModelActivity
    {
        public long uid { get; set; }

        public string token { get; set; }
    }
}
