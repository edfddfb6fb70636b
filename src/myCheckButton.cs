using LorroRix.ViewCtrl;

namespace LorroRix
{
    /// <summary>
    /// The older recharge window's product button is the app's uPrice.
    /// </summary>
    public class myCheckButton : uPrice
    {
    }
}
