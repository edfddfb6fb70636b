using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace OtherPro.ViewCtr
{
    /// <summary>
    /// A day cell of the month pickers (uDate, uMonthDate): the checkable pill of uBorderTextBlock
    /// sized as a small round cell, with its own text and border colours while unchecked.
    /// </summary>
    internal class uBorderTextBlockForDate : uBorderTextBlock
    {
        private Brush _FontBrush = Brushes.White;
        private Brush _DateBorderBrush = Brushes.Transparent;

        static uBorderTextBlockForDate()
        {
            // Runs after the base callback, which forces white on uncheck.
            IsCheckedProperty.OverrideMetadata(typeof(uBorderTextBlockForDate), new PropertyMetadata(IsCheckedPropertyChangedCallback));
        }

        public uBorderTextBlockForDate()
        {
            this.Width = 24;
            this.Height = 24;
            this.CornerRadius = new CornerRadius(12);
            this.Padding = new Thickness(0);
            this.FontSize = 12;
            // Callers only ever switch clicking off (days before the earliest date).
            this.IsCanClick = true;
            ApplyUncheckedColors();
        }

        /// <summary>
        /// Text colour while unchecked.
        /// </summary>
        public Brush FontBrush
        {
            get { return _FontBrush; }
            set
            {
                _FontBrush = value;
                if (!IsChecked)
                {
                    ApplyUncheckedColors();
                }
            }
        }

        /// <summary>
        /// Border colour while unchecked.
        /// </summary>
        public Brush DateBorderBrush
        {
            get { return _DateBorderBrush; }
            set
            {
                _DateBorderBrush = value;
                if (!IsChecked)
                {
                    ApplyUncheckedColors();
                }
            }
        }

        /// <summary>
        /// Marks the cell of today's date.
        /// </summary>
        public bool IsNowDay { get; set; }

        private void ApplyUncheckedColors()
        {
            this.BorderBrush = _DateBorderBrush;
            if (this.Child is TextBlock text)
            {
                text.Foreground = _FontBrush;
            }
        }

        private static void IsCheckedPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is uBorderTextBlockForDate cell && !(bool)e.NewValue)
            {
                cell.ApplyUncheckedColors();
            }
        }
    }
}
