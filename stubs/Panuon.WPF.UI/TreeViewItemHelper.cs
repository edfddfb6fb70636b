// Stand-in for Panuon.WPF.UI's TreeViewItemHelper: the background of a TreeViewItem's header
// while the mouse is over it and while it is selected.

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Panuon.WPF.UI
{
    /// <summary>
    /// Hover and selected colours are applied here by writing the item's own Background and by
    /// overriding the system highlight brushes in its Resources, unlike Panuon.WPF.UI, which reads
    /// them in its TreeViewItem template.
    /// </summary>
    public static class TreeViewItemHelper
    {
        private static readonly DependencyProperty HoverBackgroundProperty =
            DependencyProperty.RegisterAttached("HoverBackground", typeof(Brush), typeof(TreeViewItemHelper),
                new PropertyMetadata(null, OnBackgroundChanged));

        private static readonly DependencyProperty SelectedBackgroundProperty =
            DependencyProperty.RegisterAttached("SelectedBackground", typeof(Brush), typeof(TreeViewItemHelper),
                new PropertyMetadata(null, OnBackgroundChanged));

        // The item's own Background, shown when it is neither hovered nor selected.
        private static readonly DependencyProperty NormalBackgroundProperty =
            DependencyProperty.RegisterAttached("NormalBackground", typeof(Brush), typeof(TreeViewItemHelper),
                new PropertyMetadata(null));

        private static Brush GetHoverBackground(TreeViewItem item)
        {
            return (Brush)item.GetValue(HoverBackgroundProperty);
        }

        public static void SetHoverBackground(TreeViewItem item, Brush value)
        {
            item.SetValue(HoverBackgroundProperty, value);
        }

        private static Brush GetSelectedBackground(TreeViewItem item)
        {
            return (Brush)item.GetValue(SelectedBackgroundProperty);
        }

        public static void SetSelectedBackground(TreeViewItem item, Brush value)
        {
            item.SetValue(SelectedBackgroundProperty, value);
        }

        private static void OnBackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TreeViewItem item))
            {
                return;
            }
            if (item.ReadLocalValue(NormalBackgroundProperty) == DependencyProperty.UnsetValue)
            {
                // Background is captured only on the first call, so a Background set afterwards is
                // overwritten by the next Refresh.
                item.SetValue(NormalBackgroundProperty, item.Background);
                item.MouseEnter += (s, args) => Refresh(item);
                item.MouseLeave += (s, args) => Refresh(item);
                item.Selected += (s, args) => Refresh(item);
                item.Unselected += (s, args) => Refresh(item);
            }
            // The default template paints a selected header with the highlight brushes.
            Brush selected = GetSelectedBackground(item);
            if (selected != null)
            {
                item.Resources[SystemColors.HighlightBrushKey] = selected;
                item.Resources[SystemColors.InactiveSelectionHighlightBrushKey] = selected;
            }
            else
            {
                item.Resources.Remove(SystemColors.HighlightBrushKey);
                item.Resources.Remove(SystemColors.InactiveSelectionHighlightBrushKey);
            }
            Refresh(item);
        }

        private static void Refresh(TreeViewItem item)
        {
            Brush background = (Brush)item.GetValue(NormalBackgroundProperty);
            if (item.IsSelected && GetSelectedBackground(item) != null)
            {
                background = GetSelectedBackground(item);
            }
            else if (item.IsMouseOver && GetHoverBackground(item) != null)
            {
                background = GetHoverBackground(item);
            }
            item.Background = background;
        }
    }
}
