// Stand-in for Panuon.WPF.UI's ButtonHelper: rounded corners for buttons.
// Setting CornerRadius gives the button a template whose Border uses that radius.

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Panuon.WPF.UI
{
    /// <summary>
    /// Setting CornerRadius here replaces the button's template with a Border built in code,
    /// whereas Panuon.WPF.UI does not swap templates but reads the radius in its own Button style.
    /// </summary>
    public static class ButtonHelper
    {
        /// <summary>
        /// Private here, with no GetCornerRadius; in Panuon.WPF.UI the property and its getter are
        /// public.
        /// </summary>
        private static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.RegisterAttached("CornerRadius", typeof(CornerRadius), typeof(ButtonHelper),
                new PropertyMetadata(new CornerRadius(0), OnCornerRadiusChanged));

        public static void SetCornerRadius(Button button, CornerRadius value)
        {
            button.SetValue(CornerRadiusProperty, value);
        }

        private static void OnCornerRadiusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Button button && !(button.Template?.Resources.Contains(typeof(ButtonHelper)) ?? false))
            {
                button.Template = CreateTemplate();
            }
        }

        /// <summary>
        /// A Border bound to the button's radius, background, border and padding around its content.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.CornerRadiusProperty, FromButton(CornerRadiusProperty));
            border.SetBinding(Border.BackgroundProperty, FromButton(Control.BackgroundProperty));
            border.SetBinding(Border.BorderBrushProperty, FromButton(Control.BorderBrushProperty));
            border.SetBinding(Border.BorderThicknessProperty, FromButton(Control.BorderThicknessProperty));
            border.SetBinding(Border.PaddingProperty, FromButton(Control.PaddingProperty));
            border.SetValue(UIElement.SnapsToDevicePixelsProperty, true);

            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(FrameworkElement.HorizontalAlignmentProperty, FromButton(Control.HorizontalContentAlignmentProperty));
            presenter.SetBinding(FrameworkElement.VerticalAlignmentProperty, FromButton(Control.VerticalContentAlignmentProperty));
            presenter.SetValue(ContentPresenter.RecognizesAccessKeyProperty, true);
            border.AppendChild(presenter);

            var template = new ControlTemplate(typeof(Button)) { VisualTree = border };
            // Marks the template as this helper's, so a second radius change keeps it.
            template.Resources[typeof(ButtonHelper)] = true;
            template.Seal();
            return template;
        }

        private static Binding FromButton(DependencyProperty property)
        {
            return new Binding { Path = new PropertyPath(property), RelativeSource = RelativeSource.TemplatedParent };
        }
    }
}
