/*
 * Holds a code string and a state string as its only fields.
 */
namespace LorroRix.Model
{
    public class ModelMicrosoft
    {
        public string code { get; set; }
        public string state { get; set; }
    }
}
