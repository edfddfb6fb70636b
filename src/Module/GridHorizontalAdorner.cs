/*
 * Two adorners that let the user resize an element by dragging round handles on its edges. Each
 * adorner has a single Grid as its visual child, holding the thumbs. The Grid is arranged half a
 * thumb outside the adorned bounds, so each handle straddles its edge. Every DragDelta writes the
 * element's Margin and Width or Height directly. Releasing the mouse after a drag raises
 * TimeSizeChanged once with the adorned element, so the owner can act on the final size. The
 * horizontal adorner has left and right handles bounded by leftmost and rightmost; the vertical
 * one uses only top and bottom handles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using LorroRix.Common;
using LorroRix.EventArg;

namespace LorroRix.Module
{
    public class GridHorizontalAdorner : Adorner
    {
        /// <summary>
        /// Smallest left margin a left-handle drag may produce; a drag past it pins the margin
        /// here.
        /// </summary>
        public double leftmost { get; set; }
        /// <summary>
        /// Smallest right margin a right-handle drag may produce.
        /// </summary>
        public double rightmost { get; set; }

        private Thumb _leftThumb;
        private Thumb _rightThumb;
        private Grid _grid;
        private UIElement _adornedElement;
        /// <summary>
        /// Set at the end of every DragDelta and cleared when TimeSizeChanged is raised, so a click
        /// with no drag raises nothing.
        /// </summary>
        private bool IsSizeChanged = false;
        public bool IsMouseEnter = false;
        public delegate void TimeTaskSizeChangedEventHandler(TimeSizeChangedEventArgs e);
        public event TimeTaskSizeChangedEventHandler TimeSizeChanged;
        public GridHorizontalAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _adornedElement = adornedElement;
            _leftThumb = new Thumb
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Cursor = Cursors.SizeWE,
            };

            _rightThumb = new Thumb
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Cursor = Cursors.SizeWE,
            };

            _grid = new Grid();
            _grid.Children.Add(_leftThumb);
            _grid.Children.Add(_rightThumb);

            AddVisualChild(_grid);

            // Applies the same size, template and handlers to both thumbs.
            foreach (Thumb thumb in _grid.Children)
            {
                thumb.Width = 16;
                thumb.Height = 16;
                thumb.Background = Brushes.Green;
                // The template replaces the default thumb look with an 8x8 white circle with a
                // grey outline, drawn inside the 16x16 thumb box.
                thumb.Template = new ControlTemplate(typeof(Thumb))
                {
                    VisualTree = GetFactory(new SolidColorBrush(System.Windows.Media.Colors.White))
                };
                thumb.MouseLeave += Thumb_MouseLeave;
                thumb.PreviewMouseUp += Thumb_MouseUp;
                thumb.DragDelta += Thumb_DragDelta;
            }
        }

        /// <summary>
        /// There is only one visual child, so the index is ignored.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _grid;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The Grid is shifted up and left by half a thumb and grown by one thumb each way. For
            // finalSize 100x30 it spans (-8,-8) to (108,38); the left thumb centres at x=0, the
            // right at x=100, and both at y=15.
            _grid.Arrange(new Rect(new Point(-_leftThumb.Width / 2, -_leftThumb.Height / 2), new Size(finalSize.Width + _leftThumb.Width, finalSize.Height + _leftThumb.Height)));
            return finalSize;
        }
        private void Thumb_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving either thumb removes both thumbs from the grid, so the handles disappear
            // from the adorner.
            _grid.Children.Clear();
        }
        private void Thumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Raises only when a drag has happened since the last notification, then clears the
            // flag so one release gives one event.
            if (TimeSizeChanged != null && IsSizeChanged)
            {
                IsSizeChanged = false;
                TimeSizeChangedEventArgs para = new TimeSizeChangedEventArgs()
                {
                    element = _adornedElement,
                };
                TimeSizeChanged(para);
            }
        }
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Casts to FrameworkElement because Margin and Width are needed to resize.
            FrameworkElement adornedElement = _adornedElement as FrameworkElement;
            FrameworkElement thumb = sender as FrameworkElement;
            double left;
            double right;
            double width;
            // The flag always ends true after this handler, whether or not the new size was
            // applied.
            IsSizeChanged = false;
            // Left handle: the left margin moves with the drag and the width changes by the
            // opposite amount, so the right edge stays put.
            if (thumb.HorizontalAlignment == HorizontalAlignment.Left)
            {
                right = adornedElement.Margin.Right;
                left = adornedElement.Margin.Left + e.HorizontalChange;
                // At leftmost the left margin is pinned and the width grows only by the distance moved to it.
                if (left < leftmost)
                {
                    left = leftmost;
                    // Example: Margin.Left 50, leftmost 20, Width 100, drag -40 gives left 10,
                    // under 20, so left becomes 20 and width 100 + (50 - 20) = 130, keeping the
                    // right edge fixed.
                    width = (double.IsNaN(adornedElement.Width) ? adornedElement.ActualWidth : adornedElement.Width) + (adornedElement.Margin.Left - leftmost);
                }
                else
                {
                    // Example: Margin.Left 50, Width 100, drag +10 gives left 60 and width 90.
                    // When Width is NaN (auto size), ActualWidth is used as the base.
                    width = (double.IsNaN(adornedElement.Width) ? adornedElement.ActualWidth : adornedElement.Width) - (e.HorizontalChange);
                }
            }
            else
            {
                left = adornedElement.Margin.Left;
                // Right handle: dragging right reduces the right margin and grows the width by the
                // same amount; right 30 with drag +10 gives right 20 and width +10.
                right = adornedElement.Margin.Right - e.HorizontalChange;
                if (right < rightmost)
                {
                    // At rightmost the right margin is pinned and Width is kept as it was.
                    right = rightmost;
                    width = adornedElement.Width;
                }
                else
                {
                    width = (double.IsNaN(adornedElement.Width) ? adornedElement.ActualWidth : adornedElement.Width) + (e.HorizontalChange);
                }
            }
            // Center-aligned thumbs never resize. A negative width is not applied, because a
            // FrameworkElement does not accept a negative Width, so margin and width stay
            // unchanged for that step.
            if (thumb.HorizontalAlignment != HorizontalAlignment.Center && width >= 0)
            {
                adornedElement.Margin = new Thickness(left, adornedElement.Margin.Top, right, adornedElement.Margin.Bottom);
                adornedElement.Width = width;
            }
            IsSizeChanged = true;
        }
        /// <summary>
        /// Builds the ellipse visual tree used as each thumb's template.
        /// </summary>
        private FrameworkElementFactory GetFactory(Brush back)
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Ellipse));
            factory.SetValue(Ellipse.HeightProperty, 8.0);
            factory.SetValue(Ellipse.WidthProperty, 8.0);
            factory.SetValue(Ellipse.FillProperty, back);
            factory.SetValue(Ellipse.StrokeProperty, ColorHelper.GetBrush("#999999"));
            factory.SetValue(Ellipse.StrokeThicknessProperty, 1.0);
            return factory;
        }
    }
    /// <summary>
    /// Same structure as the horizontal adorner, but resizes height. The top handle is stopped at
    /// margin 0, the bottom margin is held at a fixed bound, and there is no leftmost or rightmost
    /// limit.
    /// </summary>
    public class GridVerticalAdorner : Adorner
    {
        private Thumb _leftThumb;
        private Thumb _rightThumb;
        private Thumb _topThumb;
        private Thumb _bottomThumb;
        private Grid _grid;
        private UIElement _adornedElement;
        private bool IsSizeChanged = false;
        public delegate void TimeTaskSizeChangedEventHandler(TimeSizeChangedEventArgs e);
        public event TimeTaskSizeChangedEventHandler TimeSizeChanged;
        public GridVerticalAdorner(UIElement adornedElement) : base(adornedElement)
        {
            _adornedElement = adornedElement;
            _leftThumb = new Thumb
            {
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Center,
                Cursor = Cursors.SizeWE,
            };

            _rightThumb = new Thumb
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center,
                Cursor = Cursors.SizeWE,
            };
            _topThumb = new Thumb
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Top,
                Cursor = Cursors.SizeNS,
            };

            _bottomThumb = new Thumb
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Cursor = Cursors.SizeNS,
            };

            _grid = new Grid();
            _grid.Children.Add(_leftThumb);
            _grid.Children.Add(_rightThumb);
            _grid.Children.Add(_topThumb);
            _grid.Children.Add(_bottomThumb);

            AddVisualChild(_grid);

            foreach (Thumb thumb in _grid.Children)
            {
                thumb.Width = 16;
                thumb.Height = 16;
                thumb.Background = Brushes.Green;
                thumb.Template = new ControlTemplate(typeof(Thumb))
                {
                    VisualTree = GetFactory(new SolidColorBrush(System.Windows.Media.Colors.White))
                };
                // Left and right thumbs are collapsed and get no handlers, so only vertical
                // resizing is possible. They stay in the grid, and _leftThumb's size still sets
                // the arrange offset.
                if (thumb.HorizontalAlignment == HorizontalAlignment.Left || thumb.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    thumb.Visibility = Visibility.Collapsed;
                }
                else
                {
                    thumb.PreviewMouseUp += Thumb_MouseUp;
                    thumb.DragDelta += Thumb_DragDelta;
                }
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _grid;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Uses the collapsed left thumb's size for the offset; this matches the top and bottom
            // thumbs because every thumb is 16x16.
            _grid.Arrange(new Rect(new Point(-_leftThumb.Width / 2, -_leftThumb.Height / 2), new Size(finalSize.Width + _leftThumb.Width, finalSize.Height + _leftThumb.Height)));
            return finalSize;
        }
        private void Thumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (TimeSizeChanged != null && IsSizeChanged)
            {
                IsSizeChanged = false;
                TimeSizeChangedEventArgs para = new TimeSizeChangedEventArgs()
                {
                    element = _adornedElement,
                };
                TimeSizeChanged(para);
            }

        }
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            FrameworkElement adornedElement = _adornedElement as FrameworkElement;
            FrameworkElement thumb = sender as FrameworkElement;
            double top;
            double bottom;
            double height;
            IsSizeChanged = false;
            // Top handle: the top margin moves with the drag and the height changes by the
            // opposite amount, keeping the bottom edge fixed.
            if (thumb.VerticalAlignment == VerticalAlignment.Top)
            {
                bottom = adornedElement.Margin.Bottom;
                double _top = adornedElement.Margin.Top + e.VerticalChange;
                if (_top < 0)
                {
                    top = 0;
                    // Example: Margin.Top 10, Height 50, drag -25 gives _top -15, under 0, so top
                    // becomes 0 and height 50 + 10 = 60.
                    height = (double.IsNaN(adornedElement.Height) ? adornedElement.ActualHeight : adornedElement.Height) + adornedElement.Margin.Top;
                }
                else
                {
                    top = _top;
                    height = (double.IsNaN(adornedElement.Height) ? adornedElement.ActualHeight : adornedElement.Height) - (e.VerticalChange);
                }
            }
            else
            {
                top = adornedElement.Margin.Top;
                // Bottom handle: dragging down reduces the bottom margin and grows the height by
                // the same amount.
                bottom = adornedElement.Margin.Bottom - e.VerticalChange;
                // When the new bottom margin is over 1440 it is set to 1439 and Height is left as
                // it was.
                if (bottom > 1440)
                {
                    bottom = 1439;
                    height = adornedElement.Height;
                }
                else
                {
                    height = (double.IsNaN(adornedElement.Height) ? adornedElement.ActualHeight : adornedElement.Height) + e.VerticalChange;
                }
            }
            // As in the horizontal adorner, a negative height is not applied and the element is
            // left as it was for that step.
            if (thumb.VerticalAlignment != VerticalAlignment.Center && height >= 0)
            {
                adornedElement.Margin = new Thickness(adornedElement.Margin.Left, top, adornedElement.Margin.Right, bottom);
                adornedElement.Height = height;
            }
            IsSizeChanged = true;
        }
        private FrameworkElementFactory GetFactory(Brush back)
        {
            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Ellipse));
            factory.SetValue(Ellipse.HeightProperty, 8.0);
            factory.SetValue(Ellipse.WidthProperty, 8.0);
            factory.SetValue(Ellipse.FillProperty, back);
            factory.SetValue(Ellipse.StrokeProperty, ColorHelper.GetBrush("#999999"));
            factory.SetValue(Ellipse.StrokeThicknessProperty, 1.0);
            return factory;
        }
    }
}
