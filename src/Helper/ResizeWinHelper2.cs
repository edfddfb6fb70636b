/*
 * Lets a borderless window be resized by dragging grip rectangles placed on its edges. The
 * constructor wires each grip's mouse handlers. A press records the pointer's screen position and
 * the window bounds and captures the mouse. Each move then recomputes the size from the offset
 * against that start, and release drops the capture. The start fields are shared by all grips,
 * which works because only one element holds mouse capture at a time.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LorroRix.Helper
{
    /// <summary>
    /// Resizes a borderless window by dragging its edge rectangles. Each rectangle's name gives
    /// its edge (ResizeLeft, ResizeTopRight, ResizeBottom ...). The window is sized by hand from
    /// the pointer, so it works while the window's ResizeMode is NoResize, as the boards set it
    /// during a press.
    /// </summary>
    public class ResizeWinHelper2
    {
        private readonly Window window;
        /// <summary>
        /// Set on each press and read by every move; sizing from the start point rather than step
        /// by step keeps rounding from piling up.
        /// </summary>
        private Point startPoint;
        private Rect startRect;

        public ResizeWinHelper2(Window w, params Rectangle[] grips)
        {
            window = w;
            foreach (Rectangle grip in grips)
            {
                if (grip == null)
                {
                    continue;
                }
                // A shape without fill takes no mouse input.
                if (grip.Fill == null)
                {
                    grip.Fill = Brushes.Transparent;
                }
                grip.Cursor = GetCursor(grip.Name);
                grip.MouseLeftButtonDown += Grip_MouseLeftButtonDown;
                grip.MouseMove += Grip_MouseMove;
                grip.MouseLeftButtonUp += Grip_MouseLeftButtonUp;
            }
        }

        /// <summary>
        /// Left/Right are tested with EndsWith and Top/Bottom with Contains, so "ResizeTopRight"
        /// gives SizeNESW and "ResizeLeft" gives SizeWE; a name matching neither also gets SizeWE.
        /// </summary>
        private static Cursor GetCursor(string name)
        {
            bool left = name.EndsWith("Left");
            bool right = name.EndsWith("Right");
            bool top = name.Contains("Top");
            bool bottom = name.Contains("Bottom");
            if ((top && left) || (bottom && right))
            {
                return Cursors.SizeNWSE;
            }
            if ((top && right) || (bottom && left))
            {
                return Cursors.SizeNESW;
            }
            return top || bottom ? Cursors.SizeNS : Cursors.SizeWE;
        }

        /// <summary>
        /// Pointer position on the screen in device-independent units.
        /// </summary>
        private Point GetScreenPoint(MouseEventArgs e)
        {
            // PointToScreen yields device pixels, and TransformFromDevice turns them into the
            // device-independent units of Window.Left and Width; at 150% scaling, pixel 300
            // becomes 200.
            Point p = window.PointToScreen(e.GetPosition(window));
            PresentationSource source = PresentationSource.FromVisual(window);
            if (source != null && source.CompositionTarget != null)
            {
                p = source.CompositionTarget.TransformFromDevice.Transform(p);
            }
            return p;
        }

        private void Grip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Rectangle grip = (Rectangle)sender;
            startPoint = GetScreenPoint(e);
            startRect = new Rect(window.Left, window.Top, window.ActualWidth, window.ActualHeight);
            // Capture keeps move events going to this thin grip after the pointer leaves it.
            grip.CaptureMouse();
            e.Handled = true;
        }

        private void Grip_MouseMove(object sender, MouseEventArgs e)
        {
            Rectangle grip = (Rectangle)sender;
            // Ignores hover moves and moves where the button was released outside the window, so
            // no stale start data is used.
            if (!grip.IsMouseCaptured || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Point p = GetScreenPoint(e);
            double dx = p.X - startPoint.X;
            double dy = p.Y - startPoint.Y;
            string name = grip.Name;

            if (name.EndsWith("Left"))
            {
                // The right edge stays fixed: with Left 100 and Width 400, dx -50 gives width 450
                // and Left 50; with dx 150 and MinWidth 300, width is 300 and Left 200.
                double width = Clamp(startRect.Width - dx, window.MinWidth, window.MaxWidth);
                window.Left = startRect.Right - width;
                window.Width = width;
            }
            else if (name.EndsWith("Right"))
            {
                window.Width = Clamp(startRect.Width + dx, window.MinWidth, window.MaxWidth);
            }
            // This is tested apart from the horizontal branch, so corner grips change both axes in
            // one move.
            if (name.Contains("Top"))
            {
                double height = Clamp(startRect.Height - dy, window.MinHeight, window.MaxHeight);
                window.Top = startRect.Bottom - height;
                window.Height = height;
            }
            else if (name.Contains("Bottom"))
            {
                window.Height = Clamp(startRect.Height + dy, window.MinHeight, window.MaxHeight);
            }
            e.Handled = true;
        }

        private void Grip_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Rectangle grip = (Rectangle)sender;
            if (grip.IsMouseCaptured)
            {
                // Release is only handled for the grip holding capture, so clicks elsewhere pass
                // through.
                grip.ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Min is applied last, so it wins when MinWidth is greater than MaxWidth; Clamp(0, 0, 800)
        /// gives 1.
        /// </summary>
        private static double Clamp(double value, double min, double max)
        {
            // At least one unit wide, whatever MinWidth/MinHeight say.
            return Math.Max(Math.Max(min, 1), Math.Min(value, max));
        }
    }
}
