/*
 * WPF binding converter from bool to Visibility. True and null show the element. False hides or
 * collapses it depending on CollapseWhenInvisible, which the parameterless constructor sets to
 * true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorroRix.Base
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public BoolToVisibilityConverter()
            :this(true)
        {
        }

        public BoolToVisibilityConverter(bool collapsewhenInvisible)
        {
            CollapseWhenInvisible = collapsewhenInvisible;
        }

        public bool CollapseWhenInvisible { get; set; }

        public Visibility FalseVisible
        {
            get { return CollapseWhenInvisible ? Visibility.Collapsed : Visibility.Hidden; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-null value that is not a bool throws InvalidCastException at the unbox.
            return value == null ? Visibility.Visible : ((bool)value ? Visibility.Visible : FalseVisible);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible converts back to true, so Hidden and Collapsed both give false; null
            // gives true.
            return value == null ? true : ((Visibility)value == Visibility.Visible);
        }
    }
}
