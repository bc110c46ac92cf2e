/*
 * Turns a bound value into a font weight: only a boxed true gives Bold, and false, null or
 * anything else gives Normal. Converting back throws.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TvWeatherClock.Controls;

public sealed class BoldFontWeightConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value is true ? FontWeights.Bold : FontWeights.Normal;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
