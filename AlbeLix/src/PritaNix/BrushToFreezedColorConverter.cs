using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PritaNix
{
    /// <summary>
    /// Converts a solid brush to its colour. Any other brush type, or null, gives null rather than
    /// a colour.
    /// </summary>
    [ValueConversion(typeof(Brush), typeof(Color))]
    public class BrushToFreezedColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is SolidColorBrush sc)
            {
                var b = new SolidColorBrush(sc.Color);
                // Freezing a fresh copy leaves the bound brush untouched.
                b.Freeze();
                return b.Color;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
