/*
 * Checks LocationInputParser.TryCreateCustomLocation: the localized message each kind of bad entry
 * produces, and how a valid entry takes codes from the fallback location.
 */
using TvWeatherClock.Models;
using TvWeatherClock.Services;

namespace TvWeatherClock.Tests;

public sealed class LocationInputParserTests
{
    [Theory]
    [InlineData(" ", "35", "139", "ValidationLocationNameRequired")]
    [InlineData("Place", "35,6", "139", "ValidationLatLonNumber")]
    [InlineData("Place", "35", "", "ValidationLatLonNumber")]
    [InlineData("Place", "NaN", "135.7", "ValidationLatLonNumber")]
    [InlineData("Place", "90.5", "139", "ValidationLatitudeRange")]
    [InlineData("Place", "35", "-180.1", "ValidationLongitudeRange")]
    public void InvalidEntryGivesItsMessage(string name, string latitude, string longitude, string key)
    {
        // A blank name, a comma as the decimal mark, an empty or NaN value, a latitude past ±90
        // and a longitude past ±180 each fail, and the error is the localized text for the key.
        Assert.False(LocationInputParser.TryCreateCustomLocation(name, "", latitude, longitude, new WeatherLocation(), out _, out var error));
        Assert.Equal(LocalizationService.Get(key), error);
    }

    [Fact]
    public void ValidEntryKeepsTheFallbackCodesOnlyAtItsCoordinates()
    {
        var fallback = new WeatherLocation { Latitude = 36.59471, Longitude = 136.62558, JmaOfficeCode = "170000", IsCurrentLocation = true };

        // These coordinates differ from the fallback's by 0.00001 and 0.00002, which is close
        // enough for JmaOfficeCode to be kept; the name and prefecture are trimmed.
        Assert.True(LocationInputParser.TryCreateCustomLocation(" Kanazawa ", " Ishikawa ", "36.5947", "136.6256", fallback, out var same, out _));
        Assert.True(LocationInputParser.TryCreateCustomLocation("Noto", "Ishikawa", "37.3", "136.9", fallback, out var moved, out _));

        // IsCurrentLocation is false even though the fallback had it set, and at 37.3, 136.9 the
        // code is dropped.
        Assert.Equal(("Kanazawa", "Ishikawa", 36.5947, 136.6256, "170000", false),
            (same.DisplayName, same.Prefecture, same.Latitude, same.Longitude, same.JmaOfficeCode, same.IsCurrentLocation));
        Assert.Null(moved.JmaOfficeCode);
    }
}
