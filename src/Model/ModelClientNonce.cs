/*
 * Holds a single nonce string as its only field.
 */
namespace LorroRix.Model
{
    public class ModelClientNonce
    {
        public string nonce { get; set; }
    }
}
