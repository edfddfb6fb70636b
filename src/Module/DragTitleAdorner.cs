using System.Globalization;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using LorroRix.Common;

namespace LorroRix.Module
{
    /// <summary>
    /// Shows the dragged item's title at the pointer while a list or memo row is dragged. The
    /// widgets add a new one on each DragOver and remove the old ones, so it only draws.
    /// </summary>
    public class DragTitleAdorner : Adorner
    {
        private const double MaxTextWidth = 240;
        private readonly Point _position;
        private readonly string _title;

        public DragTitleAdorner(UIElement adornedElement, Point position, string title) : base(adornedElement)
        {
            _position = position;
            _title = title;
            // The drop target under the pointer must keep receiving the drag events.
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (string.IsNullOrEmpty(_title))
            {
                return;
            }
            FormattedText text = new FormattedText(_title, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(CState.fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                14, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip)
            {
                MaxTextWidth = MaxTextWidth,
                MaxLineCount = 1,
                Trimming = TextTrimming.CharacterEllipsis
            };
            // Drawn just right of and below the pointer so the cursor does not cover the text.
            Rect box = new Rect(_position.X + 12, _position.Y + 8, text.Width + 16, text.Height + 8);
            drawingContext.DrawRoundedRectangle(new SolidColorBrush(Color.FromArgb(0xCC, 0x33, 0x33, 0x33)), null, box, 4, 4);
            drawingContext.DrawText(text, new Point(box.X + 8, box.Y + 4));
        }
    }
}
