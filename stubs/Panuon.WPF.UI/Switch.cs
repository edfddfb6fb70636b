// Stand-in for Panuon.WPF.UI's Switch: an on/off toggle drawn as a pill with a knob
// (its look is in Themes/Generic.xaml).

using System.Windows;
using System.Windows.Controls.Primitives;

namespace Panuon.WPF.UI
{
    public class Switch : ToggleButton
    {
        static Switch()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Switch), new FrameworkPropertyMetadata(typeof(Switch)));
        }
    }
}
