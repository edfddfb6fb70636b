// Stand-in for Panuon.WPF.UI's ButtonShape (the app only names the type in an alias).

namespace Panuon.WPF.UI
{
    public enum ButtonShape
    {
    }
}
