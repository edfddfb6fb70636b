/*
 * Empty internal class with no members.
 */
namespace LorroRix.Base
{
    internal class Class1
    {
    }
}
