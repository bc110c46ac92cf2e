using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using TvWeatherClock.Services;

namespace TvWeatherClock.Controls;

/// <summary>
/// A "#AARRGGBB" colour setting to a brush; text that does not parse gives the default white.
/// </summary>
public sealed class ColorTextBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return ColorHexService.TryParse(value as string ?? "", out Color color) ? new SolidColorBrush(color) : Brushes.White;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
