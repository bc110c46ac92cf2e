using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using TvWeatherClock.Services;

namespace TvWeatherClock.Controls;

/// <summary>
/// The font setting to a FontFamily, or to a family name for a string target such as the ticker;
/// "System" becomes the system default family of the current language.
/// </summary>
public sealed class FontFamilySettingConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var name = FontFamilyService.NormalizeFontFamilySetting(value as string ?? "");
        if (name == "System")
        {
            name = FontFamilyService.ResolveSystemDefaultFontFamily(LocalizationService.CurrentLanguage);
        }

        return targetType == typeof(string) ? name : new FontFamily(name);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
