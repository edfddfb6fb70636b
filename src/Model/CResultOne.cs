/*
 * Declares a class with no state whose only member is a parameterless constructor that does
 * nothing.
 */
namespace LorroRix.Model
{
    class CResultOne
    {
        public CResultOne()
        {

        }
    }
}
