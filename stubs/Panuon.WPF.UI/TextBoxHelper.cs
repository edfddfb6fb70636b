// Stand-in for Panuon.WPF.UI's TextBoxHelper: a watermark (hint text) on a TextBox, shown while
// the box is empty, in WatermarkForeground (gray unless set).

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Panuon.WPF.UI
{
    /// <summary>
    /// The watermark here is an adorner, kept in a private attached property and shown only while
    /// the box is visible, empty and has watermark text; Panuon.WPF.UI draws it inside its own
    /// TextBox template instead.
    /// </summary>
    public static class TextBoxHelper
    {
        /// <summary>
        /// Private here, with a private getter, unlike Panuon.WPF.UI, which exposes both
        /// WatermarkProperty and GetWatermark publicly.
        /// </summary>
        private static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.RegisterAttached("Watermark", typeof(string), typeof(TextBoxHelper),
                new PropertyMetadata(null, OnWatermarkChanged));

        private static readonly DependencyProperty WatermarkForegroundProperty =
            DependencyProperty.RegisterAttached("WatermarkForeground", typeof(Brush), typeof(TextBoxHelper),
                new PropertyMetadata(Brushes.Gray, OnWatermarkChanged));

        private static readonly DependencyProperty AdornerProperty =
            DependencyProperty.RegisterAttached("Adorner", typeof(WatermarkAdorner), typeof(TextBoxHelper),
                new PropertyMetadata(null));

        private static string GetWatermark(TextBox textBox)
        {
            return (string)textBox.GetValue(WatermarkProperty);
        }

        public static void SetWatermark(TextBox textBox, string value)
        {
            textBox.SetValue(WatermarkProperty, value);
        }

        public static Brush GetWatermarkForeground(TextBox textBox)
        {
            return (Brush)textBox.GetValue(WatermarkForegroundProperty);
        }

        public static void SetWatermarkForeground(TextBox textBox, Brush value)
        {
            textBox.SetValue(WatermarkForegroundProperty, value);
        }

        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TextBox textBox))
            {
                return;
            }
            // Hooked once per box; the handlers read the current values each time.
            if (textBox.ReadLocalValue(AdornerProperty) == DependencyProperty.UnsetValue)
            {
                textBox.SetValue(AdornerProperty, null);
                textBox.TextChanged += (s, args) => Refresh(textBox);
                textBox.Loaded += (s, args) => Refresh(textBox);
                textBox.IsVisibleChanged += (s, args) => Refresh(textBox);
            }
            Refresh(textBox);
        }

        /// <summary>
        /// Adds the watermark while the box is empty and has a watermark; removes it otherwise.
        /// </summary>
        private static void Refresh(TextBox textBox)
        {
            var adorner = (WatermarkAdorner)textBox.GetValue(AdornerProperty);
            bool show = textBox.IsVisible && string.IsNullOrEmpty(textBox.Text) && !string.IsNullOrEmpty(GetWatermark(textBox));
            if (show)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(textBox);
                if (layer == null)
                {
                    // Not in a window yet: Loaded tries again.
                    return;
                }
                if (adorner == null)
                {
                    adorner = new WatermarkAdorner(textBox);
                    layer.Add(adorner);
                    textBox.SetValue(AdornerProperty, adorner);
                }
                adorner.Update(GetWatermark(textBox), GetWatermarkForeground(textBox));
            }
            else if (adorner != null)
            {
                AdornerLayer.GetAdornerLayer(textBox)?.Remove(adorner);
                textBox.SetValue(AdornerProperty, null);
            }
        }

        private sealed class WatermarkAdorner : Adorner
        {
            private readonly TextBlock text;

            public WatermarkAdorner(TextBox textBox) : base(textBox)
            {
                IsHitTestVisible = false;
                text = new TextBlock
                {
                    IsHitTestVisible = false,
                    TextTrimming = TextTrimming.CharacterEllipsis,
                    VerticalAlignment = textBox.AcceptsReturn ? VerticalAlignment.Top : VerticalAlignment.Center
                };
                AddVisualChild(text);
            }

            public void Update(string watermark, Brush foreground)
            {
                var textBox = (TextBox)AdornedElement;
                text.Text = watermark;
                text.Foreground = foreground;
                text.FontFamily = textBox.FontFamily;
                text.FontSize = textBox.FontSize;
                // The caret sits past the border, padding and the text host's 2-px margin.
                Thickness border = textBox.BorderThickness;
                Thickness padding = textBox.Padding;
                text.Margin = new Thickness(border.Left + padding.Left + 2, border.Top + padding.Top, border.Right + padding.Right + 2, border.Bottom + padding.Bottom);
                InvalidateMeasure();
                InvalidateVisual();
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            protected override Visual GetVisualChild(int index)
            {
                return text;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                Size size = AdornedElement.RenderSize;
                text.Measure(size);
                return size;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                text.Arrange(new Rect(AdornedElement.RenderSize));
                return AdornedElement.RenderSize;
            }
        }
    }
}
