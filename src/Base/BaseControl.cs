/*
 * Empty UserControl subclass that adds nothing to the base behavior.
 */
using System.Windows.Controls;
using LorroRix.Module;

namespace LorroRix.Base
{
    public class BaseControl : UserControl
    {
        public BaseControl()
        {
        }
    }
}
