using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LorroRix.View.Controls
{
    /// <summary>
    /// A borderless window owned by the page's window and kept exactly over placementTarget, so a
    /// WebBrowser (a native child window, always drawn above WPF content) can be shown inside a
    /// WPF layout. It follows the target's position and size, hides while the target is unloaded
    /// or hidden, and closes with its owner.
    /// </summary>
    public class WebBrowserOverlay : Window
    {
        private readonly FrameworkElement _placementTarget;
        private Window _owner;

        public WebBrowser WebBrowser { get; private set; }

        public WebBrowserOverlay(FrameworkElement placementTarget)
        {
            _placementTarget = placementTarget;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            WebBrowser = new WebBrowser();
            Content = WebBrowser;

            _placementTarget.Loaded += PlacementTarget_Loaded;
            _placementTarget.Unloaded += PlacementTarget_Unloaded;
            _placementTarget.LayoutUpdated += PlacementTarget_LayoutUpdated;
            _placementTarget.IsVisibleChanged += PlacementTarget_IsVisibleChanged;
            // Owned windows close with their owner.
            Closed += Overlay_Closed;
            if (_placementTarget.IsLoaded)
            {
                Attach();
            }
        }

        private void PlacementTarget_Loaded(object sender, RoutedEventArgs e)
        {
            Attach();
        }

        private void PlacementTarget_Unloaded(object sender, RoutedEventArgs e)
        {
            Hide();
        }

        private void PlacementTarget_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_placementTarget.IsVisible)
            {
                Attach();
            }
            else
            {
                Hide();
            }
        }

        private void PlacementTarget_LayoutUpdated(object sender, EventArgs e)
        {
            if (IsVisible)
            {
                UpdatePosition();
            }
        }

        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            UpdatePosition();
        }

        private void Overlay_Closed(object sender, EventArgs e)
        {
            if (_owner != null)
            {
                _owner.LocationChanged -= Owner_LocationChanged;
            }
            _placementTarget.Loaded -= PlacementTarget_Loaded;
            _placementTarget.Unloaded -= PlacementTarget_Unloaded;
            _placementTarget.LayoutUpdated -= PlacementTarget_LayoutUpdated;
            _placementTarget.IsVisibleChanged -= PlacementTarget_IsVisibleChanged;
            WebBrowser.Dispose();
        }

        /// <summary>
        /// Takes the target's window as owner the first time, then shows the overlay over the
        /// target unless the caller has hidden it.
        /// </summary>
        private void Attach()
        {
            Window window = Window.GetWindow(_placementTarget);
            if (window == null || !_placementTarget.IsVisible)
            {
                return;
            }
            if (_owner == null)
            {
                _owner = window;
                Owner = window;
                window.LocationChanged += Owner_LocationChanged;
            }
            UpdatePosition();
            Show();
        }

        private void UpdatePosition()
        {
            PresentationSource source = PresentationSource.FromVisual(_placementTarget);
            if (source == null || source.CompositionTarget == null)
            {
                return;
            }
            // PointToScreen gives device pixels; window coordinates are device-independent.
            Matrix fromDevice = source.CompositionTarget.TransformFromDevice;
            Point topLeft = fromDevice.Transform(_placementTarget.PointToScreen(new Point(0, 0)));
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = Math.Max(0, _placementTarget.ActualWidth);
            Height = Math.Max(0, _placementTarget.ActualHeight);
        }
    }
}
