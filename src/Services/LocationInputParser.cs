using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using TvWeatherClock.Models;

namespace TvWeatherClock.Services;

public static class LocationInputParser
{
    /// <summary>
    /// Builds a custom location from the typed values, numbers in the invariant culture. The JMA
    /// codes, which cannot be typed, come from the fallback when the coordinates are still its own
    /// (within the 0.0001 degrees the boxes show). On failure, error holds the message to show.
    /// </summary>
    public static bool TryCreateCustomLocation(
        string? name,
        string? prefecture,
        string? latitudeText,
        string? longitudeText,
        WeatherLocation fallback,
        [NotNullWhen(true)] out WeatherLocation? location,
        out string error)
    {
        location = null;
        error = "";
        if (string.IsNullOrWhiteSpace(name))
        {
            error = LocalizationService.Get("ValidationLocationNameRequired");
            return false;
        }

        if (!double.TryParse(latitudeText?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
            || !double.TryParse(longitudeText?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude)
            || double.IsNaN(latitude)
            || double.IsNaN(longitude))
        {
            error = LocalizationService.Get("ValidationLatLonNumber");
            return false;
        }

        if (latitude is < -90 or > 90)
        {
            error = LocalizationService.Get("ValidationLatitudeRange");
            return false;
        }

        if (longitude is < -180 or > 180)
        {
            error = LocalizationService.Get("ValidationLongitudeRange");
            return false;
        }

        var samePlace = Math.Abs(fallback.Latitude - latitude) < 0.0001 && Math.Abs(fallback.Longitude - longitude) < 0.0001;
        location = new WeatherLocation
        {
            DisplayName = name.Trim(),
            Prefecture = prefecture?.Trim() ?? "",
            Latitude = latitude,
            Longitude = longitude,
            JmaOfficeCode = samePlace ? fallback.JmaOfficeCode : null,
            JmaAreaCode = samePlace ? fallback.JmaAreaCode : null
        };
        return true;
    }
}
